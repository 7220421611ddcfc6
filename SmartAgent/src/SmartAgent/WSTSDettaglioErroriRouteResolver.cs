/*
 * Answers a local HTTP request by calling a remote SOAP service for the error details of one
 * submission, identified by a protocol number, and returns its outcome as XML. SendResponse reads
 * and checks the query-string parameters and decodes the Base64 credentials. It then hands them to
 * callWSDettaglioErrori, which encrypts the PIN with cifraStringa and calls the service.
 * xmlFromOutput turns the reply into XML. On success it also writes the returned archive to disk
 * and extracts it under the given path. Every result, error or not, leaves as a JSON-serialized
 * string in RouteResolverResponse.Message.
 */
using System;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using Ionic.Zip;
using SmartAgentCommon;
using SmartAgentCommonCore;
using System.Diagnostics;
using Newtonsoft.Json;
using SmartAgentCommon.dettaglioErrori;

namespace SmartAgent {
    /// <summary>
    /// Route handler that needs no state between requests: all data flows through method parameters
    /// and locals.
    /// </summary>
    public class WSTSDettaglioErroriRouteResolver : BaseRouteResolver, IRouteResolver {

        #region PARAMETRI

        /// <summary>
        /// Query-string keys read by SendResponse; each of the six must be present and non-empty,
        /// or the request ends with status 500.
        /// </summary>
        private const string PARAMETRO_URI = "uri";
        private const string PARAMETRO_USER = "user";
        private const string PARAMETRO_PASSWORD = "password";
        private const string PARAMETRO_PIN = "pin";
        private const string PARAMETRO_PROTOCOLLO = "protocollo";
        private const string PARAMETRO_PATH = "path";

        #endregion

        #region ERRORI

        private const string ERR_MSG_PARAMETRO_URI_MANCANTE = "Parametro Uri mancante";
        private const string ERR_MSG_PARAMETRO_USER_MANCANTE = "Parametro User mancante";
        private const string ERR_MSG_PARAMETRO_PASSWORD_MANCANTE = "Parametro Password mancante";
        private const string ERR_MSG_PARAMETRO_PIN_MANCANTE = "Parametro Pin mancante";
        private const string ERR_MSG_PARAMETRO_PROTOCOLLO_MANCANTE = "Parametro protocollo mancante";
        private const string ERR_MSG_PARAMETRO_PATH_MANCANTE = "Parametro path mancante";
        /// <summary>
        /// Returned when the user or password query value is not valid Base64.
        /// </summary>
        private const string ERR_MSG_DEC_USER = "Impossibile decodificare user";
        private const string ERR_MSG_DEC_PASSWORD = "Impossibile decodificare password";
        private const string ERR_MSG_WS_PDF = "Errore nella chiamata al servizio";

        #endregion

        /// <summary>
        /// Checks run in declaration order and the first missing parameter is the one reported. For
        /// example, a request lacking both uri and pin yields only the Uri message.
        /// </summary>
        public RouteResolverResponse SendResponse(ISmartAgent agent, HttpListenerContext context) {
            RouteResolverResponse response = new RouteResolverResponse();
            string uri = context.Request.QueryString.Get(PARAMETRO_URI);
            string user = context.Request.QueryString.Get(PARAMETRO_USER);
            string password = context.Request.QueryString.Get(PARAMETRO_PASSWORD);
            string pin = context.Request.QueryString.Get(PARAMETRO_PIN);
            string protocollo = context.Request.QueryString.Get(PARAMETRO_PROTOCOLLO);
            string path = context.Request.QueryString.Get(PARAMETRO_PATH);


            #region controlli

            if(string.IsNullOrEmpty(uri)) {
                response.Status = 500;
                // Serializing a plain string yields a JSON string literal, so the body is the
                // message wrapped in double quotes.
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
            if(string.IsNullOrEmpty(protocollo)) {
                response.Status = 500;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_PROTOCOLLO_MANCANTE);
                return response;
            }
            if(string.IsNullOrEmpty(path)) {
                response.Status = 500;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_PATH_MANCANTE);
                return response;
            }



            #endregion

            // User and password arrive Base64-encoded over UTF-8: "YWJj" decodes to "abc". Bad
            // Base64 makes Convert.FromBase64String throw a FormatException, which is turned into
            // a 500.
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
                // Status is set to 200 before the call; if anything in the call chain throws, the
                // catch below overwrites it with 500.
                response.Status = 200;
                response.Message = JsonConvert.SerializeObject(callWSDettaglioErrori(uri, user, password, pin, protocollo, path));
            }
            catch(Exception ex) {
                response.Status = 500;
                // The exception text is appended with no separator, then serialized as one JSON
                // string.
                response.Message = JsonConvert.SerializeObject(ERR_MSG_WS_PDF + ex.Message);
            }

            return response;
        }

        /// <summary>
        /// Builds a WCF client for the endpoint and sends the encrypted PIN and protocol number.
        /// The raw service reply is passed to xmlFromOutput together with the extraction path.
        /// </summary>
        private string callWSDettaglioErrori(string uri, string user, string password, string pin, string protocollo, string path) {
            datiOutput output = new datiOutput();
            datiInput input = new datiInput();
            try {
                BasicHttpBinding binding = new BasicHttpBinding();
                binding.Name = "DettaglioErrori730PortBinding";
                binding.MessageEncoding = WSMessageEncoding.Mtom;
                binding.TransferMode = TransferMode.Streamed;
                // Transport security means the endpoint URI must use https; WCF rejects an http
                // address for this mode.
                binding.Security.Mode = System.ServiceModel.BasicHttpSecurityMode.Transport;
                EndpointAddress endpoint = new EndpointAddress(uri);
                var client = new DettaglioErrori730Client(binding, endpoint);
                client.Endpoint.Behaviors.Add(new BasicAuthenticationBehavior(user, password));
                input.pinCode = cifraStringa(pin);
                input.protocollo = protocollo;
                output = client.DettaglioErrori(input);
            }
            catch(Exception) {
                // Rethrows unchanged, so the failure reaches SendResponse's catch and becomes a
                // 500 with ex.Message.
                throw;
            }
            return xmlFromOutput(output, path);
        }

        /// <summary>
        /// Produces an &lt;esito&gt; root holding &lt;esitoChiamata&gt;, followed by either
        /// &lt;pathCsvEstratti&gt; (code "0") or &lt;errori&gt;. If esitoChiamata is null, Equals
        /// throws and the caller reports a 500.
        /// </summary>
        private string xmlFromOutput(SmartAgentCommon.dettaglioErrori.datiOutput output, string path) {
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
                byte[] buffer = output.esitiPositivi.dettagliEsito.csv;
                // The archive bytes go to path plus ".zip". For path C:\out\err the file is
                // C:\out\err.zip, and the files are extracted into the folder C:\out\err.
                string filePath = path + ".zip";
                if(File.Exists(filePath)) {
                    File.Delete(filePath);
                }
                System.IO.File.WriteAllBytes(filePath, buffer);
                // Any earlier folder of that name is deleted recursively with its contents and
                // recreated empty, so only this archive's files remain.
                if(Directory.Exists(path)) {
                    Directory.Delete(path, true);
                }
                Directory.CreateDirectory(path);
                using(ZipFile zip = ZipFile.Read(filePath)) {
                    foreach(var v in zip) {
                        v.Extract(path, ExtractExistingFileAction.OverwriteSilently);
                    }
                }
                try {
                    // Asks the OS to open the extracted folder; any failure to launch is ignored
                    // so the XML result is still returned.
                    System.Diagnostics.Process.Start(path);
                }
                catch {
                }
                xElem = xDoc.CreateElement(string.Empty, "pathCsvEstratti", string.Empty);
                xText = xDoc.CreateTextNode(path);
                xElem.AppendChild(xText);
                root.AppendChild(xElem);
            }
            else {
                // Error entries are joined as "code - description" separated by " --- ". For
                // example, two entries give "E1 - a --- E2 - b"; an empty array gives an empty
                // <errori/>.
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
            xDoc.WriteTo(xWriter);
            xWriter.Flush();
            return stringWriter.ToString();
        }

        /// <summary>
        /// Converts the PIN to ASCII bytes, RSA-encrypts them with the public key of a certificate
        /// file, and returns Base64 text. Characters outside ASCII become '?' before encryption.
        /// </summary>
        private string cifraStringa(string stringa) {
            // The byte array to encrypt
            byte[] toEncryptBytes = System.Text.Encoding.ASCII.GetBytes(stringa);

            // Initialize the crypto provider
            X509Certificate2 key = new X509Certificate2(@"cert\SanitelCF.cer");
            // The certificate path is relative, so it resolves against the process working
            // directory; only its public key is used.
            RSACryptoServiceProvider rsa = key.PublicKey.Key as RSACryptoServiceProvider;

            // Encrypt the byte array
            byte[] encryptedBytes = rsa.Encrypt(toEncryptBytes, false);

            // Encrypt with false uses PKCS#1 v1.5 padding. The ciphertext has the length of the
            // key modulus, e.g. 256 bytes for a 2048-bit key, which is 344 Base64 characters.
            return Convert.ToBase64String(encryptedBytes);
        }


    }
}
