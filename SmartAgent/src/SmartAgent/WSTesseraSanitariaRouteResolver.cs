/*
 * Sends a local XML file, zipped, to a SOAP service over HTTPS using MTOM and basic
 * authentication, then returns the service's receipt as an XML string. SendResponse validates five
 * query parameters and the file's existence, and base64-decodes user and password. It keeps a copy
 * of the file's bytes before getDatiProprietarioDaXML reads the owner fields and rewrites the file
 * with RSA-encrypted codes. creaZip zips that rewritten file, the saved bytes are written back,
 * and inviaZip sends the zip together with the encrypted pin. generaXmlDaRisposta then converts
 * the receipt. The steps must stay in this order, because the zip has to be built while the file
 * holds the encrypted codes.
 */
using Ionic.Zip;
using Newtonsoft.Json;
using SmartAgentCommon;
using SmartAgentCommon.invioTs;
using SmartAgentCommonCore;
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.Text;
using System.Xml;

namespace SmartAgent
{
    /// <summary>
    /// Declares only constants, so each request's data lives in locals; the file on disk and the
    /// xml.zip beside it are the shared state between steps.
    /// </summary>
    public class WSTesseraSanitariaRouteResolver : BaseRouteResolver, IRouteResolver
    { 
        private const string PARAMETRO_URI = "uri";
        
        private const string PARAMETRO_USER = "user";

        private const string PARAMETRO_PASSWORD = "password";

        private const string PARAMETRO_PATH = "path";
        
        private const string PARAMETRO_PIN = "pin";
        
        private const string ERR_MSG_PARAMETRO_URI_MANCANTE = "Parametro Uri mancante";

        private const string ERR_MSG_PARAMETRO_USER_MANCANTE = "Parametro User mancante";

        private const string ERR_MSG_PARAMETRO_PASSWORD_MANCANTE = "Parametro Password mancante";

        private const string ERR_MSG_PARAMETRO_PATH_MANCANTE = "Parametro Path mancante";

        private const string ERR_MSG_PARAMETRO_PIN_MANCANTE = "Parametro Pin mancante";
        
        private const string ERR_MSG_PARAMETRO_FILE_MANCANTE = "Il file non esiste";

        private const string ERR_MSG_DEC_USER = "Impossibile decodificare user";

        private const string ERR_MSG_DEC_PASSWORD = "Impossibile decodificare password";
        
        private const string ERR_MSG_WS = "Errore su ws";
        
        private const string ERR_MSG_ZIP = "Errore nella creazione del file zip";

        /// <summary>
        /// Returns 500 with a JSON message for every validation or decoding failure. Exceptions
        /// from reading, rewriting or zipping the file are not caught here and propagate to the
        /// caller; only the send step has its own catch.
        /// </summary>
        public RouteResolverResponse SendResponse(ISmartAgent agent, HttpListenerContext context)
        {
            RouteResolverResponse resp = new RouteResolverResponse();
            string uri = context.Request.QueryString.Get(PARAMETRO_URI);
            string user = context.Request.QueryString.Get(PARAMETRO_USER);
            string password = context.Request.QueryString.Get(PARAMETRO_PASSWORD);
            string path = context.Request.QueryString.Get(PARAMETRO_PATH);
            string pin = context.Request.QueryString.Get(PARAMETRO_PIN);
            
            #region Validazioni

            if (string.IsNullOrEmpty(uri))
            {
                resp.Status = 500;
                resp.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_URI_MANCANTE);
                return resp;
            }

            if (string.IsNullOrEmpty(user))
            {
                resp.Status = 500;
                resp.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_USER_MANCANTE);
                return resp;
            }

            if (string.IsNullOrEmpty(password))
            {
                resp.Status = 500;
                resp.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_PASSWORD_MANCANTE);
                return resp;
            }

            if (string.IsNullOrEmpty(path))
            {
                resp.Status = 500;
                resp.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_PATH_MANCANTE);
                return resp;
            }

            if (string.IsNullOrEmpty(pin))
            {
                resp.Status = 500;
                resp.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_PIN_MANCANTE);
                return resp;
            }

            // File.Exists also returns false for a directory or an unreadable path, and those
            // cases get the same message.
            if (!File.Exists(path))
            {
                resp.Status = 500;
                resp.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_FILE_MANCANTE);
                return resp;
            }

            #endregion

            try
            {
                // user and password arrive base64-encoded as UTF-8, e.g. YWI= becomes ab; text
                // that is not valid base64 throws FormatException and yields the decoding error.
                byte[] data = Convert.FromBase64String(user);
                user = Encoding.UTF8.GetString(data);
            }
            catch (Exception)
            {
                resp.Status = 500;
                resp.Message = JsonConvert.SerializeObject(ERR_MSG_DEC_USER);
                return resp;
            }

            try
            {
                byte[] data = Convert.FromBase64String(password);
                password = Encoding.UTF8.GetString(data);
            }
            catch (Exception)
            {
                resp.Status = 500;
                resp.Message = JsonConvert.SerializeObject(ERR_MSG_DEC_PASSWORD);
                return resp;
            }

            // The bytes are read before getDatiProprietarioDaXML overwrites the file, so they
            // still hold the unencrypted content.
            byte[] originale = File.ReadAllBytes(path);
            // The returned owner data keeps the plain cfProprietario, because the value is read
            // before the document is encrypted.
            proprietario datiProprietario = this.getDatiProprietarioDaXML(path, true);

            // Returns the path of xml.zip in the same folder as the file, replacing any earlier
            // zip there.
            string zipPath = this.creaZip(path, "xml.zip");
            // The zip carries the encrypted codes; the file given gets its plain codes back, so that it can be sent again.
            File.WriteAllBytes(path, originale);
            if (File.Exists(zipPath))
            {
                byte[] zip = File.ReadAllBytes(zipPath);
                ricevutaInvio ricevutaInvio = null;

                try
                {
                    ricevutaInvio = this.inviaZip(uri, user, password, pin, datiProprietario, zip);
                    resp.Status = 200;
                    resp.Message = JsonConvert.SerializeObject(this.generaXmlDaRisposta(ricevutaInvio));
                }
                catch (Exception ex)
                {
                    resp.Status = 500;
                    // The " / " separator is always present, so a failure without an inner
                    // exception ends in "/ " with nothing after it.
                    resp.Message = JsonConvert.SerializeObject($"Errore su ws : {ex.Message} / {(ex.InnerException != null && ex.InnerException.Message != null ? ex.InnerException.Message : string.Empty)}");
                }
            }
            else
            {
                resp.Status = 500;
                resp.Message = JsonConvert.SerializeObject(ERR_MSG_ZIP);
            }

            return resp;
        }

        /// <summary>
        /// Copies the four owner fields from the first matching elements, then, when cifraCf is
        /// set, replaces cfProprietario and every cfCittadino text with its encrypted form. The
        /// document is saved back to pathXml in every case, so even a call with cifraCf false
        /// rewrites the file. A missing element makes the indexer yield null and throws.
        /// </summary>
        private proprietario getDatiProprietarioDaXML(string pathXml, bool cifraCf)
        {
            proprietario proprietario = new proprietario();
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.XmlResolver = null;
            xmlDocument.Load(pathXml);
            proprietario.codiceRegione = xmlDocument.GetElementsByTagName("codiceRegione")[0].InnerText;
            proprietario.codiceAsl = xmlDocument.GetElementsByTagName("codiceAsl")[0].InnerText;
            proprietario.codiceSSA = xmlDocument.GetElementsByTagName("codiceSSA")[0].InnerText;
            proprietario.cfProprietario = xmlDocument.GetElementsByTagName("cfProprietario")[0].InnerText;

            if (cifraCf)
            {
                xmlDocument.GetElementsByTagName("cfProprietario")[0].InnerText = this.cifraStringa(xmlDocument.GetElementsByTagName("cfProprietario")[0].InnerText);

                foreach (XmlNode node in xmlDocument.GetElementsByTagName("cfCittadino"))
                {
                    node.InnerText = this.cifraStringa(node.InnerText);
                }
            }

            xmlDocument.Save(pathXml);

            return proprietario;
        }

        /// <summary>
        /// Encrypts the string's ASCII bytes with the RSA public key from the certificate file and
        /// returns them base64-encoded. The path is relative to the current directory and is
        /// reloaded on every call. Passing false selects PKCS#1 v1.5 padding, which is randomized,
        /// so the same input gives a different output each time. The input may be at most the key
        /// size in bytes minus 11.
        /// </summary>
        private string cifraStringa(string stringa)
        {
            byte[] dataToEncrypt = Encoding.ASCII.GetBytes(stringa);
            X509Certificate2 certificate = new X509Certificate2("cert\\SanitelCF.cer");
            // The cast throws InvalidCastException when PublicKey.Key returns an RSA
            // implementation other than RSACryptoServiceProvider.
            System.Security.Cryptography.RSACryptoServiceProvider rsaPublicKey = (System.Security.Cryptography.RSACryptoServiceProvider)certificate.PublicKey.Key;
            byte[] encryptedData = rsaPublicKey.Encrypt(dataToEncrypt, false);

            return Convert.ToBase64String(encryptedData);
        }

        /// <summary>
        /// Builds xml.zip next to the file and returns its path; the nome argument does not affect
        /// the name.
        /// </summary>
        private string creaZip(string path, string nome)
        {
            try
            {
                FileInfo fileInfo = new FileInfo(path);
                string directoryName = fileInfo.DirectoryName;

                string zipPath = directoryName + Path.DirectorySeparatorChar + "xml.zip";
                // Deleting first means the archive holds only this file, rather than being opened
                // and added to.
                if (File.Exists(zipPath))
                {
                    File.Delete(zipPath);
                }

                ZipFile zipFile = new ZipFile(zipPath);
                // The empty directory argument stores the file at the archive root under its own
                // name.
                zipFile.AddFile(path, "");
                zipFile.Save();

                return zipPath;
            }
            catch
            {
                throw;
            }

        }

        /// <summary>
        /// Sends the zip bytes with the encrypted pin and owner data, and returns the service's
        /// receipt; every exception is rethrown to SendResponse.
        /// </summary>
        private ricevutaInvio inviaZip(String uri, String user, String password, String pin, proprietario datiProprietario, byte[] zip)
        {
            ricevutaInvio ricevutaInvio = new ricevutaInvio();
            SecurityProtocolType securityProtocol;
            try
            {
                // The protocols are looked up by name and OR-ed into the existing set, so nothing
                // already enabled is removed. A name the runtime lacks makes TryParse return false
                // and is skipped.
                if (Enum.TryParse("Tls11", out securityProtocol)) ServicePointManager.SecurityProtocol |= securityProtocol;
                if (Enum.TryParse("Tls12", out securityProtocol)) ServicePointManager.SecurityProtocol |= securityProtocol;
                
                BasicHttpBinding binding = new BasicHttpBinding();
                binding.Name = "InvioTelematicoSS730pMtomPortBinding";
                // MTOM carries the zip as a binary attachment instead of base64 text, and
                // Transport security requires an https uri; BasicHttpBinding rejects an http
                // address.
                binding.MessageEncoding = WSMessageEncoding.Mtom;
                binding.TransferMode = TransferMode.Buffered;
                binding.Security.Mode = BasicHttpSecurityMode.Transport;

                EndpointAddress address = new EndpointAddress(uri);
                InvioTelematicoSS730pMtomClient client = new InvioTelematicoSS730pMtomClient(binding, address);
                client.Endpoint.Behaviors.Add(new BasicAuthenticationBehavior(user, password));

                // The pin is encrypted with the same certificate key as the fiscal codes.
                String pinCifrato = this.cifraStringa(pin);

                // The file name passed must match the name creaZip gives the archive.
                ricevutaInvio = client.inviaFileMtom("xml.zip", pinCifrato, datiProprietario, "", "", "", zip);
            }
            catch (Exception)
            {
                throw;
            }

            return ricevutaInvio;
        }

        /// <summary>
        /// Writes the six receipt fields as child elements of a single root, in fixed order, and
        /// returns the serialized text with no XML declaration or indentation, e.g.
        /// &lt;root&gt;&lt;codiceEsito&gt;…&lt;/codiceEsito&gt;…&lt;protocollo&gt;…&lt;/protocollo&gt;&lt;/root&gt;.
        /// </summary>
        private string generaXmlDaRisposta(ricevutaInvio ricevutaInvio)
        {
            StringWriter stringWriter = new StringWriter();
            XmlTextWriter xmlTextWriter = new XmlTextWriter(stringWriter);

            XmlDocument xmlDocument = new XmlDocument();

            // create the root element
            XmlElement root = xmlDocument.CreateElement("root");
            xmlDocument.AppendChild(root);

            // add the 'codiceEsito' element
            XmlElement codiceEsitoElement = xmlDocument.CreateElement(string.Empty, "codiceEsito", string.Empty);
            XmlText codiceEsitoText = xmlDocument.CreateTextNode(ricevutaInvio.codiceEsito);
            codiceEsitoElement.AppendChild(codiceEsitoText);
            root.AppendChild(codiceEsitoElement);

            // add the 'descrizioneEsito' element
            XmlElement descrizioneEsitoElement = xmlDocument.CreateElement(string.Empty, "descrizioneEsito", string.Empty);
            XmlText descrizioneEsitoText = xmlDocument.CreateTextNode(ricevutaInvio.descrizioneEsito);
            descrizioneEsitoElement.AppendChild(descrizioneEsitoText);
            root.AppendChild(descrizioneEsitoElement);

            // add the 'dimensioneFileAllegato' element
            XmlElement dimensioneFileAllegatoElement = xmlDocument.CreateElement(string.Empty, "dimensioneFileAllegato", string.Empty);
            XmlText dimensioneFileAllegatoText = xmlDocument.CreateTextNode(ricevutaInvio.dimensioneFileAllegato);
            dimensioneFileAllegatoElement.AppendChild(dimensioneFileAllegatoText);
            root.AppendChild(dimensioneFileAllegatoElement);

            // add the 'idErrore' element
            XmlElement idErroreElement = xmlDocument.CreateElement(string.Empty, "idErrore", string.Empty);
            XmlText idErroreText = xmlDocument.CreateTextNode(ricevutaInvio.idErrore);
            idErroreElement.AppendChild(idErroreText);
            root.AppendChild(idErroreElement);

            // add the 'nomeFileAllegato' element
            XmlElement nomeFileAllegatoElement = xmlDocument.CreateElement(string.Empty, "nomeFileAllegato", string.Empty);
            XmlText nomeFileAllegatoText = xmlDocument.CreateTextNode(ricevutaInvio.nomeFileAllegato);
            nomeFileAllegatoElement.AppendChild(nomeFileAllegatoText);
            root.AppendChild(nomeFileAllegatoElement);

            // add the 'protocollo' element
            XmlElement protocolloElement = xmlDocument.CreateElement(string.Empty, "protocollo", string.Empty);
            XmlText protocolloText = xmlDocument.CreateTextNode(ricevutaInvio.protocollo);
            protocolloElement.AppendChild(protocolloText);
            root.AppendChild(protocolloElement);

            xmlDocument.WriteTo(xmlTextWriter);
            // Flushing pushes the writer's buffered output into stringWriter before its text is
            // read.
            xmlTextWriter.Flush();

            return stringWriter.ToString();
        }
    }
}
