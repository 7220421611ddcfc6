/*
 * Ends a session on a SOAP service through the DOCAREAproto client and reports the result as a
 * small XML string serialized to JSON. SendResponse checks endpoint, token and path_temp, calls
 * doLogout, and then copies request.log and response.log from the system temp folder into
 * path_temp with saveSoapMessages. After validation the HTTP status is always 200; whether the
 * logout worked is carried only by the esito value, OK or KO.
 */
using System;
using System.Net;
using System.IO;
using System.Xml;
using SmartAgentCommonCore;
using SmartAgentCommon;
using SmartAgentCommon.ZaldenoReference;

using Newtonsoft.Json;

namespace SmartAgent
{
    /// <summary>
    /// Endpoint HTTP per il logout al webservice zaldeno.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Gestisce le richieste ricevute in ingresso all'endpoint URL configurato, come da richieste http:
    /// <list type="bullet">
    /// <item>
    /// <term>/LogoutZaldeno</term>
    /// </item>
    /// </list>
    /// </para>
    /// </remarks>
    public class LogoutZaldenoRouteResolver : BaseRouteResolver, IRouteResolver
    {
        //Costanti
        private const string PARAMETRO_ENDPOINT = "endpoint";
        private const string PARAMETRO_TOKEN = "token";
        private const string PARAMETRO_PATH_TEMP = "path_temp";
        private const string ERR_MSG_PARAMETRO_ENDPOINT_MANCANTE = "Parametro endpoint mancante";
        private const string ERR_MSG_PARAMETRO_TOKEN_MANCANTE = "Parametro token mancante";
        private const string ERR_MSG_PARAMETRO_PATH_TEMP_MANCANTE = "Parametro path_temp mancante";
        private const string ERR_MSG_WS = "Errore su ws";

        /// <summary>
        /// Restituisce la response creata in base ai parametri si get.
        /// </summary>
        /// <param name="agent">Oggetto SmartAgent</param>
        /// <param name="context">HttpListenerContext</param>
        /// <returns>Response da rendere in uscita</returns>
        public RouteResolverResponse SendResponse(ISmartAgent agent, HttpListenerContext context)
        {
            RouteResolverResponse response = new RouteResolverResponse();
            string endpoint = context.Request.QueryString.Get(PARAMETRO_ENDPOINT);
            string token = context.Request.QueryString.Get(PARAMETRO_TOKEN);
            string path_temp = context.Request.QueryString.Get(PARAMETRO_PATH_TEMP);

            // The first missing parameter, checked in the order endpoint, token, path_temp,
            // produces a 500 with a JSON-serialized message and no service call.
            if (string.IsNullOrEmpty(endpoint))
            {
                response.Status = (int)HttpStatusCode.InternalServerError;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_ENDPOINT_MANCANTE); 
                return response;
            }
            if (string.IsNullOrEmpty(token))
            {
                response.Status = (int)HttpStatusCode.InternalServerError;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_TOKEN_MANCANTE); 
                return response;
            }

            if (string.IsNullOrEmpty(path_temp))
            {
                response.Status = (int)HttpStatusCode.InternalServerError;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_PATH_TEMP_MANCANTE);
                return response;
            }

            // The logs are copied only after the call returns, so the files saved are whatever
            // exists in the temp folder at that moment.
            string strXmlResponse = doLogout(endpoint, token);

            saveSoapMessages(path_temp);

            response.Status = (int)HttpStatusCode.OK;
            response.Message = JsonConvert.SerializeObject(strXmlResponse);

            return response;
        }

        /// <summary>
        /// Effettuo logout
        /// </summary>
        /// <param name="endpoint"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        private string doLogout(string endpoint, string token)
        {
            // Success means only that LogOut returned without throwing. Any exception maps to
            // false, and its detail is discarded rather than reported.
            bool esito = false;

            // A new client is built for each request against the caller-supplied endpoint, and the
            // token is passed to LogOut unchanged.
            DOCAREAproto wsZaldenoClient = new DOCAREAproto(endpoint);

            try
            {
                wsZaldenoClient.LogOut(token);
                esito = true;
            }
            catch (Exception)
            {
                esito = false;
            }

            return generaXmlDaRisposta(esito);
        }

        /// <summary>
        /// Genera la stringa xml da restituire come risposta
        /// </summary>
        /// <param name="ok"></param>
        /// <returns></returns>
        private string generaXmlDaRisposta(bool ok)
        {
            // Produces a root element holding an esito element with text OK when ok is true and KO
            // otherwise. No XML declaration is written.
            StringWriter stringWriter;
            XmlTextWriter xmlWriter;
            XmlDocument xmlDoc = new XmlDocument();

            /* creo root */
            stringWriter = new StringWriter();
            xmlWriter = new XmlTextWriter(stringWriter);

            XmlElement root = xmlDoc.CreateElement("root");
            xmlDoc.AppendChild(root);

            /* campi */
            XmlElement child = xmlDoc.CreateElement(string.Empty, "esito", string.Empty);
            XmlText text = null;
            if (ok)
            {
                text = xmlDoc.CreateTextNode("OK");
            }
            else
            {
                text = xmlDoc.CreateTextNode("KO");
            }
            child.AppendChild(text);
            root.AppendChild(child);

            xmlDoc.WriteTo(xmlWriter);
            xmlWriter.Flush();

            return stringWriter.ToString();
        }

        /// <summary>
        /// Salvo i messaggi di request e response all'interno della directory passata come parametro
        /// </summary>
        /// <param name="path"></param>
        private void saveSoapMessages(string path)
        {
            // Creates path if needed and copies each temp-folder log that exists, overwriting
            // earlier copies. All exceptions are ignored, so the logout result is returned
            // unchanged even if copying fails.
            try
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                if (File.Exists(Path.GetTempPath() + "\\request.log"))
                {
                    File.Copy(Path.GetTempPath() + "\\request.log", path + "\\request.log", true);
                }

                if (File.Exists(Path.GetTempPath() + "\\response.log"))
                {
                    File.Copy(Path.GetTempPath() + "\\response.log", path + "\\response.log", true);
                }
            }
            catch (Exception)
            { 
                
            }
        }
    }
}
