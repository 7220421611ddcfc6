/*
 * Prepares a PDF, signs or verifies it through the fcx library, and reports the outcome back to
 * the caller. GetPath turns the request's source into a local file path, writing base64 content to
 * a temp PDF when the channel is HTTP. Sign first scans the PDF text with iTextSharp for #...#
 * markers and saves them as search keys in a .fct template beside the PDF. It then runs the fcx
 * sign action with that template. SignHandleResponse and VerifyHandleResponse pick the reply by
 * channel: HTTP posts the result to a callback URL and wraps that server's reply, while the
 * filesystem channel returns a base64 UTF-8 XML summary.
 */
using fcx;
using iTextSharp.text.pdf;
using iTextSharp.text.pdf.parser;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.XPath;
using ZXing;
using ZXing.Common;
using Newtonsoft.Json;


using System.Security.Cryptography;
using System.Security.Principal;
using SmartAgentCommonCore;



namespace SmartAgentCommon
{
    /// <summary>
    /// Classe di utility per il servizio di FEA di Quatevio
    /// </summary>
    public class QuatevioFEAHelper
    {
        #region Documentazione metodo

        /* Torna il path al file in cui è stato scritto il buffer sul filesystem (se channel è HTTP) o il path.
         * Il path al quale viene scritto il file è:
         * <TEMP> <separatore> <TIMESTAMP>.pdf, in cui TEMP è il percorso della cartella temp di Windows      
         */

        #endregion
        public const string PARAMETER_CHANNEL = "channel";
        public const string PARAMETER_SOURCE = "source";
        public const string PARAMETER_CERTIFICATE = "certificate";
        public const string PARAMETER_BIOMETRIC_DATA = "biometric_data";
        public const string PARAMETER_DEVICE = "device";
        public const string PARAMETER_NO_PDF_SIGN_INFO = "no_pdf_sign_info";
        public const string PARAMETER_MAKE_PDF_ORIGINAL = "make_pdf_original";
        public const string PARAMETER_SAVE_IN_SAME_FOLDER = "save_in_same_folder";
        public const string PARAMETER_FORCE_OVERWRITE = "force_overwrite";
        public const string PARAMETER_URL_CALLBACK = "url_callback";

        public const string ERR_MSG_PARAMETRO_SOURCE_MANCANTE = "Parametro source mancante";
        public const string ERR_MSG_PARAMETRO_DEVICE_MANCANTE = "Parametro device mancante";
        public const string ERR_MSG_PARAMETRO_CERTIFICATE_MANCANTE = "Parametro certificate mancante";
        public const string ERR_MSG_PARAMETRO_URL_CALLBACK_MANCANTE = "Parametro url_callback mancante";

        /// <summary>
        /// Channel codes read by GetPath, SignHandleResponse and VerifyHandleResponse; any other
        /// value makes them throw NotImplementedException, which GetPath rewraps as a plain
        /// Exception.
        /// </summary>
        public const int CHANNEL_HTTP = 1;
        public const int CHANNEL_FILESYSTEM = 2;

        /// <summary>
        /// Matches a signature marker such as #Firma01#: the word Firma and exactly two digits
        /// between hashes. ReadPdfFile uses it only to decide which text lines to scan.
        /// </summary>
        public const string PATTERN_SIGNATURE = @"#Firma[0-9][0-9]#";

        /// <summary>
        /// Torna il path al file in cui è stato scritto il buffer sul filesystem (se channel è HTTP) o il path.
        /// Il path al quale viene scritto il file è:
        /// <TEMP> <separatore> <TIMESTAMP>.pdf, in cui TEMP è il percorso della cartella temp di Windows
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="source"></param>
        /// <returns></returns>
        public static string GetPath(int channel, string source)
        {
            string result = String.Empty;

            try
            {
                switch (channel)
                {
                    // HTTP: source is the PDF itself in base64, decoded and written to a new temp
                    // file named by the current time to the millisecond; invalid base64 throws
                    // FormatException, which the catch below rewraps.
                    case CHANNEL_HTTP:
                        // Cast a byte array del binario in base 64
                        byte[] binary = Convert.FromBase64String(source);
                        // Path al quale scrivere il file
                        result = System.IO.Path.GetTempPath() + System.IO.Path.DirectorySeparatorChar + DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".pdf";
                        // Salvataggio byte array
                        File.WriteAllBytes(result, binary);
                        break;
                    // Filesystem: source is already a path and is returned without checking that
                    // the file exists.
                    case CHANNEL_FILESYSTEM:
                        // In questo caso il path è il source
                        result = source;
                        break;
                    default:
                        // Canale non previsto
                        throw new NotImplementedException();
                }
            }
            catch (Exception e)
            {
                // Every failure, including the NotImplementedException for an unknown channel,
                // surfaces as a plain Exception carrying only the original message; the original
                // type and stack trace are dropped.
                throw new Exception(e.Message);
            }

            return result;
        }

        #region Documentazione metodo

        /* Firma un documento in path utilizzando il certificato certificate, tenendo conto di altri parametri opzionali.
         * 
         * Output:
         * <path> (con firma)
         */

        #endregion
        public static string Sign(string path, string certificate, int biometricData, string device,
                                    int noPdfSignInfo, int makePdfOriginal, int saveInSameFolder, int forceOverwrite, out bool resultStatus, out String resultMessage)
        {
            // Returns path on success and also when no markers are found, or an empty string if
            // anything throws; resultStatus and resultMessage carry the real outcome in every
            // case.
            try
            {
                // Copio il documento
                if (File.Exists(path + ".old")) File.Delete(path + ".old");
                // A copy of the unsigned PDF is kept at path.old; any existing copy is deleted
                // first because File.Copy without overwrite throws when the target exists.
                File.Copy(path, path + ".old");

                // Creo il template per fare il mapping del o dei campi da firmare
                var pathTemplate = CreateTemplate(path);
                // Se trovo campi prosegui
                if (pathTemplate.Length > 0)
                {
                    // Istanzio il template
                    var core = new fcxCore();
                    // The template file written by CreateTemplate is attached to core.Memory and
                    // filled from the .fct file before the Execute call below that uses it.
                    var template = new fcxTemplateManager();
                    core.Memory.Template = template;
                    template.LoadFromFile(pathTemplate);

                    // Preparo gli argomenti da passare al metodo Execute
                    StringBuilder commandParams = new StringBuilder();
                    // Options go to Execute as one semicolon-separated key=value string, with int
                    // flags written as decimals, e.g. biometricData 1 gives BiometricData=1; the
                    // last entry has no trailing semicolon.
                    commandParams.Append("ReaderName=" + certificate + ";");
                    commandParams.Append("BiometricData=" + biometricData + ";");
                    commandParams.Append("AdvancedSignature.TabletModel=" + device + ";");
                    commandParams.Append("Signature.NoPdfSignInfol=" + noPdfSignInfo + ";");
                    commandParams.Append("Signature.MakePdfOriginal=" + makePdfOriginal + ";");
                    commandParams.Append("SignedFile.SaveInSameFolder=" + saveInSameFolder + ";");
                    commandParams.Append("SignedFile.ForceOverwrite=" + forceOverwrite + ";");
                    commandParams.Append("BiometricSignatureTemplateId=MEMORY");

                    // Azione di firma
                    var action = fcx_action.fcx_action_sign;
                    // Modalità singolo file
                    var mode = fcx_mode.fcx_mode_singlefile;

                    // Firma
                    resultStatus = core.Execute(path, action, mode, commandParams.ToString(), out resultMessage);

                    // Rimuovo il template
                    File.Delete(pathTemplate);
                }
                else
                {
                    // No #...# marker was found in the PDF text, so no template exists and fcx is
                    // never called; the .old copy made above is still left in place.
                    resultStatus = false;
                    resultMessage = "Errore Creazione template. Firma non trovata";
                }

                return path;
            }
            catch (Exception anyException)
            {
                // Any exception, including a missing source file at the copy step, becomes a false
                // status with the exception text.
                resultStatus = false;
                resultMessage = anyException.Message;
                return "";
            }
        }

        /// <summary>
        /// Loads the PDF with an empty password and sets resultStatus true only when fcx reports no
        /// load error and every signature found is valid, so a file with zero signatures passes.
        /// resultMessage is fcx's LastErrorMessage.
        /// </summary>
        public static void Verify(string path, out bool resultStatus, out String resultMessage)
        {
            try
            {
                resultStatus = true;

                string password = "";

                int invalidSignatures = 0;

                // Verifica
                var verify = new fcxVerify();
                verify.LoadFromFile(path, password);

                resultMessage = verify.LastErrorMessage;

                // A null LastErrorMessage is treated as a successful load; any text marks the file
                // as not verified.
                if (resultMessage == null)
                {
                    // Totale firme
                    var signatures = verify.GetSignatures;

                    // The loop runs 1..Count and indexes i - 1, so each signature is checked once;
                    // e.g. 3 signatures with one not Valid gives invalidSignatures 1 and a false
                    // status.
                    for (int i = 1; i <= signatures.Count; i++)
                    {
                        if (signatures[i - 1].Validity != fcx_SignatureValidity.fcx_SignatureValidity_Valid)
                        {
                            invalidSignatures++;
                        }
                    }

                    if (invalidSignatures > 0)
                    {
                        resultStatus = false;
                    }
                }
                else
                {
                    resultStatus = false;
                }
                
            }
            catch (Exception anyException)
            {
                // Unlike Sign, failures are rethrown with only their message instead of being
                // reported through the out parameters.
                throw new Exception(anyException.Message);
            }
        }

        #region Documentazione metodo

        /* Torna una RouteResolverResponse costruita a seconda del channel selezionato
         * 
         * * Channel 1:
         * 
         * status = 200
         * message = string del documento firmato in base 64
         * 
         * * Channel 2:
         * 
         * status = 200
         * message = <results><path>[pathSigned]</path><resultStatus>[true|false]</resultStatus><resultMessage>[resultMessage]</resultMessage></results> in base 64
         * 
         */

        #endregion
        public static RouteResolverResponse SignHandleResponse(int channel, string pathSigned, bool resultStatus, string resultMessage, string urlCallback)
        {
            // Dispatches on channel; pathSigned is read by both branches, urlCallback only by
            // HTTP.
            RouteResolverResponse response = null;

            switch(channel)
            {
                case CHANNEL_HTTP:
                    response = SignHandleResponseHttp(pathSigned, resultStatus, resultMessage, urlCallback);
                    break;
                case CHANNEL_FILESYSTEM:
                    response = SignHandleResponseFileSystem(pathSigned, resultStatus, resultMessage);
                    break;
                default:
                    throw new NotImplementedException();
            }

            return response;
        }

        public static RouteResolverResponse VerifyHandleResponse(int channel, bool resultStatus, string resultMessage, string urlCallback)
        {
            // Same dispatch as SignHandleResponse but with no signed file: the HTTP reply carries
            // only status and message.
            RouteResolverResponse response = null;

            switch (channel)
            {
                case CHANNEL_HTTP:
                    response = VerifyHandleResponseHttp(resultStatus, resultMessage, urlCallback);
                    break;
                case CHANNEL_FILESYSTEM:
                    response = VerifyHandleResponseFileSystem(resultStatus, resultMessage);
                    break;
                default:
                    throw new NotImplementedException();
            }

            return response;
        }

        #region Private

        /// <summary>
        /// Posts a multipart/form-data body with resultStatus, resultMessage and the signed file as
        /// the attachment field, then returns status 200 with the callback server's reply as
        /// Message.
        /// </summary>
        private static RouteResolverResponse SignHandleResponseHttp(string pathSigned, bool resultStatus, string resultMessage, string urlCallback)
        {
            try
            {
                byte[] arrData = File.ReadAllBytes(pathSigned);

                string fullUrlCallback = "";
                // A value accepted by NetworkManager.isACorrectURL is used as is; otherwise it is
                // appended directly to the RemoteHost app setting, with no separator added between
                // them.
                if (NetworkManager.isACorrectURL(urlCallback))
                {
                    fullUrlCallback = urlCallback;
                }
                else
                {
                    fullUrlCallback = ConfigurationManager.AppSettings["RemoteHost"] + urlCallback;
                }

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(fullUrlCallback);

                // The boundary is a fixed run of dashes plus the current tick count in hex, so it
                // changes per request.
                string boundary = "----------------------------" + DateTime.Now.Ticks.ToString("x");
                request.Method = "POST";
                request.ContentType = "multipart/form-data; boundary=" + boundary;
                request.KeepAlive = true;
                request.Credentials = System.Net.CredentialCache.DefaultCredentials;

                MemoryStream memStream = new System.IO.MemoryStream();

                // Each text field begins with CRLF and the boundary, and that leading CRLF also
                // closes the preceding part; the bool is written as True or False.
                string formdataTemplate = "\r\n--" + boundary + "\r\n";
                formdataTemplate = formdataTemplate + "Content-Disposition: form-data; name=\"{0}\"\r\n\r\n{1}";
                StreamWriter writer = new System.IO.StreamWriter(memStream);

                writer.Write(formdataTemplate, "resultStatus", resultStatus);
                writer.Write(formdataTemplate, "resultMessage", resultMessage);

                string headerTemplate =
                   "\r\n--" + boundary + "\r\n" +
                   "Content-Disposition: form-data;" +
                   "name=\"{0}\";" +
                   "filename=\"{1}\"\r\n" +
                   "Content-Type: {2}\r\n\r\n";

                string header = string.Format(headerTemplate,
                                              "attachment",
                                              new FileInfo(pathSigned).Name,
                                              "application/octet-stream");

                writer.Write(header);
                // The writer must be flushed before the raw PDF bytes go straight into memStream,
                // or buffered header text would land after the file content.
                writer.Flush();

                memStream.Write(arrData, 0, arrData.Length);
                // The closing boundary with trailing dashes ends the body; the second Flush pushes
                // it into memStream before its length is read.
                writer.Write("\r\n--" + boundary + "--\r\n");
                writer.Flush();

                // ContentLength is taken from the finished buffer and must be set before
                // GetRequestStream is opened.
                request.ContentLength = memStream.Length;

                using (Stream s = request.GetRequestStream())
                {
                    memStream.WriteTo(s);
                }
                memStream.Close();

                // GetResponse throws WebException on a non-success HTTP status, which the catch
                // rewraps.
                String responseFull = new StreamReader(request.GetResponse().GetResponseStream()).ReadToEnd();

                RouteResolverResponse responseToApp = new RouteResolverResponse();
                responseToApp.Status = 200;
                // The reply text is serialized as a JSON string literal, so quotes and backslashes
                // in it come back escaped.
                responseToApp.Message = JsonConvert.SerializeObject(responseFull);
                return responseToApp;
            }
            catch (Exception anyException)
            {
                throw new Exception(anyException.Message);
            }
        }

        /// <summary>
        /// Builds results with pathSigned, resultStatus and resultMessage children under an XML
        /// declaration, and returns it base64-encoded from UTF-8 bytes with status 200.
        /// </summary>
        private static RouteResolverResponse SignHandleResponseFileSystem(string pathSigned, bool resultStatus, string resultMessage)
        {
            try
            {
                RouteResolverResponse response = new RouteResolverResponse();

                // Creazione xml risposta
                XmlDocument doc = new XmlDocument();
                XmlNode rootNode = doc.CreateElement("results");
                doc.AppendChild(rootNode);

                // The declaration is inserted before the root after the root is appended, so it
                // ends up as the document's first node.
                XmlDeclaration xmldecl = doc.CreateXmlDeclaration("1.0", null, null);
                xmldecl.Encoding = "UTF-8";
                doc.InsertBefore(xmldecl, rootNode);

                XmlNode node = doc.CreateElement("pathSigned");
                node.AppendChild(doc.CreateTextNode(pathSigned));
                rootNode.AppendChild(node);

                XmlNode node2 = doc.CreateElement("resultStatus");
                node2.AppendChild(doc.CreateTextNode(resultStatus.ToString()));
                rootNode.AppendChild(node2);

                XmlNode node3 = doc.CreateElement("resultMessage");
                node3.AppendChild(doc.CreateTextNode(resultMessage));
                rootNode.AppendChild(node3);

                using (var sw = new StringWriter())
                using (XmlWriter xw = XmlWriter.Create(sw))
                {
                    doc.WriteTo(xw);
                    xw.Flush();

                    response.Status = 200;
                    // sw is read only after xw.Flush, otherwise part of the XML could still sit in
                    // the XmlWriter buffer.
                    response.Message = Convert.ToBase64String(Encoding.UTF8.GetBytes(sw.GetStringBuilder().ToString()));

                    return response;
                }

            }
            catch (Exception anyException)
            {
                throw new Exception(anyException.Message);
            }
        }

        /// <summary>
        /// Resolves the callback like the sign reply, then posts an
        /// application/x-www-form-urlencoded body. There is no try/catch here, so WebException and
        /// other errors reach the caller with their original type.
        /// </summary>
        private static RouteResolverResponse VerifyHandleResponseHttp(bool resultStatus, string resultMessage, string urlCallback)
        {
            // Url chiamata
            string url = "";
            if (NetworkManager.isACorrectURL(urlCallback))
            {
                url = urlCallback;
            }
            else
            {
                url = ConfigurationManager.AppSettings["RemoteHost"] + urlCallback;
            }

            // Colleziono i parametri come nel form
            WebRequest req = WebRequest.Create(url);
            req.Method = "POST";

            Dictionary<string, string> parameters = new Dictionary<string, string>();

            parameters.Add("resultStatus", resultStatus.ToString());
            parameters.Add("resultMessage", resultMessage);

            StringBuilder commandParams = new StringBuilder();

            // Pairs are joined as key=value followed by & with the values inserted as given, e.g.
            // resultStatus=False&resultMessage=msg&; a null message yields an empty value.
            foreach (KeyValuePair<string, string> item in parameters)
            {
                commandParams.Append(item.Key + "=" + item.Value + "&");
            }

            // Converto sotto forma di stringa tutti i parametri
            byte[] arrParameters = Encoding.UTF8.GetBytes(commandParams.ToString());

            // Headers
            req.ContentType = "application/x-www-form-urlencoded";
            req.ContentLength = arrParameters.Length;

            // Invio del POST 
            Stream stream = req.GetRequestStream();
            // The request stream is closed before GetResponse is called, which completes the
            // upload.
            stream.Write(arrParameters, 0, arrParameters.Length);
            stream.Close();

            // Get the response.
            WebResponse response = req.GetResponse();
            System.IO.Stream dataStream = response.GetResponseStream();
            System.IO.StreamReader reader = new System.IO.StreamReader(dataStream);
            string responseFromServer = reader.ReadToEnd();
            reader.Close();
            dataStream.Close();
            response.Close();

            RouteResolverResponse responseToApp = new RouteResolverResponse();
            responseToApp.Status = 200;
            responseToApp.Message = JsonConvert.SerializeObject(responseFromServer);
            return responseToApp;
        }

        /// <summary>
        /// Same XML reply as SignHandleResponseFileSystem but without a pathSigned element.
        /// </summary>
        private static RouteResolverResponse VerifyHandleResponseFileSystem(bool resultStatus, string resultMessage)
        {
            try
            {
                RouteResolverResponse response = new RouteResolverResponse();

                // Creazione xml risposta
                XmlDocument doc = new XmlDocument();
                XmlNode rootNode = doc.CreateElement("results");
                doc.AppendChild(rootNode);

                XmlDeclaration xmldecl = doc.CreateXmlDeclaration("1.0", null, null);
                xmldecl.Encoding = "UTF-8";
                doc.InsertBefore(xmldecl, rootNode);

                XmlNode node = doc.CreateElement("resultStatus");
                node.AppendChild(doc.CreateTextNode(resultStatus.ToString()));
                rootNode.AppendChild(node);

                XmlNode node2 = doc.CreateElement("resultMessage");
                node2.AppendChild(doc.CreateTextNode(resultMessage));
                rootNode.AppendChild(node2);

                using (var sw = new StringWriter())
                using (XmlWriter xw = XmlWriter.Create(sw))
                {
                    doc.WriteTo(xw);
                    xw.Flush();

                    response.Status = 200;
                    response.Message = Convert.ToBase64String(Encoding.UTF8.GetBytes(sw.GetStringBuilder().ToString()));

                    return response;
                }

            }
            catch (Exception anyException)
            {
                throw new Exception(anyException.Message);
            }
        }

        /// <summary>
        /// Writes the found markers as fcx template fields at pathPdf.fct and returns that path, or
        /// an empty string when no marker was found or the PDF does not exist. Each marker, e.g.
        /// #Firma01#, becomes one field whose KeySearch includes the hashes.
        /// </summary>
        private static string CreateTemplate(string pathPdf)
        {
            string result = pathPdf + ".fct";

            // Lista dei campi da firmare
            List<string> fields = ReadPdfFile(pathPdf);

            if (fields.Count > 0)
            {
                // Creazione campi
                var template = new fcxTemplateManager();
                // Repeated markers, such as the same one on two pages, each add their own field.
                foreach (string field in fields)
                {
                    var fieldTemplate = template.Fields.Add();
                    fieldTemplate.KeySearch = field;
                }
                // Salvataggio template
                template.SaveToFile(result);
            }
            else
            {
                result = "";
            }

            return result;
        }

        /// <summary>
        /// Extracts each page's text with SimpleTextExtractionStrategy, pages numbered from 1, and
        /// scans it line by line for markers.
        /// </summary>
        static List<string> ReadPdfFile(string fileName)
        {
            List<String> fields = new List<String>();

            if (File.Exists(fileName))
            {
                PdfReader reader = new PdfReader(fileName);
                for (int page = 1; page <= reader.NumberOfPages; page++)
                {
                    ITextExtractionStrategy strategy = new SimpleTextExtractionStrategy();
                    string currentText = PdfTextExtractor.GetTextFromPage(reader, page, strategy);
                    // The page text goes through a memory stream only so StreamReader.ReadLine can
                    // split it into lines.
                    var ms = new System.IO.MemoryStream();
                    var writer = new System.IO.StreamWriter(ms);
                    writer.Write(currentText);
                    writer.Flush();
                    ms.Position = 0;
                    var sr = new System.IO.StreamReader(ms);
                    Regex regex = new Regex(PATTERN_SIGNATURE);
                    while (sr.Peek() >= 0)
                    {
                        string line = sr.ReadLine();
                        // A line is kept only if it contains #FirmaNN#, but then every #...# span
                        // on it is collected in order, e.g. a line with #Firma01# and #Nome# adds
                        // both.
                        if (regex.Matches(line).Count > 0)
                        {
                            foreach (Match match in Regex.Matches(line, @"\#([^#]*)\#"))
                            {
                                fields.Add(match.Value);
                            }
                        }
                    }
                    sr.Close();
                }
                reader.Close();
            }

            // An empty list means either no marker or no file; callers cannot tell which.
            return fields;

        }

        #endregion
    }
}
