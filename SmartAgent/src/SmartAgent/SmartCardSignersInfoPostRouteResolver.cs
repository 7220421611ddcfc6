/*
 * Reads mode, source and data through RouteHelper.ParseQueryString and hands them to the inherited
 * CreateResponse.
 */
using System.Net;
using System.Collections.Specialized;
using SmartAgentCommon;
using SmartAgentCommonCore;

namespace SmartAgent
{
    public class SmartCardSignersInfoPostRouteResolver : SmartCardSignersInfo, IRouteResolver
    {
        public RouteResolverResponse SendResponse(ISmartAgent agent, HttpListenerContext context)
        {
            NameValueCollection queryString = RouteHelper.ParseQueryString(context);
            // mode must be present and an integer, or int.Parse throws out of this method.
            int mode = int.Parse(queryString.Get("mode"));
            string source = queryString.Get("source");
            string data = queryString.Get("data");

            return CreateResponse(mode, source, data);
        }
    }

}
