/*
 * Verifies a document through QuatevioFEAHelper and answers with the helper's result. source is
 * required, channel defaults to 1 when absent or non-numeric, and channel 1 also requires
 * url_callback. The flow runs GetPath, then Verify, then VerifyHandleResponse, and any exception
 * becomes status 500.
 */
using System;
using SmartAgentCommon;
using SmartAgentCommonCore;
using System.Net;
using System.Collections.Specialized;
using Newtonsoft.Json;

namespace SmartAgent
{
    public class QuatevioFEAVerifyRouteResolver : BaseRouteResolver, IRouteResolver
    {
        public RouteResolverResponse SendResponse(ISmartAgent agent, HttpListenerContext context)
        {
            string sErr = string.Empty;
            RouteResolverResponse response = new RouteResolverResponse();

            NameValueCollection paramsCollection = RouteHelper.ParseQueryString(context);
            string source = paramsCollection.Get("source");
            // Example: no channel, or channel "x", gives 1, and url_callback is then mandatory;
            // channel "0" skips that requirement.
            int channel = 0; if (!int.TryParse(paramsCollection.Get("channel"), out channel)) channel = 1;
            string url_callback = paramsCollection.Get("url_callback");


            if (string.IsNullOrEmpty(source))
            {
                response.Status = 500;
                response.Message = JsonConvert.SerializeObject("Parametro source mancante");
                return response;
            }
                        

            if (channel == 1 && string.IsNullOrEmpty(url_callback))
            {
                response.Status = 500;
                response.Message = JsonConvert.SerializeObject("Parametro url_callback mancante");
                return response;
            }

            try
            {
                #region get path
                string path = QuatevioFEAHelper.GetPath(channel, source);
                #endregion

                #region Verify
                bool bVerified;
                string verifyInfo;
                // Verify reports its outcome only through the two out values, which
                // VerifyHandleResponse turns into the answer.
                QuatevioFEAHelper.Verify(path, out bVerified, out verifyInfo);                
                #endregion

                #region Verify handle response
                response = QuatevioFEAHelper.VerifyHandleResponse(channel, bVerified, verifyInfo, url_callback);
                #endregion
            }
            catch (Exception e)
            {
                response.Status = 500;
                response.Message = JsonConvert.SerializeObject(e.Message);
            }

            return response;
        }
    }
}
