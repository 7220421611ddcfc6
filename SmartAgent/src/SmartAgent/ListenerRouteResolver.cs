using SmartAgentCommon;
using SmartAgentCommonCore;
using System.Net;

namespace SmartAgent
{
    /// <summary>
    /// Route resolver per impostare la porta del listener.
    /// </summary>
    public class ListenerRouteResolver: BaseRouteResolver, IRouteResolver
	{
		/// <summary>
		/// Risposta al client.
		/// </summary>
		/// <param name="agent">Agent.</param>
		/// <param name="context">Contesto di esecuzione.</param>
		/// <returns>Risposta da rispedire verso il chiamante.</returns>
		public RouteResolverResponse SendResponse(ISmartAgent agent, System.Net.HttpListenerContext context)
		{
            int Port;
            string PortParameter = context.Request.QueryString.Get("port");
            if (int.TryParse(PortParameter, out Port))
                if(Port>0) 
                    SmartAgentCommonCore.ListenerConfiguration.Current.SetPort(Port);

            RouteResolverResponse response = new RouteResolverResponse();
            
			response.Status = (int)HttpStatusCode.OK;

			return response;
		}
	}
}
