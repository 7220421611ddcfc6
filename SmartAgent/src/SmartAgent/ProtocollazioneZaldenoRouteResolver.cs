/*
 * Registers a local file through the Protocollazione operation of a DOCAREAproto SOAP client,
 * sending it as a DIME attachment, and answers with the outcome as XML inside a JSON string.
 * SendResponse requires endpoint, user, token_dst, file_path and path_temp, and answers 500 with a
 * JSON-encoded message naming the first empty one. With all present, doProtocollazione runs the
 * call, saveSoapMessages copies the temp-folder request.log and response.log into path_temp, and
 * the reply is 200. Exceptions from the call become a result carrying only the message, which
 * generaXmlDaRisposta writes out with protocol number, year, date, error code and error text.
 */
using System;
using System.IO;
using System.Net;
using System.Xml;
using Microsoft.Web.Services2.Dime;
using Microsoft.Web.Services2.Attachments;
using Newtonsoft.Json;
using SmartAgentCommon;
using SmartAgentCommonCore;

namespace SmartAgent
{
    /// <summary>
    /// Route resolver verso il WS di protocollazione Zaldeno.
    /// </summary>
    public class ProtocollazioneZaldenoRouteResolver: BaseRouteResolver, IRouteResolver
    {
        #region Const
        // Nomi parametri
        private const string PARAMETRO_ENDPOINT      = "endpoint";
        private const string PARAMETRO_USER          = "user";
        private const string PARAMETRO_TOKEN_DST     = "token_dst";
        private const string PARAMETRO_FILE_PATH     = "file_path";
        private const string PARAMETRO_PATH_TEMP     = "path_temp";
        // Messaggi errore
        private const string ERR_MSG_PARAMETRO_ENDPOINT_MANCANTE 		= "Parametro endpoint mancante";
        private const string ERR_MSG_PARAMETRO_USER_MANCANTE            = "Parametro user mancante";
        private const string ERR_MSG_PARAMETRO_TOKEN_DST_MANCANTE       = "Parametro token dst mancante";
        private const string ERR_MSG_PARAMETRO_FILE_PATH_MANCANTE 		= "Parametro file path mancante";
        private const string ERR_MSG_PARAMETRO_PATH_TEMP_MANCANTE       = "Parametro path_temp mancante";
        private const string ERR_MSG_WS 	                            = "Errore su ws";
        #endregion

        /// <summary>
        /// Risposta al client.
        /// </summary>
        /// <param name="agent">Agent.</param>
        /// <param name="context">Contesto di esecuzione.</param>
        /// <returns>Risposta da rispedire verso il chiamante.</returns>
        public RouteResolverResponse SendResponse(ISmartAgent agent, System.Net.HttpListenerContext context)
        {
            // Only Status and Message are set on this response, on every path.
            RouteResolverResponse response = new RouteResolverResponse();

			// An absent key and an empty value such as "endpoint=" are treated the same by the
			// IsNullOrEmpty checks below.
			string endpoint   = context.Request.QueryString.Get(PARAMETRO_ENDPOINT);
            string user       = context.Request.QueryString.Get(PARAMETRO_USER);
            string tokenDST   = context.Request.QueryString.Get(PARAMETRO_TOKEN_DST);
			string filePath   = context.Request.QueryString.Get(PARAMETRO_FILE_PATH);
            string pathTemp   = context.Request.QueryString.Get(PARAMETRO_PATH_TEMP);

            // The checks run in the order endpoint, user, token_dst, file_path, path_temp; if
            // token_dst and file_path are both empty, only the token message is returned.
            if (String.IsNullOrEmpty(endpoint))
			{
				response.Status = (int)HttpStatusCode.InternalServerError;
				// SerializeObject on a string produces a quoted JSON string literal.
				response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_ENDPOINT_MANCANTE);
				return response;
			}

            if (String.IsNullOrEmpty(user))
            {
                response.Status = (int)HttpStatusCode.InternalServerError;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_USER_MANCANTE);
                return response;
            }

            if (String.IsNullOrEmpty(tokenDST))
            {
                response.Status = (int)HttpStatusCode.InternalServerError;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_TOKEN_DST_MANCANTE);
                return response;
            }

            if (String.IsNullOrEmpty(filePath))
            {
                response.Status = (int)HttpStatusCode.InternalServerError;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_FILE_PATH_MANCANTE);
                return response;
            }

            if (String.IsNullOrEmpty(pathTemp))
            {
                response.Status = (int)HttpStatusCode.InternalServerError;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_PATH_TEMP_MANCANTE);
                return response;
            }

            // A failed service call comes back inside this XML as an error description, so the
            // HTTP status set below is still 200.
            string xmlResponse = doProtocollazione(endpoint, user, tokenDST, filePath);
            // Runs after the call; any copy failure is swallowed, so it never alters the reply.
            this.saveSoapMessages(pathTemp);

            response.Status = (int)HttpStatusCode.OK;
            // The client gets the XML as a JSON string and must decode it before parsing.
            response.Message = JsonConvert.SerializeObject(xmlResponse);
            
            return response;
        }

        /// <summary>
        /// Esegue la protocollazione inviando il file in attachment al WS.
        /// </summary>
        /// <param name="endpoint">Endpoint del WS.</param>
        /// <param name="user">Utente di firma.</param>
        /// <param name="tokenDST">Token del ws di protocollazione.</param>
        /// <param name="filePath">File da inviare in attachment.</param>
        /// <returns>Risultato della chiamata.</returns>
        string doProtocollazione(string endpoint, string user, string tokenDST, string filePath)
        {

            // The proxy is built for the endpoint given in the query string, so each request may
            // target a different service.
            SmartAgentCommon.ZaldenoReference.DOCAREAproto ws = new SmartAgentCommon.ZaldenoReference.DOCAREAproto(endpoint);
            // Replaced by the call's result on success, or by a fresh instance in the catch.
            SmartAgentCommon.ZaldenoReference.ProtocollazioneRet protocollazioneRet = new SmartAgentCommon.ZaldenoReference.ProtocollazioneRet();

            // Crea l'attachment
            DimeAttachment attachment = new DimeAttachment(Path.GetExtension(filePath).Replace(".",""), TypeFormat.MediaType, filePath);

            // Copia l'attachment nella richiesta
            ws.RequestSoapContext.Attachments.Add(attachment);

            // The file is attached before this point with its extension minus the dot as type,
            // e.g. "D:\in\prot.xml" gives "xml"; only the service call is guarded by this try.
            try
            {
                // Esegue la chiamata al servizio
                protocollazioneRet = ws.Protocollazione(user, tokenDST);
            }
            catch (Exception ex)
            {
				// The new result carries only the exception text; number, year, date and error
				// code keep the values a new ProtocollazioneRet holds, and are written to the XML
				// as they are.
				protocollazioneRet = new SmartAgentCommon.ZaldenoReference.ProtocollazioneRet();
				protocollazioneRet.strErrString = ex.Message;
            }

            return generaXmlDaRisposta(protocollazioneRet);
        }


        /// <summary>
        /// Genera XML dei dati protocollazione restituiti dal WS Zaldeno.
        /// </summary>
        private string generaXmlDaRisposta(SmartAgentCommon.ZaldenoReference.ProtocollazioneRet protocollazioneRet)
        {
            // The XML is written through the XmlTextWriter into this StringWriter, and its text is
            // the return value.
            StringWriter stringWriter = new StringWriter();
            XmlTextWriter xmlTextWriter  = new XmlTextWriter (stringWriter);

            XmlDocument xmlConfigurationAggiornamento = new XmlDocument();
            XmlElement root = xmlConfigurationAggiornamento.CreateElement("root");
            xmlConfigurationAggiornamento.AppendChild(root);

            // Elements are created with empty prefix and namespace, giving root children
            // numeroProtocollo, annoProtocollo, dataProtocollazione, codiceErrore and
            // descrizioneErrore in that order.
            XmlElement node = xmlConfigurationAggiornamento.CreateElement(string.Empty, "numeroProtocollo", string.Empty);
            XmlText text1 = xmlConfigurationAggiornamento.CreateTextNode(protocollazioneRet.lngNumPG.ToString());
            node.AppendChild(text1);
            root.AppendChild(node);

            node = xmlConfigurationAggiornamento.CreateElement(string.Empty, "annoProtocollo", string.Empty);
            text1 = xmlConfigurationAggiornamento.CreateTextNode(protocollazioneRet.lngAnnoPG.ToString());
            node.AppendChild(text1);
            root.AppendChild(node);

            node = xmlConfigurationAggiornamento.CreateElement(string.Empty, "dataProtocollazione", string.Empty);
            // The date is copied as the string the service returned, with no formatting applied
            // here.
            text1 = xmlConfigurationAggiornamento.CreateTextNode(protocollazioneRet.strDataPG);
            node.AppendChild(text1);
            root.AppendChild(node);

            node = xmlConfigurationAggiornamento.CreateElement(string.Empty, "codiceErrore", string.Empty);
            text1 = xmlConfigurationAggiornamento.CreateTextNode(protocollazioneRet.lngErrNumber.ToString());
            node.AppendChild(text1);
            root.AppendChild(node);

            node = xmlConfigurationAggiornamento.CreateElement(string.Empty, "descrizioneErrore", string.Empty);
            text1 = xmlConfigurationAggiornamento.CreateTextNode(protocollazioneRet.strErrString);
            node.AppendChild(text1);
            root.AppendChild(node);

            xmlConfigurationAggiornamento.WriteTo(xmlTextWriter);
            // Flush pushes any buffered output into stringWriter before ToString reads it.
            xmlTextWriter.Flush();

            return stringWriter.ToString();
        }

        /// <summary>
        /// Salva la richiesta e la risposta SOAP.
        /// Salva i messaggi di richiesta e risposta SOAP nel path specificato aggiungendo ai
        /// file i prefissi:
        /// - request.log
        /// - response.log
        /// </summary>
        /// <param name="path">Percorso di destinazione.</param>
        private void saveSoapMessages(string path)
        {
            try
            {
                // CreateDirectory builds the whole folder chain when parents of path are also
                // missing.
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                // Source files come from the system temp folder; each log is copied only if
                // present there, independently of the other.
                if (File.Exists(Path.GetTempPath() + "\\request.log"))
                {
                    File.Copy(Path.GetTempPath() + "\\request.log", path + "\\request.log", true);
                }

                // Overwrite true makes each call replace the response.log copied by a previous
                // one.
                if (File.Exists(Path.GetTempPath() + "\\response.log"))
                {
                    File.Copy(Path.GetTempPath() + "\\response.log", path + "\\response.log", true);
                }
            }
            catch (Exception)
            {
                // Faccio finta di nulla. Le chiamate funzionano indipendentemente se la copia fallisca o meno
            }
        }
    }
}
