/*
 * Answers a signers-info request by reading mode, data and source from the query string and
 * passing them to the inherited CreateResponse; Int32.Parse throws before any response is built if
 * mode is missing or non-numeric.
 */
using System;
using System.Net;
using SmartAgentCommonCore;
using SmartAgentCommon;
using Newtonsoft.Json;

namespace SmartAgent
{
    public class SmartCardSignersInfoRouteResolver : SmartCardSignersInfo, IRouteResolver
    {
        #region Public Methods

        public RouteResolverResponse SendResponse(ISmartAgent agent, HttpListenerContext context)
        {
            int mode = Int32.Parse(context.Request.QueryString.Get("mode"));
            string data = context.Request.QueryString.Get("data");
            string source = context.Request.QueryString.Get("source");

            return CreateResponse(mode, source, data);
        }
        #endregion
    }
}
