/*
 * Calls the ConfigurazioniAccertamentiEnteServizio SOAP operation for the endpoint,
 * id_applicazione, codice_ente and codice_servizio taken from the query string, and returns the
 * reply as XML text inside a JSON string. SendResponse validates the parameters and then hands
 * them to callWS. callWS builds a transport-secured WCF client for the caller-supplied endpoint
 * and sends one request. parseResponse rewrites the reply as an Esito document. Any exception from
 * the call or the conversion ends as status 500.
 */
using System;
using SmartAgentCommonCore;
using SmartAgentCommon;
using System.Net;
using System.ServiceModel;
using SmartAgentCommon.LORLAVIOConfigurazioneAccertamenti;
using Newtonsoft.Json;
using System.Xml;
using System.IO;

namespace SmartAgent
{
    public class LORLAVIOConfigurazioniAccertamentiEnteServizio : BaseRouteResolver, IRouteResolver
    {
        private const string PARAMETRO_ENDPOINT = "endpoint";
        private const string PARAMETRO_ID_APPLICAZIONE = "id_applicazione";
        private const string PARAMETRO_CODICE_ENTE = "codice_ente";
        private const string PARAMETRO_CODICE_SERVIZIO = "codice_servizio";

        private const string ERR_MSG_PARAMETRO_ENDPOINT_MANCANTE = "Parametro endpoint mancante";
        private const string ERR_MSG_PARAMETRO_ID_APPLICAZIONE = "Parametro id_applicazione mancante";
        private const string ERR_MSG_PARAMETRO_CODICE_ENTE = "Parametro codice_ente mancante";
        private const string ERR_MSG_WS = "Errore chiamata ws";


        public RouteResolverResponse SendResponse(ISmartAgent agent, HttpListenerContext context){
            
            RouteResolverResponse response = new RouteResolverResponse();

            string endpoint = context.Request.QueryString.Get(PARAMETRO_ENDPOINT);
            string idApplicazione = context.Request.QueryString.Get(PARAMETRO_ID_APPLICAZIONE);
            string codiceEnte = context.Request.QueryString.Get(PARAMETRO_CODICE_ENTE);
            // codice_servizio is the only parameter not checked below; when it is absent it
            // reaches the request as null.
            string codiceServizio = context.Request.QueryString.Get(PARAMETRO_CODICE_SERVIZIO);

            // The checks run in the order endpoint, id_applicazione, codice_ente. Only the first
            // missing one is reported, each with status 500.
            if (string.IsNullOrEmpty(endpoint))
            {
                response.Status = 500;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_ENDPOINT_MANCANTE);
                return response;
            }
            if (string.IsNullOrEmpty(idApplicazione))
            {
                response.Status = 500;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_ID_APPLICAZIONE);
                return response;
            }
            if (string.IsNullOrEmpty(codiceEnte))
            {
                response.Status = 500;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_CODICE_ENTE);
                return response;
            }

            try {

                string res = callWS(endpoint, idApplicazione, codiceEnte, codiceServizio);
                response.Status = 200;
                // The XML text from parseResponse is serialized as a JSON string, so the caller
                // receives it quoted and escaped rather than as raw XML.
                response.Message = JsonConvert.SerializeObject(res);

            } catch(Exception e)
            {
                response.Status = 500;
                // The exception text is appended directly after ERR_MSG_WS, with no separator
                // between them.
                response.Message = JsonConvert.SerializeObject(ERR_MSG_WS + e.Message);
            }

            return response;

        }

        /// <summary>
        /// Builds a new binding and client on every call, addressed to the endpoint exactly as it
        /// came from the query string. With BasicHttpSecurityMode.Transport, WCF accepts only an
        /// https address, so an http endpoint makes the call throw, and SendResponse reports that
        /// as 500.
        /// </summary>
        private string callWS(string endpoint, string idApplicazione, string codiceEnte, string codiceServizio)
        {
            BasicHttpBinding binding = new BasicHttpBinding();
            binding.Name = "LORLAVIOBinding";
            binding.Security.Mode = BasicHttpSecurityMode.Transport;
            EndpointAddress endpointAddress = new EndpointAddress(endpoint);
            RichiestaRicercaConfigurazioniAccertamenti richiesta = new RichiestaRicercaConfigurazioniAccertamenti();
            richiesta.IdApplicazione = idApplicazione;
            richiesta.CodiceEnte = codiceEnte;
            richiesta.CodiceServizio = codiceServizio;
            // The client is built from the binding and address given here, not from application
            // configuration.
            PlugAndPayConfigurazioneAccertamentiClient client = new PlugAndPayConfigurazioneAccertamentiClient(binding, endpointAddress);

            RispostaRicercaConfigurazioniAccertamenti response = client.ConfigurazioniAccertamentiEnteServizio(richiesta);
            return parseResponse(response);
        }

        /// <summary>
        /// Builds an Esito root with one Configurazione element per returned item. Each element
        /// holds Codice, Descrizione, PeriodoDiRiferimento, Abilitato, Default and Attivo in that
        /// order. A null or empty array yields &lt;Esito&gt;KO&lt;/Esito&gt; instead, so an empty
        /// result and a missing one look the same to the caller.
        /// </summary>
        private string parseResponse(RispostaRicercaConfigurazioniAccertamenti response)
        {
            StringWriter stringWriter = new StringWriter();
            // The writer keeps its default formatting, so the output has no indentation. It also
            // has no XML declaration, because the document never gets one.
            XmlTextWriter formatedXML = new XmlTextWriter(stringWriter);
            XmlDocument xmlDoc = new XmlDocument();

            XmlElement rootNode = xmlDoc.CreateElement("Esito");
            xmlDoc.AppendChild(rootNode);
            if (response.ConfigurazioniDiAccertamenti != null && response.ConfigurazioniDiAccertamenti.Length > 0)
            {
                XmlElement node;
                XmlText text;
                foreach (ConfigurazioniAccertamentiServizio confAccertamentoServizio in response.ConfigurazioniDiAccertamenti)
                {
                    XmlElement configurazioneNode = xmlDoc.CreateElement(string.Empty, "Configurazione", string.Empty);
                    rootNode.AppendChild(configurazioneNode);
                    node = xmlDoc.CreateElement(string.Empty, "Codice", string.Empty);
                    // The first three values are copied as text; Abilitato, Default and Attivo are
                    // written through ToString.
                    text = xmlDoc.CreateTextNode(confAccertamentoServizio.Codice);
                    node.AppendChild(text);
                    configurazioneNode.AppendChild(node);
                    node = xmlDoc.CreateElement(string.Empty, "Descrizione", string.Empty);
                    text = xmlDoc.CreateTextNode(confAccertamentoServizio.Descrizione);
                    node.AppendChild(text);
                    configurazioneNode.AppendChild(node);
                    node = xmlDoc.CreateElement(string.Empty, "PeriodoDiRiferimento", string.Empty);
                    text = xmlDoc.CreateTextNode(confAccertamentoServizio.PeriodoDiRiferimento);
                    node.AppendChild(text);
                    configurazioneNode.AppendChild(node);
                    node = xmlDoc.CreateElement(string.Empty, "Abilitato", string.Empty);
                    text = xmlDoc.CreateTextNode(confAccertamentoServizio.Abilitato.ToString());
                    node.AppendChild(text);
                    configurazioneNode.AppendChild(node);
                    node = xmlDoc.CreateElement(string.Empty, "Default", string.Empty);
                    text = xmlDoc.CreateTextNode(confAccertamentoServizio.Default.ToString());
                    node.AppendChild(text);
                    configurazioneNode.AppendChild(node);
                    node = xmlDoc.CreateElement(string.Empty, "Attivo", string.Empty);
                    text = xmlDoc.CreateTextNode(confAccertamentoServizio.Attivo.ToString());
                    node.AppendChild(text);
                    configurazioneNode.AppendChild(node);
                }
            }
            else
            {
                XmlText text = xmlDoc.CreateTextNode("KO");
                rootNode.AppendChild(text);
            }
            // Flush pushes the writer's buffered output into stringWriter. Reading stringWriter
            // before the flush could return an incomplete document.
            xmlDoc.WriteTo(formatedXML);
            formatedXML.Flush();
            return stringWriter.ToString();
        }
    }
}
