/*
 * Forwards a request to the AttivaAssociazioneAccertamentoServizio operation of a SOAP service and
 * reports its outcome over HTTP. SendResponse takes five query-string values and validates them in
 * a fixed order, returning status 500 with a JSON-quoted message at the first one that is null or
 * empty. With all five present it calls callWS, which creates a transport-secured client for the
 * endpoint given by the caller and sends the request. parseResponse turns the reply's esito into a
 * small XML string. SendResponse serializes that string with status 200, or maps any exception
 * into a 500 that includes the exception text.
 */
using System;
using System.IO;
using System.Net;
using System.ServiceModel;
using System.Xml;
using SmartAgentCommon;
using SmartAgentCommon.LORLAVIOConfigurazioneAccertamenti;
using SmartAgentCommonCore;
using Newtonsoft.Json;
using RestSharp;

namespace SmartAgent
{
    /// <summary>
    /// Stateless resolver: binding, request and client are created anew per call, so nothing is
    /// shared between requests.
    /// </summary>
    public class LORLAVIOAttivaAssociazioneAccertamentoServizio : BaseRouteResolver, IRouteResolver
    {
        /// <summary>
        /// Query-string keys; compared with the enabling route this one also requires
        /// codice_servizio.
        /// </summary>
        private const string PARAMETRO_ENDPOINT = "endpoint";
        private const string PARAMETRO_ID_APPLICAZIONE = "id_applicazione";
        private const string PARAMETRO_CODICE_ENTE = "codice_ente";
        private const string PARAMETRO_CODICE_ACCERTAMENTO = "codice_accertamento";
        private const string PARAMETRO_CODICE_SERVIZIO = "codice_servizio";

        /// <summary>
        /// One message per required key, returned JSON-serialized with status 500.
        /// </summary>
        private const string ERR_MSG_PARAMETRO_ENDPOINT_MANCANTE = "Parametro endpoint mancante";
        private const string ERR_MSG_PARAMETRO_ID_APPLICAZIONE = "Parametro id_applicazione mancante";
        private const string ERR_MSG_PARAMETRO_CODICE_ENTE = "Parametro codice_ente mancante";
        private const string ERR_MSG_PARAMETRO_CODICE_ACCERTAMENTO = "Parametro codice_accertamento mancante";
        private const string ERR_MSG_PARAMETRO_CODICE_SERVIZIO = "Parametro codice_servizio mancante";
        /// <summary>
        /// Prefix for failures during the call; the exception message follows it with no space,
        /// e.g. message X gives "Errore chiamata ws" then X.
        /// </summary>
        private const string ERR_MSG_WS = "Errore chiamata ws";
        
        public RouteResolverResponse SendResponse(ISmartAgent agent, HttpListenerContext context)
        {
            var response = new RouteResolverResponse();
            
            // All five values are read up front; Get returns null for absent keys, which the
            // checks below treat the same as an empty value.
            string endpoint = context.Request.QueryString.Get(PARAMETRO_ENDPOINT);
            string idApplicazione = context.Request.QueryString.Get(PARAMETRO_ID_APPLICAZIONE);
            string codiceEnte = context.Request.QueryString.Get(PARAMETRO_CODICE_ENTE);
            string codiceAccertamento = context.Request.QueryString.Get(PARAMETRO_CODICE_ACCERTAMENTO);
            string codiceServizio = context.Request.QueryString.Get(PARAMETRO_CODICE_SERVIZIO);
            
            // Only the first missing value is reported: a request without codice_ente and
            // codice_servizio gets just the codice_ente message. Whitespace-only values are
            // accepted.
            if (string.IsNullOrEmpty(endpoint))
            {
                response.Status = 500;
                // The message is a JSON string literal, i.e. the text in double quotes.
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
            
            if (string.IsNullOrEmpty(codiceAccertamento))
            {
                response.Status = 500;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_CODICE_ACCERTAMENTO);
                return response;
            }
            
            if (string.IsNullOrEmpty(codiceServizio))
            {
                response.Status = 500;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_CODICE_SERVIZIO);
                return response;
            }
            
            // Validation has finished here, so only errors from building the address, calling the
            // service or reading its reply reach this try, and all of them become a 500.
            try
            {
                var r = callWS(endpoint, idApplicazione, codiceEnte, codiceAccertamento, codiceServizio);
                response.Status = (int) HttpStatusCode.OK;
                // r holds XML text, so the 200 body is that XML encoded as one JSON string.
                response.Message = JsonConvert.SerializeObject(r);
            }
            catch (Exception ex)
            {
                response.Status = 500;
                // Only ex.Message is kept; inner exceptions and stack trace are dropped from the
                // response.
                response.Message = JsonConvert.SerializeObject(ERR_MSG_WS + ex.Message);
            }
                        
            return response;
        }
        
        /// <summary>
        /// The caller-supplied endpoint decides where the request goes; codiceServizio is the only
        /// field added beyond the enabling route's request.
        /// </summary>
        private string callWS(string endpoint, string idApplicazione, string codiceEnte, string codiceAccertamento, string codiceServizio)
        {
            //creo il binding
            var wsBinding = new BasicHttpBinding();
            wsBinding.Name = "LORLAVIOBinding";
            // Transport security means the address must use https; any other scheme makes WCF
            // throw, which SendResponse reports as a 500.
            wsBinding.Security.Mode = BasicHttpSecurityMode.Transport;
            var wsEndpoint = new EndpointAddress(endpoint);

            //Creo la richiesta
            var req = new RichiestaAttivaAssociazioneAccertamentoServizio();
            req.IdApplicazione = idApplicazione;
            req.CodiceEnte = codiceEnte;
            req.CodiceAccertamento = codiceAccertamento;
            req.CodiceServizio = codiceServizio;

            var client = new PlugAndPayConfigurazioneAccertamentiClient(wsBinding, wsEndpoint);
            // Blocking call; its exceptions are not caught here and reach SendResponse.
            var res = client.AttivaAssociazioneAccertamentoServizio(req);

            return parseResponse(res);
        }
        
         /// <summary>
         /// Produces "&lt;Esito&gt;v&lt;/Esito&gt;" where v is response.esito.ToString(), with no
         /// XML declaration since none was added to the document. A null reply throws when esito is
         /// read and is reported as a 500 by the caller.
         /// </summary>
         private string parseResponse(RispostaAttivaAssociazioneAccertamentoServizio response)
        {
            // Preparo il risultato
            var sw = new StringWriter();
            var xw = new XmlTextWriter(sw);
            XmlDocument xDoc = new XmlDocument();
            
            XmlElement nodoPadreEsito = xDoc.CreateElement("Esito");
            XmlText elementEsito = xDoc.CreateTextNode(response.esito.ToString());
            nodoPadreEsito.AppendChild(elementEsito);
            xDoc.AppendChild(nodoPadreEsito);
            
            // WriteTo sends the whole document to xw, and Flush pushes it into sw before
            // sw.ToString() reads it.
            xDoc.WriteTo(xw);
            xw.Flush();
            
            return sw.ToString();
        }
    }
}
