/*
 * Lists rows from a remote SOAP tabular query for one company and returns them as XML text.
 * SendResponse requires endpoint, username, password and company in the query string and rejects
 * the first missing one with status 500. It then calls elencoAnticipi, which opens a basic HTTP
 * client to the endpoint and runs the query with those credentials and that company.
 * createResponse maps each returned row to an Item element under Records, or gives "KO - Lista
 * vuota" when there are no rows. Either string is sent JSON-quoted with status 200.
 */
using System;
using System.Linq;
using System.Net;
using SmartAgentCommon;
using System.ServiceModel;
using Newtonsoft.Json;
using SmartAgentCommonCore;
using SmartAgentCommon.ZTElencoAnticipi;
using System.Xml.Linq;

namespace SmartAgent
{
    public class ZTElencoAnticipiRouteResolver : BaseRouteResolver, IRouteResolver
    {
        private const string PARAMETRO_ENDPOINT = "endpoint";
        private const string PARAMETRO_USERNAME = "username";
        private const string PARAMETRO_PASSWORD = "password";
        private const string PARAMETRO_COMPANY = "company";
        private const string ERR_MSG_PARAMETRO_ENDPOINT_MANCANTE = "Parametro endpoint mancante";
        private const string ERR_MSG_PARAMETRO_USERNAME = "Parametro username mancante";
        private const string ERR_MSG_PARAMETRO_PASSWORD = "Parametro password mancante";
        private const string ERR_MSG_PARAMETRO_COMPANY = "Parametro company mancante";
        private const string ERR_MSG_WS = "Errore chiamata ws";

        public SmartAgentCommon.RouteResolverResponse SendResponse(SmartAgentCommonCore.ISmartAgent agent, HttpListenerContext context)
        {
            SmartAgentCommon.RouteResolverResponse agentResp = new SmartAgentCommon.RouteResolverResponse();

            string endpoint = context.Request.QueryString.Get(PARAMETRO_ENDPOINT);
            string username = context.Request.QueryString.Get(PARAMETRO_USERNAME);
            string password = context.Request.QueryString.Get(PARAMETRO_PASSWORD);
            string company = context.Request.QueryString.Get(PARAMETRO_COMPANY);

            if (string.IsNullOrEmpty(endpoint))
            {
                agentResp.Status = 500;
                agentResp.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_ENDPOINT_MANCANTE);
                return agentResp;
            }

            if (string.IsNullOrEmpty(username))
            {
                agentResp.Status = 500;
                agentResp.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_USERNAME);
                return agentResp;
            }

            if (string.IsNullOrEmpty(password))
            {
                agentResp.Status = 500;
                agentResp.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_PASSWORD);
                return agentResp;
            }

            if (string.IsNullOrEmpty(company))
            {
                agentResp.Status = 500;
                agentResp.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_COMPANY);
                return agentResp;
            }
            // Only the web-service step is wrapped. Its exceptions give 500, with the exception
            // text appended directly to ERR_MSG_WS and no separator, so a message of Timeout
            // yields "Errore chiamata wsTimeout".
            try
            {
                string result = elencoAnticipi(endpoint, username, password, company);
                agentResp.Status = 200;
                agentResp.Message = JsonConvert.SerializeObject(result);
            }
            catch (Exception ex)
            {
                agentResp.Status = 500;
                agentResp.Message = JsonConvert.SerializeObject(ERR_MSG_WS + ex.Message);
            }
            return agentResp;
        }

        /// <summary>
        /// Builds a new binding and client on every call, so nothing is kept between requests.
        /// </summary>
        public string elencoAnticipi(string endpoint, string username, string password, string company)
        {
            // BasicHttpBinding has no security by default, so the endpoint must use the http
            // scheme.
            BasicHttpBinding binding = new BasicHttpBinding();
            binding.Name = "ZTBinding";
            EndpointAddress endPointAddress = new EndpointAddress(endpoint);

            hftr_qstanticipi_uff_wsWSClient serviceClient = new hftr_qstanticipi_uff_wsWSClient(binding, endPointAddress);

            // Credentials and company are passed as ordinary arguments of the operation, not as
            // transport credentials.
            SmartAgentCommon.ZTElencoAnticipi.hftr_qstanticipi_uff_ws_TabularQueryResponseTable response = serviceClient.hftr_qstanticipi_uff_ws_TabularQuery(username, password, company);

            return createResponse(response);
        }

        private string createResponse(SmartAgentCommon.ZTElencoAnticipi.hftr_qstanticipi_uff_ws_TabularQueryResponseTable response)
        {
            string ret = string.Empty;

            // An empty table is not treated as an error: SendResponse still returns 200 with the
            // KO text, so callers must inspect the text.
            if (response.Count > 0)
            {
                XElement retXML = new XElement("Records");
                // Each row becomes one Item with 23 child elements in a fixed order. Non-string
                // values are converted the way LINQ to XML converts content, and a null value
                // produces an empty element.
                retXML.Add(response.Select(x => new XElement("Item",
                            new XElement("IDCOMPANY", x.IDCOMPANY),
                            new XElement("IDEMPLOY", x.IDEMPLOY),
                            new XElement("ANNO", x.ANNO),
                            new XElement("NRTRASFERTA", x.NRTRASFERTA),
                            new XElement("CPROWNUM", x.CPROWNUM),
                            new XElement("DS_AZIENDA", x.DS_AZIENDA),
                            new XElement("NOME_DIP", x.NOME_DIP),
                            new XElement("COD_FISCALE", x.COD_FISCALE),
                            new XElement("DATAPARTENZA", x.DATAPARTENZA),
                            new XElement("ORAPARTENZA", x.ORAPARTENZA),
                            new XElement("CITTAPARTENZA", x.CITTAPARTENZA),
                            new XElement("CITTAARRIVO", x.CITTAARRIVO),
                            new XElement("DATARITORNO", x.DATARITORNO),
                            new XElement("ORARITORNO", x.ORARITORNO),
                            new XElement("MOTIVAZIONE", x.MOTIVAZIONE),
                            new XElement("MODALITA", x.MODALITA),
                            new XElement("DS_MODALITA", x.DS_MODALITA),
                            new XElement("IMPORTO", x.IMPORTO),
                            new XElement("DIVISA", x.DIVISA),
                            new XElement("CONTROVALORE", x.CONTROVALORE),
                            new XElement("IBAN", x.IBAN),
                            new XElement("CODUGEANT", x.CODUGEANT),
                            new XElement("CODIMPEGNO", x.CODIMPEGNO)
                        )));

                // XElement.ToString indents the output and adds no XML declaration.
                ret = retXML.ToString();
            }
            else
            {
                ret = "KO - Lista vuota";
            }

            return ret;
        }
    }
}
