using Newtonsoft.Json;
using SmartAgentCommon;
using SmartAgentCommonCore;
using SmartAgentUpdater;
using System.Net;

namespace SmartAgent
{
    /// <summary>
    /// Route /updateSmartAgent: asks the running updater, through its action file, to update the agent from
    /// updatePath (saved in settings.xml when given), always when force=1.
    /// </summary>
    public class UpdateSmartAgentRouteResolver : BaseRouteResolver, IRouteResolver
    {
        private const string PARAMETRO_UPDATE_PATH = "updatePath";
        private const string PARAMETRO_FORCE = "force";

        public RouteResolverResponse SendResponse(ISmartAgent agent, HttpListenerContext context)
        {
            string updatePath = context.Request.QueryString.Get(PARAMETRO_UPDATE_PATH);
            if (!string.IsNullOrEmpty(updatePath))
            {
                new SettingsManager().SetUpdatePath(updatePath);
            }
            new Updater().SetAction(context.Request.QueryString.Get(PARAMETRO_FORCE) == "1" ? "forceupdate" : "update");
            return new RouteResolverResponse((int)HttpStatusCode.OK, JsonConvert.SerializeObject("OK"));
        }
    }
}
