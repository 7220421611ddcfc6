/*
 * Handles one HTTP route that reads CodiceServizio/CodiceAccertamento pairs, each with Default and
 * Attivo flags, from an XML file and sends them all in one AssociaAccertamentoServizio SOAP call
 * through PlugAndPayConfigurazioneAccertamentiClient. SendResponse takes endpoint,
 * id_applicazione, codice_ente and path_xml from the query string and rejects the request if any
 * is missing. It then runs parseXml, callWS and parseResponse in that order. The service's outcome
 * comes back as a small XML string, JSON-encoded, with status 200. Any exception along the way
 * becomes a 500 that carries the exception's message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SmartAgentCommon;
using Newtonsoft.Json;
using SmartAgentCommonCore;
using System.Net;
using SmartAgentCommon.LORLAVIOConfigurazioneAccertamenti;
using System.ServiceModel;
using System.Xml;
using System.IO;

namespace SmartAgent
{
    public class LORLAVIOAssociaAccertamentoServizio : BaseRouteResolver, SmartAgentCommon.IRouteResolver
    {
        /// <summary>
        /// Query-string keys read by SendResponse; all four are required and are checked in this
        /// order.
        /// </summary>
        private const String PARAMETRO_ENDPOINT = "endpoint";
        private const String PARAMETRO_ID_APPLICAZIONE = "id_applicazione";
        private const String PARAMETRO_CODICE_ENTE = "codice_ente";
        private const String PARAMETRO_PATH_XML = "path_xml";

        /// <summary>
        /// Texts of the 500 replies, one per missing parameter, each sent as a JSON string literal.
        /// </summary>
        private const String ERR_MSG_PARAMETRO_ENDPOINT_MANCANTE = "Parametro endpoint mancante";
        private const String ERR_MSG_PARAMETRO_ID_APPLICAZIONE = "Parametro id_applicazione mancante";
        private const String ERR_MSG_PARAMETRO_CODICE_ENTE = "Parametro codice_ente mancante";
        private const String ERR_MSG_PARAMETRO_PATH_XML = "Parametro path_xml mancante";

        /// <summary>
        /// Prefix for the message of any caught exception; e.Message is appended directly after it,
        /// with nothing in between.
        /// </summary>
        private const String ERR_MSG_WS = "Errore chiamata ws";


        /// <summary>
        /// Only the first missing parameter is reported, and a null or empty value counts as
        /// missing. Every Message is a JSON string literal, so an XML result such as
        /// &lt;Esito&gt;V&lt;/Esito&gt; is sent as the quoted, escaped string
        /// "&lt;Esito&gt;V&lt;/Esito&gt;".
        /// </summary>
        public SmartAgentCommon.RouteResolverResponse SendResponse(SmartAgentCommonCore.ISmartAgent agent, HttpListenerContext context)
        {
            SmartAgentCommon.RouteResolverResponse result = new SmartAgentCommon.RouteResolverResponse();

            // QueryString.Get returns null when the key is absent, and the checks below treat that
            // the same as an empty value.
            String endpoint = context.Request.QueryString.Get(PARAMETRO_ENDPOINT);
            String idApplicazione = context.Request.QueryString.Get(PARAMETRO_ID_APPLICAZIONE);
            String codiceEnte = context.Request.QueryString.Get(PARAMETRO_CODICE_ENTE);
            String pathXml = context.Request.QueryString.Get(PARAMETRO_PATH_XML);

            if (String.IsNullOrEmpty(endpoint))
            {
                result.Status = 500;
                result.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_ENDPOINT_MANCANTE);
                return result;
            }

            if (String.IsNullOrEmpty(idApplicazione))
            {
                result.Status = 500;
                result.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_ID_APPLICAZIONE);
                return result;
            }

            if (String.IsNullOrEmpty(codiceEnte))
            {
                result.Status = 500;
                result.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_CODICE_ENTE);
                return result;
            }

            if (String.IsNullOrEmpty(pathXml))
            {
                result.Status = 500;
                result.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_PATH_XML);
                return result;
            }

            try
            {

                // The file is parsed before any network activity, so a bad path or malformed XML
                // fails without contacting the service.
                var accertamentiPerServizi = parseXml(pathXml);

                string res = callWS(endpoint, idApplicazione, codiceEnte, accertamentiPerServizi);

                // Status 200 only means the call completed; the service's own outcome is inside
                // the returned XML text.
                result.Status = 200;
                result.Message = JsonConvert.SerializeObject(res);
            }
            catch (Exception e)
            {
                // File loading, XML parsing, building the endpoint URI and the SOAP call all end
                // up here, distinguishable only by their message text.
                result.Status = 500;
                result.Message = JsonConvert.SerializeObject(ERR_MSG_WS + e.Message);
            }

            return result;
        }

        /// <summary>
        /// Sends one request carrying every parsed entry and returns the reply rendered by
        /// parseResponse. A new binding and client are built on each call.
        /// </summary>
        private string callWS(String endpoint, String idApplicazione, String codiceEnte, AccertamentiServiziPerCodice[] accertamentiPerServizi)
        {

            BasicHttpBinding bindingToUse = new BasicHttpBinding();

            bindingToUse.Name = "LORLAVIOBinding";
            // Transport security requires an https endpoint address; WCF rejects other schemes,
            // and that error is reported by SendResponse's catch.
            bindingToUse.Security.Mode = BasicHttpSecurityMode.Transport;

            EndpointAddress endpointAddress = new EndpointAddress(endpoint);

            RichiestaAssociaAccertamentoServizio request = new RichiestaAssociaAccertamentoServizio();

            request.IdApplicazione = idApplicazione;
            request.CodiceEnte = codiceEnte;
            request.AccertamentiServizi = accertamentiPerServizi;

            PlugAndPayConfigurazioneAccertamentiClient client = new PlugAndPayConfigurazioneAccertamentiClient(bindingToUse, endpointAddress);

            RispostaAssociaAccertamentoServizio result = client.AssociaAccertamentoServizio(request);

            return parseResponse(result);
        }

        /// <summary>
        /// Turns each direct child of the root element into one entry, in document order. The
        /// root's own name is not checked, and a root with no children yields an empty array that
        /// is still sent.
        /// </summary>
        private AccertamentiServiziPerCodice[] parseXml(string pathXml)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, Load does not fetch external resources the document refers to,
            // such as an external DTD.
            doc.XmlResolver = null;
            doc.Load(pathXml);

            // Only direct children of the root become entries; anything nested deeper is read only
            // through the SelectSingleNode lookups below.
            XmlNodeList nodes = doc.DocumentElement.ChildNodes;

            List<AccertamentiServiziPerCodice> accertamenti = new List<AccertamentiServiziPerCodice>();

            foreach (XmlNode node in nodes)
            {
                AccertamentiServiziPerCodice accertamentoPerServizio = new AccertamentiServiziPerCodice();

                // Each child must contain CodiceServizio, CodiceAccertamento, Default and Attivo.
                // If one is missing, SelectSingleNode returns null and the InnerText access
                // throws, so no request is sent at all.
                accertamentoPerServizio.CodiceServizio = node.SelectSingleNode("CodiceServizio").InnerText;
                accertamentoPerServizio.CodiceAccertamento = node.SelectSingleNode("CodiceAccertamento").InnerText;

                bool defaultValue = false;
                // bool.TryParse accepts only true or false, ignoring case and surrounding
                // whitespace. Anything else, such as 1 or yes, silently leaves the flag false.
                bool.TryParse(node.SelectSingleNode("Default").InnerText, out defaultValue);
                accertamentoPerServizio.Default = defaultValue;

                bool attivoValue = false;
                bool.TryParse(node.SelectSingleNode("Attivo").InnerText, out attivoValue);
                accertamentoPerServizio.Attivo = attivoValue;

                accertamenti.Add(accertamentoPerServizio);
            }

            return accertamenti.ToArray();
        }

        /// <summary>
        /// Wraps the reply's esito value in a single Esito element: if esito.ToString() gives V,
        /// the result is &lt;Esito&gt;V&lt;/Esito&gt;. No other field of the reply is read.
        /// </summary>
        private string parseResponse(RispostaAssociaAccertamentoServizio response)
        {

            StringWriter sw = new StringWriter();
            XmlTextWriter xmlWriter = new XmlTextWriter(sw);

            XmlDocument doc = new XmlDocument();

            XmlElement esitoRoot = doc.CreateElement("Esito");
            XmlText esitoText = doc.CreateTextNode(response.esito.ToString());
            esitoRoot.AppendChild(esitoText);
            doc.AppendChild(esitoRoot);

            doc.WriteTo(xmlWriter);
            // Flush pushes the writer's buffered output into the StringWriter before its text is
            // read.
            xmlWriter.Flush();

            return sw.ToString();
        }
    }
}
