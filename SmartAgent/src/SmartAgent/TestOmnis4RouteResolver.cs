/*
 * Issues a fixed GET request with RestSharp and relays the raw reply body, decoded as UTF-8, as
 * the response message.
 */
using System;
using System.Net;
using SmartAgentCommonCore;
using SmartAgentCommon;
using RestSharp;
using Newtonsoft.Json.Linq;

namespace SmartAgent
{
    public class TestOmnis4RouteResolver : BaseRouteResolver, IRouteResolver
    {
        public RouteResolverResponse SendResponse(ISmartAgent agent, HttpListenerContext context)
        {
            RouteResolverResponse jsonResponse = new RouteResolverResponse();

            try
            {
                RestClient client = new RestClient("https://parerlab.regione.emilia-romagna.it");
                RestRequest request = new RestRequest("/sacerpre", Method.GET);

                // Status 200 is set without checking the remote status code, and the body is
                // returned as plain text, not JSON-encoded; only a thrown exception yields 500
                // with its message.
                RestResponse response = (RestResponse)client.Execute(request);
                byte[] responseBytes = response.RawBytes;

                string responseString = System.Text.Encoding.UTF8.GetString(responseBytes);

                jsonResponse.Status = 200;
                jsonResponse.Message = responseString;
            }
            catch (Exception ex)
            {
                jsonResponse.Status = 500;
                jsonResponse.Message = ex.Message;
            }

            return jsonResponse;
        }
    }
}
