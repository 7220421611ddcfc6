/*
 * Forwards a prepared multipart payload from a local file to a remote web service and relays the
 * service's reply. SendResponse reads Data (a file path), Boundary and Url from the query string.
 * If any of them is null or empty, it answers with status 500 and a JSON-encoded message.
 * Otherwise it posts the file's bytes unchanged, with the given boundary in the Content-Type
 * header. The reply text comes back as a JSON string with status 200, and a failure during the
 * call becomes a 500 carrying the exception messages.
 */
using System;
using System.Net;
using System.IO;
using SmartAgentCommonCore;
using SmartAgentCommon;
using Newtonsoft.Json;
using System.Collections.Specialized;
using System.Xml;
using RestSharp;
using System.Threading;

namespace SmartAgent
{
    public class ParerVersamentoSyncRouteResolver : BaseRouteResolver, IRouteResolver
    {
        #region Fields

        const string PARAMETRO_DATA       = "Data";
        const string PARAMETRO_BOUNDARY   = "Boundary";
        const string PARAMETRO_URL        = "Url";

        const string ERR_MSG_PARAMETRO_DATA_MANCANTE = "Parametro DATA mancante";
        const string ERR_MSG_PARAMETRO_BOUNDARY_MANCANTE = "Parametro BOUNDARY mancante";
        const string ERR_MSG_PARAMETRO_URL_MANCANTE = "Parametro URL mancante";
        const string ERR_MSG_WS = "Errore su ws";

        #endregion

        #region Public Methods

        public RouteResolverResponse SendResponse(ISmartAgent agent, HttpListenerContext context)
        {
            RouteResolverResponse routeResolverResponse = new RouteResolverResponse();
            NameValueCollection parameters = RouteHelper.ParseQueryString(context);

            string data       = parameters.Get(PARAMETRO_DATA);
            string boundary   = parameters.Get(PARAMETRO_BOUNDARY);

            String url = parameters.Get(PARAMETRO_URL);

            // Checks run in the order Data, Boundary, Url, so only the first missing parameter is
            // reported; the message is JSON-encoded, so the client receives a quoted, escaped
            // string.
            if (String.IsNullOrEmpty(data))
            {
                routeResolverResponse.Status = 500;
                routeResolverResponse.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_DATA_MANCANTE);
                return routeResolverResponse;
            }
            if (String.IsNullOrEmpty(boundary))
            {
                routeResolverResponse.Status = 500;
                routeResolverResponse.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_BOUNDARY_MANCANTE);
                return routeResolverResponse;
            }
            if (String.IsNullOrEmpty(url))
            {
                routeResolverResponse.Status = 500;
                routeResolverResponse.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_URL_MANCANTE);
                return routeResolverResponse;
            }

            // fix for ws soap fault -- System.Net.WebException: Unable to connect to the remote server ---> System.Security.Authentication.AuthenticationException: The client and server cannot communicate, because they do not possess a common algorithm
            ServicePointManager.Expect100Continue = true;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            // Like the two settings above, this is a process-wide ServicePointManager value, so it
            // affects every later HttpWebRequest in the agent and not only this call.
            ServicePointManager.DefaultConnectionLimit = 9999;

            // multipart request
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            // No part headers or boundaries are written here, so the file named by Data must
            // already contain parts delimited by this same boundary.
            request.ContentType = "multipart/form-data; boundary=" + boundary;
            request.KeepAlive = true;
            request.Credentials = CredentialCache.DefaultCredentials;
            // With write buffering off, ContentLength has to be known before GetRequestStream is
            // called; it is set below from the buffered file length.
            request.AllowWriteStreamBuffering = false;
            // Timeout covers GetRequestStream and GetResponse, and ReadWriteTimeout covers each
            // stream read or write; 600000 ms is ten minutes for each.
            request.Timeout = 600000; // added to avoid 'A task was canceled' exception during mtom operation
            request.ReadWriteTimeout = 600000;

            // Create Post Form within memory stream obj.
            var ms = new MemoryStream();
            var stOut = new StreamWriter(ms);

            // The whole file is loaded into memory; a missing or unreadable path throws here,
            // outside the try below, so the exception reaches the caller instead of becoming a 500
            // response.
            var fileContent = File.ReadAllBytes(data);
            ms.Write(fileContent, 0, fileContent.Length);
            stOut.Flush();

            request.ContentLength = ms.Length;

            using (var requestStream = request.GetRequestStream())
            {
                ms.WriteTo(requestStream);
            }
            ms.Close();

            // call parer web service and get response
            try
            {
                // GetResponse throws WebException for non-success HTTP statuses as well as for
                // network and TLS errors, so all of those cases land in the catch and become a
                // 500.
                var response = request.GetResponse();
                var sr = new StreamReader(response.GetResponseStream());
                string responseText = sr.ReadToEnd();

                routeResolverResponse.Status = 200;
                routeResolverResponse.Message = JsonConvert.SerializeObject(responseText);
            }
            catch (Exception ex)
            {
                routeResolverResponse.Status = 500;

                // Example: a WebException wrapping an AuthenticationException yields "Errore su ws
                // : <outer message> / <inner message>"; only one level of inner exception is
                // added.
                string info = "Errore su ws : " + ex.Message;

                if (ex.InnerException != null)
                {
                    info += " / " + ex.InnerException.Message;
                }

                routeResolverResponse.Message = JsonConvert.SerializeObject(info);
            }

            return routeResolverResponse;
        }

        #endregion

        #region Private Methods

        private string parseResponse(string response)
        {
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.LoadXml(response);

            string dataVersamento = xmldoc.GetElementsByTagName("DataVersamento")[0].InnerText;
            string codiceEsito    = xmldoc.GetElementsByTagName("CodiceEsito")[0].InnerText;
            string codiceErrore   = xmldoc.GetElementsByTagName("CodiceErrore")[0].InnerText;
            string messaggioErrore = xmldoc.GetElementsByTagName("MessaggioErrore")[0].InnerText;

            StringWriter sw = new StringWriter();
            XmlTextWriter xtw = new XmlTextWriter(sw);
            
            XmlDocument doc = new XmlDocument();
            XmlElement esitoElement = doc.CreateElement("Esito");
            doc.AppendChild(esitoElement);
            
            XmlElement elem = doc.CreateElement(string.Empty, "DataVersamento", string.Empty);
            XmlText text = doc.CreateTextNode(dataVersamento);
            elem.AppendChild(text);
            esitoElement.AppendChild(elem);
            
            elem = doc.CreateElement(string.Empty, "CodiceEsito", string.Empty);
            text = doc.CreateTextNode(codiceEsito);
            elem.AppendChild(text);
            esitoElement.AppendChild(elem);

            elem = doc.CreateElement(string.Empty, "CodiceErrore", string.Empty);
            text = doc.CreateTextNode(codiceErrore);
            elem.AppendChild(text);
            esitoElement.AppendChild(elem);

            elem = doc.CreateElement(string.Empty, "MessaggioErrore", string.Empty);
            text = doc.CreateTextNode(messaggioErrore);
            elem.AppendChild(text);
            esitoElement.AppendChild(elem);

            // write to string
            doc.WriteTo(xtw);
            xtw.Flush();

            return sw.ToString();
        }

        #endregion
    }
}
