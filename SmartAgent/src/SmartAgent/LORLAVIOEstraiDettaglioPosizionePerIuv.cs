/*
 * Calls the EstraiDettaglioPosizionePerIuv SOAP operation for one identificativo and returns the
 * found position as XML text inside a JSON string. SendResponse requires endpoint,
 * id_applicazione, codice_ente and identificativo, and answers 500 for the first one missing.
 * estraiDettaglio then sends the request through a transport-secured WCF client aimed at the
 * caller-supplied endpoint. parseResponse flattens the reply into an Esito document.
 * estraiDettaglio and parseResponse are public, so they can also be used without an HTTP context.
 */
using System;
using SmartAgentCommonCore;
using SmartAgentCommon;
using System.Net;
using System.ServiceModel;
using Newtonsoft.Json;
using SmartAgentCommon.LORLAVIOServiceReference;
using System.Xml;
using System.IO;

namespace SmartAgent
{
    public class LORLAVIOEstraiDettaglioPosizionePerIuv : BaseRouteResolver, IRouteResolver
    {
        private const string PARAMETRO_ENDPOINT = "endpoint";
        private const string PARAMETRO_ID_APPLICAZIONE = "id_applicazione";
        private const string PARAMETRO_CODICE_ENTE = "codice_ente";
        private const string PARAMETRO_IDENTIFICATIVO = "identificativo";

        private const string ERR_MSG_PARAMETRO_ENDPOINT_MANCANTE = "Parametro endpoint mancante";
        private const string ERR_MSG_PARAMETRO_ID_APPLICAZIONE = "Parametro id_applicazione mancante";
        private const string ERR_MSG_PARAMETRO_CODICE_ENTE = "Parametro codice_ente mancante";
        private const string ERR_MSG_PARAMETRO_IDENTIFICATIVO = "Parametro identificativo mancante";
        private const string ERR_MSG_WS = "Errore chiamata ws";


        public RouteResolverResponse SendResponse(ISmartAgent agent, HttpListenerContext context)
        {
            
            RouteResolverResponse response = new RouteResolverResponse();

            string endpoint = context.Request.QueryString.Get(PARAMETRO_ENDPOINT);
            string idApplicazione = context.Request.QueryString.Get(PARAMETRO_ID_APPLICAZIONE);
            string codiceEnte = context.Request.QueryString.Get(PARAMETRO_CODICE_ENTE);
            string identificativo = context.Request.QueryString.Get(PARAMETRO_IDENTIFICATIVO);

            // The checks run in declaration order, and each returns at once, so a request missing
            // several parameters reports only the first.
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
            if (string.IsNullOrEmpty(identificativo))
            {
                response.Status = 500;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_IDENTIFICATIVO);
                return response;
            }

            try {

                // Any exception from the call or from building the XML lands in the catch below as
                // status 500, with the exception text appended directly after ERR_MSG_WS.
                string res = estraiDettaglio(endpoint, idApplicazione, codiceEnte, identificativo);
                response.Status = 200;
                // The XML is returned JSON-encoded as a string, so the caller must decode the JSON
                // before parsing the XML.
                response.Message = JsonConvert.SerializeObject(res);

            } catch(Exception e)
            {
                response.Status = 500;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_WS + e.Message);
            }

            return response;

        }

        /// <summary>
        /// Creates a fresh binding and PlugAndPayGestioneFinanziariaClient on each request.
        /// Transport security mode means WCF accepts only an https endpoint address; any other
        /// scheme throws and is reported by SendResponse.
        /// </summary>
        public string estraiDettaglio(string endpoint, string idApplicazione, string codiceEnte, string identificativo)
        {
            BasicHttpBinding binding = new BasicHttpBinding();
            binding.Name = "LORLAVIOBinding";
            binding.Security.Mode = BasicHttpSecurityMode.Transport;
            EndpointAddress endpointAddress = new EndpointAddress(endpoint);
            RichiestaEstraiDettaglioPosizionePerIuv richiesta = new RichiestaEstraiDettaglioPosizionePerIuv();
            richiesta.IdApplicazione = idApplicazione;
            richiesta.CodiceEnte = codiceEnte;
            // The query parameter identificativo maps to the request's Identificativo field.
            richiesta.Identificativo = identificativo;
            PlugAndPayGestioneFinanziariaClient client = new PlugAndPayGestioneFinanziariaClient(binding, endpointAddress);

            RispostaEstraiDettaglioPosizionePerIuv response = client.EstraiDettaglioPosizionePerIuv(richiesta);
            return parseResponse(response);
        }

        /// <summary>
        /// Produces Esito/Posizione when the reply carries a position, and
        /// &lt;Esito&gt;KO&lt;/Esito&gt; when Posizione is null. Inside Posizione the children come
        /// in a fixed order: Identificativo, Debitore, Causale, ImportoInCentesimi, Accertamenti.
        /// Debitore nests TipoPagatore, Nominativo, CodiceFiscalePartitaIva and Indirizzo. The
        /// output is written unindented and without an XML declaration.
        /// </summary>
        public string parseResponse(RispostaEstraiDettaglioPosizionePerIuv response)
        {
            StringWriter stringWriter = new StringWriter();
            // XmlTextWriter buffers, which is why Flush is called before the StringWriter is read.
            XmlTextWriter formatedXML = new XmlTextWriter(stringWriter);
            XmlDocument xmlDoc = new XmlDocument();

            XmlElement rootNode = xmlDoc.CreateElement("Esito");
            xmlDoc.AppendChild(rootNode);
            if (response.Posizione != null)
            {
                XmlElement node;
                XmlText text;

                XmlElement posizioneNode = xmlDoc.CreateElement(string.Empty, "Posizione", string.Empty);
                rootNode.AppendChild(posizioneNode);
                node = xmlDoc.CreateElement(string.Empty, "Identificativo", string.Empty);
                // The element is named Identificativo, but its text comes from the reply's
                // IdentificativoPosizione.
                text = xmlDoc.CreateTextNode(response.Posizione.IdentificativoPosizione);
                node.AppendChild(text);
                posizioneNode.AppendChild(node);

                XmlElement debitoreNode = xmlDoc.CreateElement(string.Empty, "Debitore", string.Empty);
                posizioneNode.AppendChild(debitoreNode);
                node = xmlDoc.CreateElement(string.Empty, "TipoPagatore", string.Empty);
                text = xmlDoc.CreateTextNode(response.Posizione.Debitore.TipoPagatore.ToString());
                node.AppendChild(text);
                debitoreNode.AppendChild(node);
                node = xmlDoc.CreateElement(string.Empty, "Nominativo", string.Empty);
                text = xmlDoc.CreateTextNode(response.Posizione.Debitore.Nominativo);
                node.AppendChild(text);
                debitoreNode.AppendChild(node);
                node = xmlDoc.CreateElement(string.Empty, "CodiceFiscalePartitaIva", string.Empty);
                text = xmlDoc.CreateTextNode(response.Posizione.Debitore.CodiceFiscalePartitaIva);
                node.AppendChild(text);
                debitoreNode.AppendChild(node);
                node = xmlDoc.CreateElement(string.Empty, "Indirizzo", string.Empty);
                text = xmlDoc.CreateTextNode(response.Posizione.Debitore.Indirizzo);
                node.AppendChild(text);
                debitoreNode.AppendChild(node);

                node = xmlDoc.CreateElement(string.Empty, "Causale", string.Empty);
                text = xmlDoc.CreateTextNode(response.Posizione.Causale);
                node.AppendChild(text);
                posizioneNode.AppendChild(node);
                node = xmlDoc.CreateElement(string.Empty, "ImportoInCentesimi", string.Empty);
                // Amounts are written with ToString exactly as received, with no unit conversion
                // or formatting.
                text = xmlDoc.CreateTextNode(response.Posizione.ImportoInCentesimi.ToString());
                node.AppendChild(text);
                posizioneNode.AppendChild(node);

                // Accertamenti is always emitted for a found position; an empty collection leaves
                // it as an empty element.
                XmlElement accertamentiNode = xmlDoc.CreateElement(string.Empty, "Accertamenti", string.Empty);
                posizioneNode.AppendChild(accertamentiNode);
                // Each Accertamento repeats the same four children in order: Codice, Descrizione,
                // PeriodoDiRiferimento, ImportoInCentesimi. For example, two items in the reply
                // give two Accertamento elements under Accertamenti, in reply order.
                foreach (Accertamento accertamento in response.Posizione.Accertamenti)
                {
                    XmlElement accertamentoNode = xmlDoc.CreateElement(string.Empty, "Accertamento", string.Empty);
                    accertamentiNode.AppendChild(accertamentoNode);
                    node = xmlDoc.CreateElement(string.Empty, "Codice", string.Empty);
                    text = xmlDoc.CreateTextNode(accertamento.Codice);
                    node.AppendChild(text);
                    accertamentoNode.AppendChild(node);
                    node = xmlDoc.CreateElement(string.Empty, "Descrizione", string.Empty);
                    text = xmlDoc.CreateTextNode(accertamento.Descrizione);
                    node.AppendChild(text);
                    accertamentoNode.AppendChild(node);
                    node = xmlDoc.CreateElement(string.Empty, "PeriodoDiRiferimento", string.Empty);
                    text = xmlDoc.CreateTextNode(accertamento.PeriodoDiRiferimento);
                    node.AppendChild(text);
                    accertamentoNode.AppendChild(node);
                    node = xmlDoc.CreateElement(string.Empty, "ImportoInCentesimi", string.Empty);
                    text = xmlDoc.CreateTextNode(accertamento.ImportoInCentesimi.ToString());
                    node.AppendChild(text);
                    accertamentoNode.AppendChild(node);
                }
            }
            else
            {
                XmlText text = xmlDoc.CreateTextNode("KO");
                rootNode.AppendChild(text);
            }
            xmlDoc.WriteTo(formatedXML);
            // Without this flush, buffered output could be missing from the returned string.
            formatedXML.Flush();
            return stringWriter.ToString();
        }
    }
}
