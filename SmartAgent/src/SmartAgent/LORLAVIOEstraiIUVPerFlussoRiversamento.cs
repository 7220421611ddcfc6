/*
 * Calls the EstraiIUVPerFlussoRiversamento SOAP operation and returns the identifiers of one
 * id_flusso as XML text inside a JSON string. SendResponse requires all four query parameters,
 * then estraiIUV sends the request through a WCF client for the caller-supplied endpoint.
 * parseResponse writes each returned IUV as an element under an elenco root. Missing parameters
 * and any exception from the call both give status 500.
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
    public class LORLAVIOEstraiIUVPerFlussoRiversamento : BaseRouteResolver, IRouteResolver
    {
        private const string PARAMETRO_ENDPOINT = "endpoint";
        private const string PARAMETRO_ID_APPLICAZIONE = "id_applicazione";
        private const string PARAMETRO_CODICE_ENTE = "codice_ente";
        private const string PARAMETRO_ID_FLUSSO = "id_flusso";

        private const string ERR_MSG_PARAMETRO_ENDPOINT_MANCANTE = "Parametro endpoint mancante";
        private const string ERR_MSG_PARAMETRO_ID_APPLICAZIONE = "Parametro id_applicazione mancante";
        private const string ERR_MSG_PARAMETRO_CODICE_ENTE = "Parametro codice_ente mancante";
        private const string ERR_MSG_PARAMETRO_ID_FLUSSO = "Parametro id_flusso mancante";
        private const string ERR_MSG_WS = "Errore chiamata ws";


        public RouteResolverResponse SendResponse(ISmartAgent agent, HttpListenerContext context)
        {
            
            RouteResolverResponse response = new RouteResolverResponse();

            string endpoint = context.Request.QueryString.Get(PARAMETRO_ENDPOINT);
            string idApplicazione = context.Request.QueryString.Get(PARAMETRO_ID_APPLICAZIONE);
            string codiceEnte = context.Request.QueryString.Get(PARAMETRO_CODICE_ENTE);
            string idFlusso = context.Request.QueryString.Get(PARAMETRO_ID_FLUSSO);

            // Only the first missing parameter is reported, in the order endpoint,
            // id_applicazione, codice_ente, id_flusso.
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
            if (string.IsNullOrEmpty(idFlusso))
            {
                response.Status = 500;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_ID_FLUSSO);
                return response;
            }

            try {

                string res = estraiIUV(endpoint, idApplicazione, codiceEnte, idFlusso);
                response.Status = 200;
                response.Message = JsonConvert.SerializeObject(res);
            }
            catch (Exception e)
            {
                response.Status = 500;
                // ERR_MSG_WS and the exception text are joined with no separator.
                response.Message = JsonConvert.SerializeObject(ERR_MSG_WS + e.Message);
            }

            return response;

        }

        /// <summary>
        /// A new binding and client are created per request. Transport security means the endpoint
        /// must use https, or the call throws and SendResponse answers 500.
        /// </summary>
        public string estraiIUV(string endpoint, string idApplicazione, string codiceEnte, string idFlusso)
        {
            BasicHttpBinding binding = new BasicHttpBinding();
            binding.Name = "LORLAVIOBinding";
            binding.Security.Mode = BasicHttpSecurityMode.Transport;
            EndpointAddress endpointAddress = new EndpointAddress(endpoint);
            RichiestaEstraiIUVPerFlussoRiversamento richiesta = new RichiestaEstraiIUVPerFlussoRiversamento();
            richiesta.IdApplicazione = idApplicazione;
            richiesta.CodiceEnte = codiceEnte;
            // The query parameter id_flusso becomes the request's IdentificativoFlusso.
            richiesta.IdentificativoFlusso = idFlusso;
            PlugAndPayGestioneFinanziariaClient client = new PlugAndPayGestioneFinanziariaClient(binding, endpointAddress);

            RispostaEstraiIUVPerFlussoRiversamento response = client.EstraiIUVPerFlussoRiversamento(richiesta);
            return parseResponse(response);
        }

        /// <summary>
        /// Element names here are lower case (elenco, iuv, identificativo), unlike the Esito
        /// documents of the other LORLAVIO resolvers. For two IUVs "A" and "B" the result is
        /// &lt;elenco&gt;&lt;iuv&gt;&lt;identificativo&gt;A&lt;/identificativo&gt;&lt;/iuv&gt;&lt;iuv&gt;&lt;identificativo&gt;B&lt;/identificativo&gt;&lt;/iuv&gt;&lt;/elenco&gt;.
        /// A null or empty list gives &lt;elenco&gt;KO&lt;/elenco&gt;.
        /// </summary>
        public string parseResponse(RispostaEstraiIUVPerFlussoRiversamento response)
        {
            StringWriter stringWriter = new StringWriter();
            XmlTextWriter formatedXML = new XmlTextWriter(stringWriter);
            XmlDocument xmlDoc = new XmlDocument();

            XmlElement rootNode = xmlDoc.CreateElement("elenco");
            xmlDoc.AppendChild(rootNode);
            if (response.ElencoIuv != null && response.ElencoIuv.Length > 0)
            {
                XmlElement node;
                XmlText text;
                foreach (IUV iuv in response.ElencoIuv)
                {
                    XmlElement iuvNode = xmlDoc.CreateElement(string.Empty, "iuv", string.Empty);
                    rootNode.AppendChild(iuvNode);
                    node = xmlDoc.CreateElement(string.Empty, "identificativo", string.Empty);
                    text = xmlDoc.CreateTextNode(iuv.Identificativo);
                    node.AppendChild(text);
                    iuvNode.AppendChild(node);
                }
            }
            else
            {
                XmlText text = xmlDoc.CreateTextNode("KO");
                rootNode.AppendChild(text);
            }
            // The writer must be flushed before stringWriter is read, or buffered output could be
            // lost.
            xmlDoc.WriteTo(formatedXML);
            formatedXML.Flush();
            return stringWriter.ToString();
        }
    }
}
