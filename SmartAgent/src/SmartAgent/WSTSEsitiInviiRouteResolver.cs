/*
 * Answers a local HTTP request by querying a remote SOAP service for the outcomes of expense-data
 * submissions, selected by protocol number and/or a date range, and returns them as XML.
 * SendResponse validates the query string, reformats the dates and decodes the Base64 credentials.
 * callWSEsitiInvii then encrypts the PIN with cifraStringa, fills only the non-empty criteria and
 * calls the service. xmlFromOutput renders either one <risultato> per submission or a joined error
 * text. The XML leaves as a JSON-serialized string in RouteResolverResponse.Message.
 */
using System;
using System.Net;
using System.Web.Security;
using System.ServiceModel;
using SmartAgentCommonCore;
using SmartAgentCommon;
using SmartAgentCommon.esitoInvioDatiSpesa;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.IO;
using System.Security.Cryptography;
using System.Xml;
using Ionic.Zip;
using Newtonsoft.Json;

namespace SmartAgent {
    /// <summary>
    /// Holds no per-request fields; every value passes through method parameters and locals.
    /// </summary>
    public class WSTSEsitiInviiRouteResolver : BaseRouteResolver, IRouteResolver {

        #region PARAMETRI

        /// <summary>
        /// Query-string keys. uri, user, password and pin are mandatory. Protocollo and the two
        /// dates form alternative search criteria, and PARAMETRO_PROTOCOLLO is also reused as an
        /// XML element name.
        /// </summary>
        private const string PARAMETRO_URI = "uri";
        private const string PARAMETRO_USER = "user";
        private const string PARAMETRO_PASSWORD = "password";
        private const string PARAMETRO_PIN = "pin";
        private const string PARAMETRO_DATA_INIZIO = "dataInizio";
        private const string PARAMETRO_DATA_FINE = "dataFine";
        private const string PARAMETRO_PROTOCOLLO = "protocollo";

        #endregion

        #region ERRORI
        private const string ERR_MSG_PARAMETRO_URI_MANCANTE = "Parametro Uri mancante";
        private const string ERR_MSG_PARAMETRO_USER_MANCANTE = "Parametro User mancante";
        private const string ERR_MSG_PARAMETRO_PASSWORD_MANCANTE = "Parametro Password mancante";
        private const string ERR_MSG_PARAMETRO_PIN_MANCANTE = "Parametro Pin mancante";
        /// <summary>
        /// Reported when neither a protocol number nor a complete date pair is supplied.
        /// </summary>
        private const string ERR_MSG_PARAMETRI_PROT_DATA_EL_MANCANTI = "Parametro Protocollo o date elaborazione mancanti";
        private const string ERR_MSG_DEC_USER = "Impossibile decodificare user";
        private const string ERR_MSG_DEC_PASSWORD = "Impossibile decodificare password";
        private const string ERR_MSG_WS_PDF = "Errore nella chiamata al servizio";
        #endregion

        /// <summary>
        /// Validates the parameters, converts the dates and decodes the credentials, in that order,
        /// then delegates to callWSEsitiInvii. Every failure before the call returns 500 with a
        /// JSON-quoted message.
        /// </summary>
        public RouteResolverResponse SendResponse(ISmartAgent agent, HttpListenerContext context) {
            RouteResolverResponse response = new RouteResolverResponse();
            string uri = context.Request.QueryString.Get(PARAMETRO_URI);
            string user = context.Request.QueryString.Get(PARAMETRO_USER);
            string password = context.Request.QueryString.Get(PARAMETRO_PASSWORD);
            string pin = context.Request.QueryString.Get(PARAMETRO_PIN);
            string dataInizio = context.Request.QueryString.Get(PARAMETRO_DATA_INIZIO);
            string dataFine = context.Request.QueryString.Get(PARAMETRO_DATA_FINE);
            string protocollo = context.Request.QueryString.Get(PARAMETRO_PROTOCOLLO);

            #region controlli

            // Checks run in order and stop at the first missing value, so only one message is ever
            // returned.
            if(string.IsNullOrEmpty(uri)) {
                response.Status = 500;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_URI_MANCANTE);
                return response;
            }
            if(string.IsNullOrEmpty(user)) {
                response.Status = 500;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_USER_MANCANTE);
                return response;
            }
            if(string.IsNullOrEmpty(password)) {
                response.Status = 500;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_PASSWORD_MANCANTE);
                return response;
            }
            if(string.IsNullOrEmpty(pin)) {
                response.Status = 500;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_PIN_MANCANTE);
                return response;
            }
            // Passes if protocollo is given, or if both dates are given. For example, protocollo
            // empty with only dataInizio fails, while protocollo set and no dates passes. The
            // non-short-circuit & evaluates both sides, which changes nothing here since neither
            // side has side effects.
            if(string.IsNullOrEmpty(protocollo) & (string.IsNullOrEmpty(dataInizio) || string.IsNullOrEmpty(dataFine))) {
                response.Status = 500;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRI_PROT_DATA_EL_MANCANTI);
                return response;
            }
            #endregion
            #region conversione formato date
            // Dates are reparsed into day-month-year with dashes, e.g. "2021-03-05" becomes
            // "05-03-2021". This happens outside any try block, so an unparsable date throws out
            // of SendResponse rather than producing a 500 response.
            if(!string.IsNullOrEmpty(dataInizio)) {
                dataInizio = convertiFormatoData(dataInizio, "dd-MM-yyyy");
            }
            if(!string.IsNullOrEmpty(dataFine)) {
                dataFine = convertiFormatoData(dataFine, "dd-MM-yyyy");
            }
            #endregion

            // Credentials are Base64 over UTF-8; decoding failure returns the matching 500 message
            // instead of calling the service.
            try {
                //decodifica user
                byte[] b = Convert.FromBase64String(user);
                user = System.Text.Encoding.UTF8.GetString(b);
            }
            catch(Exception) {
                response.Status = 500;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_DEC_USER);
                return response;
            }
            try {
                //decodifica password
                byte[] b = Convert.FromBase64String(password);
                password = System.Text.Encoding.UTF8.GetString(b);
            }
            catch(Exception) {
                response.Status = 500;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_DEC_PASSWORD);
                return response;
            }

            try {
                // Preset to 200; the catch replaces it with 500 and the exception text appended
                // directly to the fixed prefix.
                response.Status = 200;
                response.Message = JsonConvert.SerializeObject(callWSEsitiInvii(uri, user, password, pin, dataInizio, dataFine, protocollo));
            }
            catch(Exception ex) {
                response.Status = 500;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_WS_PDF + ex.Message);
            }

            return response;
        }

        /// <summary>
        /// Only non-empty criteria are copied into the request, so unset protocol or date fields
        /// stay at their defaults. The reply goes straight to xmlFromOutput.
        /// </summary>
        private string callWSEsitiInvii(string uri, string user, string password, string pin, string dataInizio, string dataFine, string protocollo) {
            datiOutput output = new datiOutput();
            datiInput input = new datiInput();
            try {
                BasicHttpBinding binding = new BasicHttpBinding();
                binding.Name = "EsitoInvioDatiSpesa730PortBinding";
                binding.MessageEncoding = WSMessageEncoding.Mtom;
                binding.TransferMode = TransferMode.Streamed;
                // MTOM encoding, streamed transfer and transport security; the endpoint URI must
                // be https for this security mode.
                binding.Security.Mode = System.ServiceModel.BasicHttpSecurityMode.Transport;
                EndpointAddress endpoint = new EndpointAddress(uri);
                var client = new SmartAgentCommon.esitoInvioDatiSpesa.EsitoInvioDatiSpesa730Client(binding, endpoint);
                client.Endpoint.Behaviors.Add(new SmartAgentCommon.BasicAuthenticationBehavior(user, password));
                // The PIN is sent only in encrypted form; certificate or encryption errors
                // propagate to SendResponse as a 500.
                input.pinCode = cifraStringa(pin);
                if(!string.IsNullOrEmpty(protocollo)) {
                    input.protocollo = protocollo;
                }
                if(!string.IsNullOrEmpty(dataInizio)) {
                    input.dataInizio = dataInizio;
                }
                if(!string.IsNullOrEmpty(dataFine)) {
                    input.dataFine = dataFine;
                }
                output = client.EsitoInvii(input);
            }
            catch(Exception) {
                // Rethrows as is, so SendResponse's catch handles every failure of the call.
                throw;
            }
            return xmlFromOutput(output);
        }

        /// <summary>
        /// Root &lt;esito&gt; with &lt;esitoChiamata&gt;. On code "0" a &lt;risultati&gt; list
        /// follows; otherwise an &lt;errori&gt; element follows. A null esitoChiamata makes Equals
        /// throw, which the caller reports as a 500.
        /// </summary>
        private string xmlFromOutput(SmartAgentCommon.esitoInvioDatiSpesa.datiOutput output) {
            System.IO.StringWriter stringWriter = new System.IO.StringWriter();
            XmlTextWriter xWriter = new XmlTextWriter(stringWriter);
            XmlDocument xDoc = new XmlDocument();

            XmlElement root = xDoc.CreateElement("esito");
            xDoc.AppendChild(root);
            XmlElement xElem = xDoc.CreateElement(string.Empty, "esitoChiamata", string.Empty);
            XmlText xText = xDoc.CreateTextNode(output.esitoChiamata);
            xElem.AppendChild(xText);
            root.AppendChild(xElem);
            if(output.esitoChiamata.Equals("0")) {
                dettaglioEsitoPositivo[] array= output.esitiPositivi;
                XmlElement risultati = xDoc.CreateElement("risultati");
                root.AppendChild(risultati);
                // Each submission becomes one <risultato> with protocollo, dataInvio, stato,
                // descrizione and the four counters, in that fixed order.
                foreach(var e in array) {
                    XmlElement risultato = xDoc.CreateElement("risultato");
                    risultati.AppendChild(risultato);
                    xElem = xDoc.CreateElement(string.Empty, PARAMETRO_PROTOCOLLO, string.Empty);
                    xText = xDoc.CreateTextNode(e.protocollo);
                    xElem.AppendChild(xText);
                    risultato.AppendChild(xElem);
                    xElem = xDoc.CreateElement(string.Empty, "dataInvio", string.Empty);
                    xText = xDoc.CreateTextNode(e.dataInvio);
                    xElem.AppendChild(xText);
                    risultato.AppendChild(xElem);
                    xElem = xDoc.CreateElement(string.Empty, "stato", string.Empty);
                    // Known status codes map to Italian descriptions: 0 waiting, 1 in progress, 2
                    // processed, 3 processed with errors, 5 rejected during processing, 9 rejected
                    // on acceptance. Any other code is written as its number, e.g. 4 gives "4".
                    switch(e.stato) {
                        case 0:
                            xText = xDoc.CreateTextNode("Il file è in attesa di elaborazione");
                            break;
                        case 1:
                            xText = xDoc.CreateTextNode("In corso di elaborazione");
                            break;
                        case 2:
                            xText = xDoc.CreateTextNode("File elaborato correttamente");
                            break;
                        case 3:
                            xText = xDoc.CreateTextNode("File elaborato con errori");
                            break;
                        case 5:
                            xText = xDoc.CreateTextNode("File scartato in fase di elaborazione");
                            break;
                        case 9:
                            xText = xDoc.CreateTextNode("File scartato in fase di accoglienza");
                            break;
                        default:
                            xText = xDoc.CreateTextNode(e.stato.ToString());
                            break;
                    }
                    xElem.AppendChild(xText);
                    risultato.AppendChild(xElem);
                    xElem = xDoc.CreateElement(string.Empty, "descrizione", string.Empty);
                    xText = xDoc.CreateTextNode(e.descrizione);
                    xElem.AppendChild(xText);
                    risultato.AppendChild(xElem);
                    // Counters are written with ToString in the current culture; plain integers
                    // carry no separators.
                    xElem = xDoc.CreateElement(string.Empty, "nInviati", string.Empty);
                    xText = xDoc.CreateTextNode(e.nInviati.ToString());
                    xElem.AppendChild(xText);
                    risultato.AppendChild(xElem);
                    xElem = xDoc.CreateElement(string.Empty, "nAccolti", string.Empty);
                    xText = xDoc.CreateTextNode(e.nAccolti.ToString());
                    xElem.AppendChild(xText);
                    risultato.AppendChild(xElem);
                    xElem = xDoc.CreateElement(string.Empty, "nWarnings", string.Empty);
                    xText = xDoc.CreateTextNode(e.nWarnings.ToString());
                    xElem.AppendChild(xText);
                    risultato.AppendChild(xElem);
                    xElem = xDoc.CreateElement(string.Empty, "nErrori", string.Empty);
                    xText = xDoc.CreateTextNode(e.nErrori.ToString());
                    xElem.AppendChild(xText);
                    risultato.AppendChild(xElem);
                }
            }
            else {
                // Error entries are concatenated as "code - description" joined by " --- ", e.g.
                // "E1 - a --- E2 - b". An empty array yields an empty <errori/>.
                dettaglioEsitoNegativo[] array = output.esitiNegativi;
                XmlElement errori = xDoc.CreateElement("errori");
                string texterr = string.Empty;
                for(int i = 0; i < array.Length; i++) {
                    if(i > 0) {
                        texterr += " --- ";
                    }
                    texterr += array[i].codice + " - " + array[i].descrizione;
                }
                xText = xDoc.CreateTextNode(texterr);
                errori.AppendChild(xText);
                root.AppendChild(errori);
            }
            // The whole document is written to the StringWriter and flushed, so ToString returns
            // the complete XML text.
            xDoc.WriteTo(xWriter);
            xWriter.Flush();
            return stringWriter.ToString();
        }

        /// <summary>
        /// Encodes the PIN as ASCII, encrypts it with the public key of the certificate file found
        /// relative to the working directory, and returns Base64.
        /// </summary>
        private string cifraStringa(string stringa) {
            // The byte array to encrypt
            byte[] toEncryptBytes = System.Text.Encoding.ASCII.GetBytes(stringa);

            // Initialize the crypto provider
            X509Certificate2 key = new X509Certificate2(@"cert\SanitelCF.cer");
            RSACryptoServiceProvider rsa = key.PublicKey.Key as RSACryptoServiceProvider;

            // Encrypt the byte array
            byte[] encryptedBytes = rsa.Encrypt(toEncryptBytes, false);

            // With false, Encrypt applies PKCS#1 v1.5 padding. The result has the key modulus
            // length, e.g. 256 bytes for a 2048-bit key, which is 344 Base64 characters.
            return Convert.ToBase64String(encryptedBytes);
        }

        /// <summary>
        /// DateTime.Parse reads the input using the current culture, so an ambiguous "03/05/2021"
        /// is read per the local day/month order before being rewritten with the pattern.
        /// </summary>
        private string convertiFormatoData(string data, string pattern) {
            DateTime d = DateTime.Parse(data);
            return d.ToString(pattern);
        }
    }
}
