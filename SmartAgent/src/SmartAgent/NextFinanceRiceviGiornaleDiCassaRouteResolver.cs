/*
 * Requests a cash-journal document from a SOAP service for an optional date range, saves the
 * returned bytes to a given path, and answers with an XML summary. SendResponse validates the
 * required query-string parameters. riceviGiornaleDiCassa builds the binding, header and request,
 * calls NextFinanceSoapClient and writes the document to disk. createResponse then builds a
 * Risposta XML string with the outcome, the target path and the batch identifier. The XML is
 * JSON-serialized as the message with status 200, or an error text is returned with status 500 if
 * anything throws.
 */
using System;
using System.IO;
using System.Net;
using System.Xml;
using SmartAgentCommon;
using SmartAgentCommon.NextFinance;

namespace SmartAgent
{
    public class NextFinanceRiceviGiornaleDiCassaRouteResolver : BaseRouteResolver, IRouteResolver
    {
        private const string PARAMETRO_ENDPOINT = "endpoint";
        private const string PARAMETRO_TOKEN_AUTH = "tokenAuth";
        private const string PARAMETRO_IDENTIFICATIVO_CONNETTORE = "identificativoConnettore";
        private const string PARAMETRO_CODICE_FISCALE_ENTE = "codiceFiscaleEnte";
        private const string PARAMETRO_DATA_PROVVISORIO_DAL = "dataProvvisorioDal";
        private const string PARAMETRO_DATA_PROVVISORIO_AL = "dataProvvisorioAl";
        private const string PARAMETRO_PATH_DOCUMENTO = "pathDocumento";

        private const string ERR_MSG_PARAMETRO_ENDPOINT_MANCANTE = "Parametro endpoint mancante";
        private const string ERR_MSG_PARAMETRO_TOKEN_AUTH = "Parametro tokenAuth mancante";
        private const string ERR_MSG_PARAMETRO_IDENTIFICATIVO_CONNETTORE = "Parametro identificativoConnettore mancante";
        private const string ERR_MSG_PARAMETRO_CODICE_FISCALE_ENTE = "Parametro codiceFiscaleEnte mancante" ;
        private const string ERR_MSG_PARAMETRO_DATA_PROVVISORIO_DAL = "Parametro dataProvvisorioDal mancante";
        private const string ERR_MSG_PARAMETRO_DATA_PROVVISORIO_AL = "Parametro dataProvvisorioAl mancante";
        private const string ERR_MSG_PARAMETRO_PATH_DOCUMENTO = "Parametro pathDocumento mancante";
        private const string ERR_MSG_WS = "Errore chiamata ws";
        
        public RouteResolverResponse SendResponse(SmartAgentCommonCore.ISmartAgent agent, HttpListenerContext context)
        {
            RouteResolverResponse resp = new RouteResolverResponse();

            string endpoint = context.Request.QueryString.Get(PARAMETRO_ENDPOINT);
            string tokenAuth = context.Request.QueryString.Get(PARAMETRO_TOKEN_AUTH);
            string identificativoConnettore = context.Request.QueryString.Get(PARAMETRO_IDENTIFICATIVO_CONNETTORE);
            string codiceFiscaleEnte = context.Request.QueryString.Get(PARAMETRO_CODICE_FISCALE_ENTE);
            // The two date bounds are optional and are not checked here. Empty or unparsable
            // values are simply left off the request.
            string dataProvvisorioDal = context.Request.QueryString.Get(PARAMETRO_DATA_PROVVISORIO_DAL);
            string dataProvvisorioAl = context.Request.QueryString.Get(PARAMETRO_DATA_PROVVISORIO_AL);
            string pathDocumento = context.Request.QueryString.Get(PARAMETRO_PATH_DOCUMENTO);
            
            // Required parameters are checked in this order, and the first missing one ends the
            // request with status 500.
            if (String.IsNullOrEmpty(endpoint))
            {
                resp.Status = 500;
                resp.Message = Newtonsoft.Json.JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_ENDPOINT_MANCANTE);
                return resp;
            }

            if (String.IsNullOrEmpty(tokenAuth))
            {
                resp.Status = 500;
                resp.Message = Newtonsoft.Json.JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_TOKEN_AUTH);
                return resp;
            }

            if (String.IsNullOrEmpty(identificativoConnettore))
            {
                resp.Status = 500;
                resp.Message = Newtonsoft.Json.JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_IDENTIFICATIVO_CONNETTORE);
                return resp;
            }

            if (String.IsNullOrEmpty(codiceFiscaleEnte))
            {
                resp.Status = 500;
                resp.Message = Newtonsoft.Json.JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_CODICE_FISCALE_ENTE);
                return resp;
            }

            if (String.IsNullOrEmpty(pathDocumento))
            {
                resp.Status = 500;
                resp.Message = Newtonsoft.Json.JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_PATH_DOCUMENTO);
                return resp;
            }

            try
            {
                string response = riceviGiornaleDiCassa(endpoint, tokenAuth, identificativoConnettore, codiceFiscaleEnte, dataProvvisorioDal, dataProvvisorioAl, pathDocumento);

                resp.Status = 200;               
                resp.Message = Newtonsoft.Json.JsonConvert.SerializeObject(response);
            }           
            catch (Exception e)
            {
                resp.Status = 500;
                resp.Message = Newtonsoft.Json.JsonConvert.SerializeObject(ERR_MSG_WS + e.Message);                
            }

            return resp;
        }

        private string riceviGiornaleDiCassa(string endpoint, string tokenAuth, string identificativoConnettore, string codiceFiscaleEnte, string dataProvvisorioDalString, string dataProvvisorioAlString,  string pathDocumento)
        {
            System.ServiceModel.BasicHttpBinding httpBinding = new System.ServiceModel.BasicHttpBinding();
            httpBinding.Name = "NextFinanceBinding";
            httpBinding.Security.Mode = System.ServiceModel.BasicHttpSecurityMode.Transport;            
            httpBinding.MaxReceivedMessageSize = 13107200;
            // The send timeout is ten minutes (0 h, 10 min, 0 s), and the received message may be
            // up to 13107200 bytes, that is 12.5 MiB.
            httpBinding.SendTimeout = new TimeSpan(0, 10, 0);

            System.ServiceModel.EndpointAddress httpEndpoint = new System.ServiceModel.EndpointAddress(endpoint);
            NextFinanceSoapClient client = new NextFinanceSoapClient(httpBinding, httpEndpoint);                        
            
            IntestazioneFO intestazioneFO = new IntestazioneFO();            
            intestazioneFO.TokenAuth = tokenAuth;
            intestazioneFO.IdentificativoConnettore = identificativoConnettore;
            intestazioneFO.CodiceFiscaleEnte = codiceFiscaleEnte;
            
            RiceviGiornaleDiCassaRequest request = new RiceviGiornaleDiCassaRequest();
            DateTime dataProvvisorioDalDateTime;
            // A date is set only when the text is non-empty and parses in the current culture.
            // Otherwise the request property keeps its default, so an empty dataProvvisorioAl
            // leaves the upper bound unset.
            if(!String.IsNullOrEmpty(dataProvvisorioDalString))
            {
                if (DateTime.TryParse(dataProvvisorioDalString, out dataProvvisorioDalDateTime))
                {
                    request.DataProvvisorioDal = dataProvvisorioDalDateTime;
                }
            }

            DateTime dataProvvisorioAlDateTime;
            if (!String.IsNullOrEmpty(dataProvvisorioAlString))
            {
                if (DateTime.TryParse(dataProvvisorioAlString, out dataProvvisorioAlDateTime))
                {
                    request.DataProvvisorioAl = dataProvvisorioAlDateTime;
                }
            } 
                         
            // The call is synchronous, and its exceptions propagate to the catch block in
            // SendResponse.
            RiceviGiornaleDiCassaResponse esitoWS = client.RiceviGiornaleDiCassa(intestazioneFO, request);

            //se il documento non è nullo o non è un array di byte di lunghezza 0
            //allora lo salva in filesystem nel path documento.
            if (esitoWS.Documento != null && esitoWS.Documento.Length > 0)
            {
                // WriteAllBytes replaces any existing file at that path. When no document comes
                // back, nothing is written and any older file at the path stays.
                File.WriteAllBytes(pathDocumento, esitoWS.Documento);
            }

            // The path appears in the reply whether or not a document was written.
            return createResponse(esitoWS, pathDocumento);
        }

        private string createResponse(RiceviGiornaleDiCassaResponse response, string pathDocumento)
        {
            // Inizializza il file xml di ritorno
            StringWriter stringW = new StringWriter();
            // Default writer settings give unindented output with no XML declaration.
            XmlTextWriter writer = new XmlTextWriter(stringW);
            XmlDocument doc = new XmlDocument();
            XmlElement rootNode = doc.CreateElement("Risposta");

            XmlElement node;
            XmlText text;

            doc.AppendChild(rootNode);

            node = doc.CreateElement(string.Empty, "Esito", string.Empty);
            text = doc.CreateTextNode(response.Esito);
            node.AppendChild(text);
            rootNode.AppendChild(node);

            node = doc.CreateElement(string.Empty, "Descrizione", string.Empty);
            text = doc.CreateTextNode(response.Descrizione);
            node.AppendChild(text);
            rootNode.AppendChild(node);

            node = doc.CreateElement(string.Empty, "Documento", string.Empty);
            text = doc.CreateTextNode(pathDocumento);
            node.AppendChild(text);
            rootNode.AppendChild(node);

            // Unlike the results route, IdLottoInvio is always written here, and it is taken from
            // the top level of the response.
            node = doc.CreateElement(string.Empty, "IdLottoInvio", string.Empty);
            text = doc.CreateTextNode(response.ID_LottoInvio.ToString());
            node.AppendChild(text);
            rootNode.AppendChild(node);                    

            // Flushing moves the buffered output into the StringWriter before its text is read.
            doc.WriteTo(writer);
            writer.Flush();

            return stringW.ToString();
        }
    }
}
