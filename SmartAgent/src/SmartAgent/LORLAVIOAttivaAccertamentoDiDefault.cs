/*
 * Handles one HTTP route that sends a single AttivaAccertamentoDiDefault SOAP request through
 * PlugAndPayConfigurazioneAccertamentiClient, built entirely from query-string values with no file
 * involved. SendResponse requires endpoint, id_applicazione, codice_ente, codice_servizio and
 * codice_accertamento, and stops at the first one that is missing. Otherwise it calls callWS,
 * which issues the call and hands the reply to parseResponse. The resulting XML text is returned
 * JSON-encoded with status 200, while validation failures and exceptions produce status 500.
 */
using System;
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
    public class LORLAVIOAttivaAccertamentoDiDefault : BaseRouteResolver, SmartAgentCommon.IRouteResolver
    {
        /// <summary>
        /// Query-string keys; all five are required and are copied unchanged into the request.
        /// </summary>
        private const String PARAMETRO_ENDPOINT = "endpoint";
        private const String PARAMETRO_ID_APPLICAZIONE = "id_applicazione";
        private const String PARAMETRO_CODICE_ENTE = "codice_ente";
        private const String PARAMETRO_CODICE_SERVIZIO = "codice_servizio";
        private const String PARAMETRO_CODICE_ACCERTAMENTO = "codice_accertamento";

        /// <summary>
        /// Texts returned, JSON-encoded, with status 500 when the matching parameter is null or
        /// empty.
        /// </summary>
        private const String ERR_MSG_PARAMETRO_ENDPOINT_MANCANTE = "Parametro endpoint mancante";
        private const String ERR_MSG_PARAMETRO_ID_APPLICAZIONE = "Parametro id_applicazione mancante";
        private const String ERR_MSG_PARAMETRO_CODICE_ENTE = "Parametro codice_ente mancante";
        private const String ERR_MSG_PARAMETRO_CODICE_SERVIZIO = "Parametro codice_servizio mancante";
        private const String ERR_MSG_PARAMETRO_CODICE_ACCERTAMENTO = "Parametro codice_accertamento mancante";

        /// <summary>
        /// Prefix for caught exceptions; e.Message is concatenated directly after it.
        /// </summary>
        private const String ERR_MSG_WS = "Errore chiamata ws";


        /// <summary>
        /// Checks run in declaration order, so only the first missing parameter is reported. For
        /// example, if both codice_servizio and codice_accertamento are absent, only the
        /// codice_servizio message is returned.
        /// </summary>
        public SmartAgentCommon.RouteResolverResponse SendResponse(SmartAgentCommonCore.ISmartAgent agent, HttpListenerContext context)
        {
            SmartAgentCommon.RouteResolverResponse result = new SmartAgentCommon.RouteResolverResponse();

            String endpoint = context.Request.QueryString.Get(PARAMETRO_ENDPOINT);
            String idApplicazione = context.Request.QueryString.Get(PARAMETRO_ID_APPLICAZIONE);
            String codiceEnte = context.Request.QueryString.Get(PARAMETRO_CODICE_ENTE);
            String codiceServizio = context.Request.QueryString.Get(PARAMETRO_CODICE_SERVIZIO);
            String codiceAccertamento = context.Request.QueryString.Get(PARAMETRO_CODICE_ACCERTAMENTO);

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

            if (String.IsNullOrEmpty(codiceServizio))
            {
                result.Status = 500;
                result.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_CODICE_SERVIZIO);
                return result;
            }

            if (String.IsNullOrEmpty(codiceAccertamento))
            {
                result.Status = 500;
                result.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_CODICE_ACCERTAMENTO);
                return result;
            }

            try
            {
                // Any failure here, including a malformed endpoint URI or a non-https address
                // refused by the transport-secured binding, is caught below and becomes a 500
                // whose text starts with ERR_MSG_WS.
                string res = callWS(endpoint, idApplicazione, codiceEnte, codiceServizio, codiceAccertamento);

                result.Status = 200;
                // res is XML text, so the JSON encoding wraps it in a string literal and escapes
                // characters such as quotes.
                result.Message = JsonConvert.SerializeObject(res);
            }
            catch (Exception e)
            {
                result.Status = 500;
                result.Message = JsonConvert.SerializeObject(ERR_MSG_WS + e.Message);
            }

            return result;
        }

        /// <summary>
        /// Builds a fresh binding and client on each call and sends exactly one request. Values are
        /// not trimmed or checked beyond SendResponse's non-empty tests.
        /// </summary>
        private string callWS(String endpoint, String idApplicazione, String codiceEnte, String codiceServizio, String codiceAccertamento)
        {
            
                BasicHttpBinding bindingToUse = new BasicHttpBinding();
                
                bindingToUse.Name = "LORLAVIOBinding";
                // Transport mode requires an https endpoint address; other schemes fail when the
                // client is used.
                bindingToUse.Security.Mode = BasicHttpSecurityMode.Transport;

                EndpointAddress endpointAddress = new EndpointAddress(endpoint);

                RichiestaAttivaAccertamentoDiDefault request = new RichiestaAttivaAccertamentoDiDefault();

                request.IdApplicazione = idApplicazione;
                request.CodiceEnte = codiceEnte;
                request.CodiceServizio = codiceServizio;
                request.CodiceAccertamento = codiceAccertamento;

            PlugAndPayConfigurazioneAccertamentiClient client = new PlugAndPayConfigurazioneAccertamentiClient(bindingToUse, endpointAddress);

                RispostaAttivaAccertamentoDiDefault result = client.AttivaAccertamentoDiDefault(request);

                return parseResponse(result);
        }

        /// <summary>
        /// Produces the one-element document &lt;Esito&gt;V&lt;/Esito&gt;, where V is
        /// response.esito.ToString(); no other field of the reply is read.
        /// </summary>
        private string parseResponse(RispostaAttivaAccertamentoDiDefault response)
        {

            StringWriter sw = new StringWriter();
            XmlTextWriter xmlWriter = new XmlTextWriter(sw);

            XmlDocument doc = new XmlDocument();

            XmlElement esitoRoot = doc.CreateElement("Esito");
            XmlText esitoText = doc.CreateTextNode(response.esito.ToString());
            esitoRoot.AppendChild(esitoText);
            doc.AppendChild(esitoRoot);

            // WriteTo serializes the document through xmlWriter, and Flush makes sure the
            // StringWriter holds the full text before ToString reads it.
            doc.WriteTo(xmlWriter);
            xmlWriter.Flush();

            return sw.ToString();
        }
    }
}
