/*
 * Takes connection credentials, a batch identifier and the path of an XML file that lists
 * cash-journal documents from the query string, sends them to a SOAP service, and returns the
 * service's reply rewritten as XML. SendResponse validates the parameters, and parseXmlDocumenti
 * turns each child of the file's root element into a Documento. riceviEsitiGiornaleDiCassa builds
 * the header and request and calls NextFinanceSoapClient, then createResponse converts the
 * returned object into a Risposta XML string. That string is JSON-serialized into the message with
 * status 200. A failure at any step gives status 500 with a prefixed error text.
 */
using System;
using System.Net;
using System.Collections.Generic;
using System.ServiceModel;
using System.Xml;
using System.IO;
using SmartAgentCommon;
using SmartAgentCommon.NextFinance;

namespace SmartAgent
{
    public class NextFinanceRiceviEsitiGiornaleDiCassaRouteResolver : BaseRouteResolver, IRouteResolver
    {
        private const string PARAMETRO_ENDPOINT = "endpoint";
        private const string PARAMETRO_TOKEN_AUTH = "tokenAuth";
        private const string PARAMETRO_IDENTIFICATIVO_CONNETTORE = "identificativoConnettore";
        private const string PARAMETRO_CODICE_FISCALE_ENTE = "codiceFiscaleEnte";
        private const string PARAMETRO_ID_LOTTO_INVIO = "idLottoInvio";
        private const string PARAMETRO_PATH_XML_DOCUMENTI = "pathXmlDocumenti";

        private const string ERR_MSG_PARAMETRO_ENDPOINT_MANCANTE = "Parametro endpoint mancante";
        private const string ERR_MSG_PARAMETRO_TOKEN_AUTH = "Parametro tokenAuth mancante";
        private const string ERR_MSG_PARAMETRO_IDENTIFICATIVO_CONNETTORE = "Parametro identificativoConnettore mancante";
        private const string ERR_MSG_PARAMETRO_CODICE_FISCALE_ENTE = "Parametro codiceFiscaleEnte mancante";
        private const string ERR_MSG_PARAMETRO_ID_LOTTO_INVIO = "Parametro idLottoInvio mancante";
        private const string ERR_MSG_PARAMETRO_PATH_XML_DOCUMENTI = "Parametro pathXmlDocumenti mancante";
        private const string ERR_MSG_WS = "Errore chiamata ws";
        private const string ERR_MSG_XML = "Errore nella lettura del XML";
        
        public RouteResolverResponse SendResponse(SmartAgentCommonCore.ISmartAgent agent, HttpListenerContext context)
        {
            RouteResolverResponse resp = new RouteResolverResponse();
            string endpoint = context.Request.QueryString.Get(PARAMETRO_ENDPOINT);
            string tokenAuth = context.Request.QueryString.Get(PARAMETRO_TOKEN_AUTH);
            string identificativoConnettore = context.Request.QueryString.Get(PARAMETRO_IDENTIFICATIVO_CONNETTORE);
            string codiceFiscaleEnte = context.Request.QueryString.Get(PARAMETRO_CODICE_FISCALE_ENTE);
            int idLottoInvio = 0;
            // A missing or non-numeric idLottoInvio leaves the value at 0, which the check below
            // rejects. For example, "abc" gives 0 and "-3" gives -3, and both are refused, while
            // "42" passes.
            Int32.TryParse(context.Request.QueryString.Get(PARAMETRO_ID_LOTTO_INVIO), out idLottoInvio);
            string pathXmlDocumenti = context.Request.QueryString.Get(PARAMETRO_PATH_XML_DOCUMENTI);           

            // The checks run in this order and stop at the first missing value, each returning
            // status 500 with its own message.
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

            if (idLottoInvio <= 0)
            {
                resp.Status = 500;
                resp.Message = Newtonsoft.Json.JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_ID_LOTTO_INVIO);
                return resp;
            }

            if (String.IsNullOrEmpty(pathXmlDocumenti))
            {
                resp.Status = 500;
                resp.Message = Newtonsoft.Json.JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_PATH_XML_DOCUMENTI);
                return resp;
            }
            
            try
            {
                // The XML file is parsed before any network call, so a malformed file stops the
                // request without contacting the service.
                Documento[] documenti = parseXmlDocumenti(pathXmlDocumenti);
                string response = riceviEsitiGiornaleDiCassa(endpoint, tokenAuth, identificativoConnettore, codiceFiscaleEnte, idLottoInvio, documenti);

                resp.Status = 200;               
                // The XML text from createResponse is serialized as a JSON string, so any quotes
                // and line breaks in it come out escaped.
                resp.Message = Newtonsoft.Json.JsonConvert.SerializeObject(response);
            }
            catch (XmlException e)
            {
                resp.Status = 500;
                resp.Message = Newtonsoft.Json.JsonConvert.SerializeObject(ERR_MSG_XML + e.Message);                               
            }
            catch (Exception e)
            {
                resp.Status = 500;
                resp.Message = Newtonsoft.Json.JsonConvert.SerializeObject(ERR_MSG_WS + e.Message);                
            }

            return resp;
        }

        private Documento[] parseXmlDocumenti(string pathXml)
        {
            List<Documento> documenti = new List<Documento>();
            XmlDocument docXml = new XmlDocument();
            // With no resolver set, Load does not fetch external resources, such as DTDs or
            // entities, that the file references.
            docXml.XmlResolver = null;
            docXml.Load(pathXml);


            // Every child node of the root becomes one Documento, even when it contains none of
            // the expected elements. Missing or unparsable fields keep the Documento's default
            // values.
            foreach (XmlNode node in docXml.DocumentElement.ChildNodes)
            {
                Documento doc = new Documento();

                // Spaces are removed and letters are upper-cased before matching, so "Deficit di
                // cassa" becomes DEFICITDICASSA and maps to DeficitDiCassa. A value that matches
                // no case leaves TipoDocumento unset.
                if (node.SelectSingleNode("TipoDocumento") != null)
                {
                    string tipoDocumento = node.SelectSingleNode("TipoDocumento").InnerText;
                    tipoDocumento = tipoDocumento.Replace(" ", "");
                    tipoDocumento = tipoDocumento.ToUpper();

                    switch (tipoDocumento)
                    {
                        case "ANTICIPAZIONE":
                            doc.TipoDocumento = GiornaleDiCassa_TipiDocumenti.Anticipazione;
                            break;
                        case "DEFICITDICASSA":
                            doc.TipoDocumento = GiornaleDiCassa_TipiDocumenti.DeficitDiCassa;
                            break;
                        case "FONDODICASSA":
                            doc.TipoDocumento = GiornaleDiCassa_TipiDocumenti.FondoDiCassa;
                            break;
                        case "GIROCONTO":
                            doc.TipoDocumento = GiornaleDiCassa_TipiDocumenti.Giroconto;
                            break;
                        case "MANDATO":
                            doc.TipoDocumento = GiornaleDiCassa_TipiDocumenti.Mandato;
                            break;
                        case "REVERSALE":
                            doc.TipoDocumento = GiornaleDiCassa_TipiDocumenti.Reversale;
                            break;
                        case "SOSPESOENTRATA":
                            doc.TipoDocumento = GiornaleDiCassa_TipiDocumenti.SospesoEntrata;
                            break;
                        case "SOSPESOUSCITA":
                            doc.TipoDocumento = GiornaleDiCassa_TipiDocumenti.SospesoUscita;
                            break;
                    } // end switch
                } // end tipoDocumento

                // The non-empty check keeps the first-character indexing below from throwing on an
                // empty element.
                if (node.SelectSingleNode("TipoOperazione") != null && node.SelectSingleNode("TipoOperazione").InnerText != "")
                {                    
                    string tipoOperazione = node.SelectSingleNode("TipoOperazione").InnerText;
                    
                    tipoOperazione = tipoOperazione.ToLower();
                    // Enum.TryParse is called here without ignoring case, so the text is reshaped
                    // to one leading capital followed by lower case. For example, "ABC" becomes
                    // "abc" and then "Abc", which matches only a member spelled exactly that way.
                    tipoOperazione = Char.ToUpper(tipoOperazione[0]) + tipoOperazione.Substring(1);

                    GiornaleDiCassa_TipiOperazioni tipoOperazioneEnum;
                    if (Enum.TryParse<GiornaleDiCassa_TipiOperazioni>(tipoOperazione, out tipoOperazioneEnum))
                    {
                        doc.TipoOperazione = tipoOperazioneEnum;
                    }
                } // end tipoOperazione

                if (node.SelectSingleNode("Numero") != null)
                {
                    string numero = node.SelectSingleNode("Numero").InnerText;
                    int numeroInt;
                    // A Numero that is not an integer is skipped, and the document keeps its
                    // default number.
                    if (Int32.TryParse(numero, out numeroInt))
                    {
                        doc.Numero = numeroInt;
                    }
                } // end if node Numero

                if (node.SelectSingleNode("Data") != null)
                {
                    string data = node.SelectSingleNode("Data").InnerText;
                    DateTime dataAccredito;
                    // DateTime.TryParse follows the current culture, so the accepted date formats
                    // depend on the machine's settings. An unparsable date is skipped.
                    if (DateTime.TryParse(data, out dataAccredito))
                    {
                        doc.DataAccredito = dataAccredito;
                    }
                } // end node Data

                if (node.SelectSingleNode("Tipo") != null)
                {
                    string tipo = node.SelectSingleNode("Tipo").InnerText;
                    // Because the parse is case-sensitive, upper-casing means only TipoEsito
                    // members with all-capital names can match. Enum.TryParse also accepts a
                    // numeric string as the underlying value.
                    tipo = tipo.ToUpper();
                    
                    TipoEsito tipoEsito;
                    
                    if (Enum.TryParse<TipoEsito>(tipo, out tipoEsito))
                    {
                        doc.Tipo = tipoEsito;
                    }
                } // end node Tipo

                if (node.SelectSingleNode("Descrizione") != null)
                {                   
                    doc.Descrizione = node.SelectSingleNode("Descrizione").InnerText;
                } // end node Descrizione
               
                documenti.Add(doc);
            } // end foreach
            
            return documenti.ToArray();
        }

        private string riceviEsitiGiornaleDiCassa(string endpoint, string tokenAuth, string identificativoConnettore, string codiceFiscaleEnte, int idLottoInvio, Documento[] documenti)
        {            
            // Transport security mode requires the endpoint address to use the https scheme.
            BasicHttpBinding httpBinding = new BasicHttpBinding();
            httpBinding.Name = "NextFinanceBinding";
            httpBinding.Security.Mode = BasicHttpSecurityMode.Transport;            
            // The receive limit is 13107200 bytes, that is 12.5 × 1048576, or 12.5 MiB. No send
            // timeout is set here, so the binding default applies.
            httpBinding.MaxReceivedMessageSize = 13107200;

            EndpointAddress httpEndpoint = new EndpointAddress(endpoint);
            NextFinanceSoapClient client = new NextFinanceSoapClient(httpBinding, httpEndpoint);          
                        
            // The header carries the authentication token, the connector identifier and the
            // entity's fiscal code, and is passed to the call as a separate argument from the
            // request.
            IntestazioneFO intestazioneFO = new IntestazioneFO();            
            intestazioneFO.TokenAuth = tokenAuth;
            intestazioneFO.IdentificativoConnettore = identificativoConnettore;
            intestazioneFO.CodiceFiscaleEnte = codiceFiscaleEnte;
            
            RiceviEsitiGiornaleDiCassaRequest request = new RiceviEsitiGiornaleDiCassaRequest();
            Esito esito = new Esito();
            esito.ID_LottoInvio = idLottoInvio;
            esito.Documenti = documenti;
            request.Esito = esito;
            
            // A new client is created for each call, and the call is synchronous. Its exceptions
            // propagate to SendResponse.
            RiceviEsitiGiornaleDiCassaResponse esitoWS = client.RiceviEsitiGiornaleDiCassa(intestazioneFO, request);
            return createResponse(esitoWS);
        }

        private string createResponse(RiceviEsitiGiornaleDiCassaResponse response)
        {        
            // Inizializza il file xml di ritorno
            StringWriter stringW = new StringWriter();
            // The writer uses default settings, so the XML is written without indentation. No
            // declaration appears because the document holds none.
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

            // IdLottoInvio and the Documenti list are written only when the service returned at
            // least one document. Otherwise the reply holds just Esito and Descrizione.
            if (response.EsitoOutput != null && response.EsitoOutput.Documenti != null && response.EsitoOutput.Documenti.Length > 0)
            {            
                node = doc.CreateElement(string.Empty, "IdLottoInvio", string.Empty);
                text = doc.CreateTextNode(response.EsitoOutput.ID_LottoInvio.ToString());
                node.AppendChild(text);
                rootNode.AppendChild(node);

                XmlElement docNode = doc.CreateElement("Documenti");
                rootNode.AppendChild(docNode);

                Documento[] documenti = response.EsitoOutput.Documenti;
                foreach(Documento d in documenti)
                {
                    XmlElement documentoNode = doc.CreateElement("Documento");
                    docNode.AppendChild(documentoNode);

                    node = doc.CreateElement(string.Empty, "TipoDocumento", string.Empty);
                    // Enum values are written by member name. DataAccredito uses the current
                    // culture's default date-time format, so its text may differ from the format
                    // that parseXmlDocumenti read.
                    text = doc.CreateTextNode(d.TipoDocumento.ToString());
                    node.AppendChild(text);
                    documentoNode.AppendChild(node);

                    node = doc.CreateElement(string.Empty, "TipoOperazione", string.Empty);
                    text = doc.CreateTextNode(d.TipoOperazione.ToString());
                    node.AppendChild(text);
                    documentoNode.AppendChild(node);
                
                    node = doc.CreateElement(string.Empty, "Numero", string.Empty);
                    text = doc.CreateTextNode(d.Numero.ToString());
                    node.AppendChild(text);
                    documentoNode.AppendChild(node);
                
                    node = doc.CreateElement(string.Empty, "DataAccredito", string.Empty);
                    text = doc.CreateTextNode(d.DataAccredito.ToString());
                    node.AppendChild(text);
                    documentoNode.AppendChild(node);
                
                    node = doc.CreateElement(string.Empty, "Tipo", string.Empty);
                    text = doc.CreateTextNode(d.Tipo.ToString());
                    node.AppendChild(text);
                    documentoNode.AppendChild(node);
                
                    node = doc.CreateElement(string.Empty, "Descrizione", string.Empty);
                    text = doc.CreateTextNode(d.Descrizione);
                    node.AppendChild(text);
                    documentoNode.AppendChild(node);
                }
            }                                    

            // Flush pushes the writer's buffered output into the StringWriter before its text is
            // read.
            doc.WriteTo(writer);
            writer.Flush();

            return stringW.ToString();
        }      
    }
}
