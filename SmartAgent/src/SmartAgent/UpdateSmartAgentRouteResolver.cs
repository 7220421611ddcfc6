using Newtonsoft.Json;
using SmartAgentCommon;
using SmartAgentCommonCore;
using SmartAgentUpdater;
using System.Net;
using System.Threading;

namespace SmartAgent
{
    /// <summary>
    /// Route /updateSmartAgent: asks the running updater, through its action file, to update the agent from
    /// updatePath (saved in settings.xml when given).
    /// </summary>
    public class UpdateSmartAgentRouteResolver : BaseRouteResolver, IRouteResolver
    {
        private const string PARAMETRO_UPDATE_PATH = "updatePath";

        // The updater stops this agent as soon as it reads the action: it is written a second later, after the answer.
        private const int ACTION_DELAY_MS = 1000;

        public RouteResolverResponse SendResponse(ISmartAgent agent, HttpListenerContext context)
        {
            string updatePath = context.Request.QueryString.Get(PARAMETRO_UPDATE_PATH);
            if (!string.IsNullOrEmpty(updatePath))
            {
                new SettingsManager().SetUpdatePath(updatePath);
            }
            new Thread(() =>
            {
                Thread.Sleep(ACTION_DELAY_MS);
                new Updater().SetAction("update");
            }) { IsBackground = true }.Start();
            return new RouteResolverResponse((int)HttpStatusCode.OK, JsonConvert.SerializeObject("OK"));
        }
    }
}
