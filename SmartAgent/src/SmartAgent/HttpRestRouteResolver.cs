/*
 * Forwards a request described entirely by query-string parameters to another HTTP service and
 * returns its reply. Url and Path give the target, and Verb selects GET or POST. Parameters
 * carries Base64-encoded XML whose ROW elements become query-string, body or header parameters of
 * the RestSharp request. The reply body is returned as UTF-8 text with status 200, while missing
 * parameters and any exception give status 500.
 */
using Newtonsoft.Json;
using RestSharp;
using SmartAgentCommon;
using SmartAgentCommonCore;
using System;
using System.Net;
using System.Text;
using System.Xml;

namespace SmartAgent
{
    public class HttpRestRouteResolver : BaseRouteResolver, IRouteResolver
    {
        // PARAMETRI IN INPUT DEL SERVIZIO
        private const String PARAMETRO_URL = "Url";
        private const String PARAMETRO_PATH = "Path";
        private const String PARAMETRO_VERB = "Verb";
        private const String PARAMETRO_PARAMS = "Parameters";

        // SEGNALAZIONI DI ERRORE
        private const String ERR_MSG_PARAMETRO_URL_MANCANTE = "Parametro Url mancante";
        private const String ERR_MSG_PARAMETRO_PATH_MANCANTE = "Parametro Path mancante";
        private const String ERR_MSG_PARAMETRO_VERB_MANCANTE = "Parametro Verb mancante";
        private const String ERR_MSG_PARAMETRO_PARAMETERS_MANCANTE = "Parametro Parameters mancante";

        public RouteResolverResponse SendResponse(ISmartAgent agent, HttpListenerContext context)
        {
            // Instantiate routeResolver response
            RouteResolverResponse response = new RouteResolverResponse();

            // Recupero parametri
            String url = context.Request.QueryString.Get(PARAMETRO_URL);
            String path = context.Request.QueryString.Get(PARAMETRO_PATH);
            String verb = context.Request.QueryString.Get(PARAMETRO_VERB);
            String parameters = context.Request.QueryString.Get(PARAMETRO_PARAMS);

            if (String.IsNullOrEmpty(url))
            {
                response.Status = 500;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_URL_MANCANTE);
                return response;
            }
            else if (String.IsNullOrEmpty(path))
            {
                response.Status = 500;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_PATH_MANCANTE);
                return response;
            }
            else if (String.IsNullOrEmpty(verb))
            {
                response.Status = 500;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_VERB_MANCANTE);
                return response;
            }
            else if (String.IsNullOrEmpty(parameters))
            {
                response.Status = 500;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_PARAMETERS_MANCANTE);
                return response;
            }

            try
            {
                RestClient httpClient = new RestClient(url);
                Method verbExecution = Method.GET;
                // The match is case-sensitive: only "POST" selects POST, and "post", "PUT" or any
                // other value is sent as GET.
                switch (verb)
                {
                    case "GET": verbExecution = Method.GET; break;
                    case "POST": verbExecution = Method.POST; break;
                }

                var request = new RestRequest(path, verbExecution);

                XmlDocument xmlParameters = new XmlDocument();
                // With no resolver, external DTDs and entities referenced by the XML are not
                // fetched.
                xmlParameters.XmlResolver = null;
                // Query-string decoding turns '+' into a space, so spaces are changed back to '+'
                // before Base64 decoding; the line breaks are then removed from the decoded UTF-8
                // text.
                String parametersDecoded = Encoding.UTF8.GetString(Convert.FromBase64String(parameters.Replace(" ", "+"))).Replace(Environment.NewLine, "");
                xmlParameters.LoadXml(parametersDecoded);

                // Example: <ROWS><ROW><NAME>id</NAME><VALUE>5</VALUE><TYPE>Q</TYPE></ROW></ROWS>
                // adds id=5 to the query string. //ROW finds ROW elements at any depth; a ROW
                // without NAME, VALUE or TYPE makes SelectSingleNode return null, and the
                // resulting exception ends in the catch.
                XmlNodeList listRow = xmlParameters.SelectNodes("//ROW");
                for (int row = 0; row < listRow.Count; row++)
                {
                    String name = listRow[row].SelectSingleNode("NAME").InnerText;
                    String value = listRow[row].SelectSingleNode("VALUE").InnerText;
                    String type = listRow[row].SelectSingleNode("TYPE").InnerText;

                    Parameter parameter = new Parameter(name, value, ParameterType.QueryString);
                    parameter.Name = name;
                    parameter.Value = value;
                    // Q, R and H map to query string, request body and header; any other TYPE,
                    // including lowercase letters, falls back to query string.
                    switch(type)
                    {
                        case "Q": parameter.Type = ParameterType.QueryString; break;
                        case "R": parameter.Type = ParameterType.RequestBody; break;
                        case "H": parameter.Type = ParameterType.HttpHeader; break;
                        default: parameter.Type = ParameterType.QueryString; break;
                    }

                    request.AddParameter(parameter);
                }

                // Effettuo la chiamata
                var responseHTTP = (RestResponse)httpClient.Execute(request);

                byte[] responseBuffer = responseHTTP.RawBytes;
                // The remote status is not checked: any reply body is returned with status 200, as
                // raw text rather than JSON-serialized, and a null RawBytes makes GetString throw
                // into the catch.
                String responseString = Encoding.UTF8.GetString(responseBuffer);

                response.Status = 200;
                response.Message = responseString;
            }
            catch (Exception ex)
            {
                response.Status = 500;
                // Unlike the validation errors above, the exception message is returned as plain
                // text, not JSON-serialized.
                response.Message = ex.Message;
            }

            return response;
        }
    }
}
