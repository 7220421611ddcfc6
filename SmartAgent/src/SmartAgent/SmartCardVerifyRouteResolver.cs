/*
 * Answers a smart card verification request by passing mode, source, data and url_callback from
 * the query string to the inherited CreateResponse and returning its result unchanged.
 */
using System;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SmartAgentCommon;
using SmartAgentCommonCore;

namespace SmartAgent
{
    public class SmartCardVerifyRouteResolver : SmartCardVerify, IRouteResolver
    {
        #region Public Methods

        public RouteResolverResponse SendResponse(ISmartAgent agent, HttpListenerContext context)
        {
            String info = String.Empty;
            RouteResolverResponse routeResolverResponse = new RouteResolverResponse();

            // Int32.Parse throws if mode is missing or non-numeric, so no response is produced in
            // that case.
            int mode = Int32.Parse(context.Request.QueryString.Get("mode"));
            string source = context.Request.QueryString.Get("source");
            string data = context.Request.QueryString.Get("data");
            string url_callback = context.Request.QueryString.Get("url_callback");

            return CreateResponse(mode, source, data, url_callback);
        }

        #endregion
   }
}
