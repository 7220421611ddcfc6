/*
 * Fetches one document by appending a urn to an endpoint and issuing a client-certificate GET. It
 * returns the body as a JSON string. SendResponse validates four query parameters in order, and
 * callWS performs the request. Any empty body, non-success status or exception becomes a 500 with
 * a JSON message. callWS also sets ServicePointManager properties, which are global to the
 * process.
 */
using Newtonsoft.Json;
using RestSharp;
using SmartAgentCommon;
using SmartAgentCommonCore;
using System;
using System.Security.Cryptography.X509Certificates;

namespace SmartAgent
{
    /// <summary>
    /// Declares only constants; each request is handled entirely with locals.
    /// </summary>
    public class WSNotierRecuperoDocumentoRouteResolver : BaseRouteResolver, IRouteResolver
    {
        private const string PARAMETRO_ENDPOINT = "endpoint";

        private const string PARAMETRO_PATH_CERT = "path_cert";

        private const string PARAMETRO_PWD_CERT = "pwd_cert";

        private const string PARAMETRO_URN = "urn";

        private const string ERR_MSG_WS = "Errore su ws";

        private const string ERR_MSG_PARAMETRO_ENDPOINT_MANCANTE = "Parametro endpoint mancante";
        
        private const string ERR_MSG_PARAMETRO_PATH_CERT_MANCANTE = "Parametro path certificato mancante";
        
        private const string ERR_MSG_PARAMETRO_PWD_CERT_MANCANTE = "Parametro password certificato mancante";
        
        private const string ERR_MSG_PARAMETRO_URN_MANCANTE = "Parametro urn mancante";

        public RouteResolverResponse SendResponse(ISmartAgent agent, System.Net.HttpListenerContext context)
        {
            RouteResolverResponse resp = new RouteResolverResponse();
            string risposta = "";
            string endpoint = context.Request.QueryString.Get(PARAMETRO_ENDPOINT);
            string pathCertificato = context.Request.QueryString.Get(PARAMETRO_PATH_CERT);
            string passwordCertificato = context.Request.QueryString.Get(PARAMETRO_PWD_CERT);
            string urn = context.Request.QueryString.Get(PARAMETRO_URN);

            #region Validazioni

            // Only the first missing parameter is reported, because each check returns
            // immediately.
            if (string.IsNullOrEmpty(endpoint))
            {
                resp.Status = 500;
                resp.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_ENDPOINT_MANCANTE);
                return resp;
            }

            if (string.IsNullOrEmpty(pathCertificato))
            {
                resp.Status = 500;
                resp.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_PATH_CERT_MANCANTE);
                return resp;
            }

            if (string.IsNullOrEmpty(passwordCertificato))
            {
                resp.Status = 500;
                resp.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_PWD_CERT_MANCANTE);
                return resp;
            }

            if (string.IsNullOrEmpty(urn))
            {
                resp.Status = 500;
                resp.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_URN_MANCANTE);
                return resp;
            }

            #endregion

            try
            {
                
                // callWS throws on an empty or unsuccessful response, so the catch below carries
                // the reason instead of the empty-reply branch.
                risposta = this.callWS(endpoint, pathCertificato, passwordCertificato, urn);

                if (string.IsNullOrEmpty(risposta))
                {
                    resp.Status = 500;
                    resp.Message = "Ricevuta risposta vuota dal WS.";
                }
                else
                {
                    resp.Status = 200;
                    // The body is wrapped as a single JSON string value whatever its own format.
                    resp.Message = JsonConvert.SerializeObject(risposta);
                }
            }
            catch (Exception ex)
            {
                resp.Status = 500;
                resp.Message = JsonConvert.SerializeObject($"{ERR_MSG_WS} : {ex.Message}" + (ex.InnerException != null ? " / " + ex.InnerException.Message : ""));
                return resp;
            }

            return resp;
        }

        /// <summary>
        /// Builds the target address, loads the certificate from disk with its password, and
        /// returns the response body; any failure surfaces as an exception.
        /// </summary>
        private string callWS(string endpoint, string pathCertificato, string passwordCertificato, string urn)
        {
            System.Net.ServicePointManager.Expect100Continue = true;
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
            System.Net.ServicePointManager.DefaultConnectionLimit = 9999;

            string fullEndpoint = endpoint + "/" + urn;

            // The certificate is reloaded on each call; a bad path or password throws here and is
            // caught by SendResponse.
            X509Certificate2 certificato = new X509Certificate2(pathCertificato, passwordCertificato);

            var client = new RestClient(fullEndpoint);
            client.ClientCertificates = new X509CertificateCollection();
            client.ClientCertificates.Add(certificato);
            
            RestRequest request = new RestRequest(Method.GET);
            RestResponse response = (RestResponse)client.Execute(request);
            
            if (string.IsNullOrEmpty(response.Content) || !response.IsSuccessful)
            {
                // When ErrorMessage is null, the exception text is the numeric status followed by
                // its description.
                throw new Exception(response.ErrorMessage ?? (int)response.StatusCode + " " + response.StatusDescription);
            }

            return response.Content;
        }
    }
}
