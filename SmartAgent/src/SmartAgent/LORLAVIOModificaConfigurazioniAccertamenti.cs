/*
 * Handles one HTTP route that reads configuration entries from an XML file and submits them in one
 * ModificaConfigurazioniAccertamenti SOAP call through PlugAndPayConfigurazioneAccertamentiClient.
 * SendResponse takes endpoint, id_applicazione, codice_ente and path_xml from the query string
 * and, once all are present, runs parseXml, callWS and parseResponse in sequence. Each direct
 * child of the file's root becomes a ConfigurazioneDiAccertamento. The reply's per-configuration
 * outcomes are rendered as an XML report, or as a bare KO when the reply lists none. The report
 * goes back JSON-encoded with status 200; a missing parameter or any exception yields status 500.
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
    public class LORLAVIOModificaConfigurazioniAccertamenti : BaseRouteResolver, SmartAgentCommon.IRouteResolver
    {
        /// <summary>
        /// Query-string keys; all four are required and validated in this order.
        /// </summary>
        private const String PARAMETRO_ENDPOINT = "endpoint";
        private const String PARAMETRO_ID_APPLICAZIONE = "id_applicazione";
        private const String PARAMETRO_CODICE_ENTE = "codice_ente";
        private const String PARAMETRO_PATH_XML = "path_xml";

        /// <summary>
        /// Texts for the 500 reply when the matching parameter is null or empty, each JSON-encoded
        /// as a string.
        /// </summary>
        private const String ERR_MSG_PARAMETRO_ENDPOINT_MANCANTE = "Parametro endpoint mancante";
        private const String ERR_MSG_PARAMETRO_ID_APPLICAZIONE = "Parametro id_applicazione mancante";
        private const String ERR_MSG_PARAMETRO_CODICE_ENTE = "Parametro codice_ente mancante";
        private const String ERR_MSG_PARAMETRO_PATH_XML = "Parametro path_xml mancante";

        /// <summary>
        /// Prefix for caught exception messages; e.Message follows it directly, with no separator.
        /// </summary>
        private const String ERR_MSG_WS = "Errore chiamata ws";


        /// <summary>
        /// Only the first missing parameter is reported; for example, if codice_ente and path_xml
        /// are both absent, only the codice_ente message is returned. On success, Message is the
        /// XML report wrapped as an escaped JSON string literal.
        /// </summary>
        public SmartAgentCommon.RouteResolverResponse SendResponse(SmartAgentCommonCore.ISmartAgent agent, HttpListenerContext context)
        {
            SmartAgentCommon.RouteResolverResponse result = new SmartAgentCommon.RouteResolverResponse();

            // QueryString.Get returns null for an absent key, which String.IsNullOrEmpty below
            // treats the same as an empty value.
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

                // Parsing happens before the network call, so a bad path or malformed XML fails
                // without contacting the service.
                var configurazioniDiAccertamenti = parseXml(pathXml);

                string res = callWS(endpoint, idApplicazione, codiceEnte, configurazioniDiAccertamenti);

                result.Status = 200;
                result.Message = JsonConvert.SerializeObject(res);
            }
            catch (Exception e)
            {
                // Errors from file loading, parsing, URI creation and the SOAP call are all
                // reported the same way here, differing only in message text.
                result.Status = 500;
                result.Message = JsonConvert.SerializeObject(ERR_MSG_WS + e.Message);
            }

            return result;
        }

        /// <summary>
        /// Sends all parsed configurations in one request and returns parseResponse's XML text. The
        /// binding and client are built anew on every call.
        /// </summary>
        private string callWS(String endpoint, String idApplicazione, String codiceEnte, ConfigurazioneDiAccertamento[] configurazioniDiAccertamenti)
        {

            BasicHttpBinding bindingToUse = new BasicHttpBinding();

            bindingToUse.Name = "LORLAVIOBinding";
            // Transport security means only an https endpoint works; other schemes raise an error
            // that SendResponse's catch reports.
            bindingToUse.Security.Mode = BasicHttpSecurityMode.Transport;

            EndpointAddress endpointAddress = new EndpointAddress(endpoint);

            RichiestaModificaConfigurazioniAccertamenti request = new RichiestaModificaConfigurazioniAccertamenti();

            request.IdApplicazione = idApplicazione;
            request.CodiceEnte = codiceEnte;
            request.ConfigurazioniDiAccertamenti = configurazioniDiAccertamenti;

            PlugAndPayConfigurazioneAccertamentiClient client = new PlugAndPayConfigurazioneAccertamentiClient(bindingToUse, endpointAddress);

            RispostaModificaConfigurazioniAccertamenti result = client.ModificaConfigurazioniAccertamenti(request);

            return parseResponse(result);
        }

        /// <summary>
        /// Each direct child of the root becomes one ConfigurazioneDiAccertamento, in document
        /// order. The root's name is not checked, and a root with no children produces an empty
        /// array that is still sent.
        /// </summary>
        private ConfigurazioneDiAccertamento[] parseXml(string pathXml)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, Load does not fetch external resources referenced by the file.
            doc.XmlResolver = null;
            doc.Load(pathXml);

            XmlNodeList nodes = doc.DocumentElement.ChildNodes;

            List<ConfigurazioneDiAccertamento> configurazioniDiAccertamenti = new List<ConfigurazioneDiAccertamento>();

            foreach (XmlNode node in nodes)
            {
                ConfigurazioneDiAccertamento confAccertamento = new ConfigurazioneDiAccertamento();

                // Every child needs Codice, Descrizione, PeriodoDiRiferimento and Abilitato. If
                // one is absent, SelectSingleNode returns null, InnerText throws, and the whole
                // request fails before sending. Text is taken as is, untrimmed.
                confAccertamento.Codice = node.SelectSingleNode("Codice").InnerText;
                confAccertamento.Descrizione = node.SelectSingleNode("Descrizione").InnerText;
                confAccertamento.PeriodoDiRiferimento = node.SelectSingleNode("PeriodoDiRiferimento").InnerText;

                bool abilitatoValue = false;
                // bool.TryParse accepts true or false in any case, with surrounding whitespace;
                // anything else, such as yes or 1, silently leaves Abilitato false.
                bool.TryParse(node.SelectSingleNode("Abilitato").InnerText, out abilitatoValue);
                confAccertamento.Abilitato = abilitatoValue;

                configurazioniDiAccertamenti.Add(confAccertamento);
            }

            return configurazioniDiAccertamenti.ToArray();
        }

        /// <summary>
        /// Builds an Esito root and, for each outcome in the reply, an EsitoConfigurazione child
        /// holding CodiceAccertamento, DescrizioneErrore and a nested Esito. For example, three
        /// outcomes give three EsitoConfigurazione elements under one root, in reply order.
        /// </summary>
        private string parseResponse(RispostaModificaConfigurazioniAccertamenti response)
        {

            StringWriter sw = new StringWriter();
            XmlTextWriter xmlWriter = new XmlTextWriter(sw);

            XmlDocument doc = new XmlDocument();

            XmlElement esitoRoot = doc.CreateElement("Esito");
            doc.AppendChild(esitoRoot);

            XmlElement tmp;
            XmlText valueText;


            // When the reply has no outcome list, or an empty one, the result is
            // <Esito>KO</Esito>, with text directly under the root.
            if (response.EsitiModificaConfigurazioniDiAccertamenti != null && response.EsitiModificaConfigurazioniDiAccertamenti.Length > 0)
            {
                foreach (var esito in response.EsitiModificaConfigurazioniDiAccertamenti)
                {
                    // An empty prefix and namespace keep each element unqualified, matching the
                    // root created without a namespace.
                    XmlElement esitoConfigurazioneRoot = doc.CreateElement(string.Empty, "EsitoConfigurazione", string.Empty);
                    esitoRoot.AppendChild(esitoConfigurazioneRoot);

                    tmp = doc.CreateElement(string.Empty, "CodiceAccertamento", string.Empty);
                    valueText = doc.CreateTextNode(esito.CodiceAccertamento);
                    tmp.AppendChild(valueText);
                    esitoConfigurazioneRoot.AppendChild(tmp);

                    tmp = doc.CreateElement(string.Empty, "DescrizioneErrore", string.Empty);
                    valueText = doc.CreateTextNode(esito.DescrizioneErrore);
                    tmp.AppendChild(valueText);
                    esitoConfigurazioneRoot.AppendChild(tmp);

                    // This nested Esito shares the root's name, so consumers must look for it
                    // inside EsitoConfigurazione.
                    tmp = doc.CreateElement(string.Empty, "Esito", string.Empty);
                    valueText = doc.CreateTextNode(esito.Esito.ToString());
                    tmp.AppendChild(valueText);
                    esitoConfigurazioneRoot.AppendChild(tmp);

                }
            }
            else
            {
                valueText = doc.CreateTextNode("KO");
                esitoRoot.AppendChild(valueText);
            }

            // WriteTo serializes the document through xmlWriter; Flush makes the StringWriter hold
            // the complete text before ToString.
            doc.WriteTo(xmlWriter);
            xmlWriter.Flush();

            return sw.ToString();
        }
    }
}
