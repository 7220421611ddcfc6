/*
 * Gets document bytes for smartcard signing and returns the signed results, for one document or
 * several. Mode picks the transport. MODE_HTTP reads base64 from source and later posts the signed
 * bytes as multipart form data to a callback URL. MODE_FILESYSTEM reads files from URL-decoded
 * paths and later writes each signed file beside its source, with a name from PrepareFilename. For
 * several documents in filesystem mode, the keys of the signed dictionary must be source paths
 * like those GetStreams returns, since output names are built from them.
 */
using System.Web;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

using Newtonsoft.Json;
using SmartAgentCommonCore;


namespace SmartAgentCommon
{
    /// <summary>
    /// Classe di utility per la firma tramite smartcard
    /// </summary>
    public class SmartCardHelper
    {
        /// <summary>
        /// Mode codes; MODE_FTP is recognized, but every method throws NotImplementedException for
        /// it.
        /// </summary>
        public const int MODE_HTTP = 0;
        public const int MODE_FTP = 1;
        public const int MODE_FILESYSTEM = 2;

        public const string PARAMETER_MODE = "mode";
        public const string PARAMETER_DATA = "data";
        public const string PARAMETER_SOURCE = "source";
        public const string PARAMETER_FILENAME = "filename";
        public const string PARAMETER_URL_CALLBACK = "url_callback";
        public const string PARAMETER_MULTIPLE = "multiple";
        public const string PARAMETER_SIGN_MODE = "sign_mode";
        public const string PARAMETER_ENCODING = "encoding";
        public const string PARAMETER_VALID_CRED_FILTER = "filter_valid_cred";

        public const string ERR_MSG_PARAMETRO_SOURCE_MANCANTE = "Parametro source mancante";
        public const string ERR_MSG_PARAMETRO_DATA_MANCANTE = "Parametro data mancante";
        public const string ERR_MSG_PARAMETRO_URL_CALLBACK_MANCANTE = "Parametro url_callback mancante (obbligatorio se mode=0)";
        public const string ERR_MSG_PARAMETRO_SIGN_MODE_MANCANTE = "Parametro sign_mode mancante";

        #region Get stream

        /// <summary>
        /// Torna la stream del documento
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="source"></param>
        /// <returns></returns>
        public static byte[] GetStream(int mode, string source)
        {
            byte[] stream = null;

            try
            {
                switch (mode)
                {
                    case MODE_HTTP:
                        // Cast a byte array del binario in base 64
                        stream = Convert.FromBase64String(source);
                        break;
                    case MODE_FTP:
                        throw new NotImplementedException();
                    case MODE_FILESYSTEM:
                        // Source may arrive URL-encoded, e.g. C%3A%5Cdoc.pdf decodes to
                        // C:\doc.pdf; note that a plus sign also decodes to a space.
                        stream = File.ReadAllBytes(HttpUtility.UrlDecode(source));
                        break;
                    default:
                        // Canale non previsto
                        throw new NotImplementedException();
                }
            }
            catch (Exception e)
            {
                // Any failure, including the NotImplementedException for a mode, is rethrown as a
                // plain Exception with only the message.
                throw new Exception(e.Message);
            }

            return stream;
        }

        /// <summary>
        /// Torna le streams contenute nel source
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="source"></param>
        /// <returns></returns>
        public static Dictionary<string, byte[]> GetStreams(int mode, string source)
        {
            // Returns name-to-content pairs, one per document found in source.
            Dictionary<string, byte[]> streams = new Dictionary<string, byte[]>();
            byte[] stream = null;
            string filename = null;

            try
            {
                switch (mode)
                {
                    case MODE_HTTP:
                        // Cast a byte array del binario in base 64
                        byte[] xmlBytes = Convert.FromBase64String(source);
                        // HTTP: source is base64 of a UTF-8 XML document, in which a name element
                        // and a base64 content element together form one entry.
                        XmlReader reader = XmlReader.Create(new StringReader(Encoding.UTF8.GetString(xmlBytes)));

                        while (reader.Read())
                        {
                            // ReadString consumes each element's text; name and content may come
                            // in either order, since each is held until the other arrives.
                            switch(reader.Name.ToString())
                            {
                                case "name":
                                    filename = reader.ReadString();
                                    break;
                                case "content":
                                    stream = Convert.FromBase64String(reader.ReadString());
                                    break;
                            }

                            // An entry is added only when both a non-empty name and non-empty
                            // content are held, after which both are reset. A repeated name throws
                            // from Dictionary.Add.
                            if (filename != null && filename.Length > 0 && stream != null && stream.Length > 0)
                            {
                                streams.Add(filename, stream);

                                filename = null;
                                stream = null;
                            }
                        }

                        break;
                    case MODE_FTP:
                        throw new NotImplementedException();
                    case MODE_FILESYSTEM:
                        // Filesystem: source is a semicolon-separated list of paths, e.g. a;b
                        // yields two entries. Each key is the segment as given, still URL-encoded,
                        // while the file is read from the decoded form. An empty segment, as from
                        // a trailing semicolon, fails the read.
                        foreach (var s in source.Split(';'))
                        {
                            stream = File.ReadAllBytes(HttpUtility.UrlDecode(s));
                            streams.Add(s, stream);
                        }
                        break;
                    default:
                        // Canale non previsto
                        throw new NotImplementedException();
                }
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }

            return streams;
        }

        #endregion

        #region Handle response

        /// <summary>
        /// Torna una RouteResolverResponse relativa alla risposta del server
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="source"></param>
        /// <param name="stream"></param>
        /// <returns></returns>
        public static RouteResolverResponse HandleResponse(int mode, string source, byte[] stream, string urlCallback)
        {
            // Single-document reply: source is used only by the filesystem branch to name the
            // output file, and urlCallback only by HTTP.
            RouteResolverResponse response = null;

            switch (mode)
            {
                case MODE_HTTP:
                    response = HandleResponseHttp(mode, source, stream, urlCallback);
                    break;
                case MODE_FTP:
                    throw new NotImplementedException();
                case MODE_FILESYSTEM:
                    response = HandleResponseFileSystem(mode, source, stream);
                    break;
                default:
                    throw new NotImplementedException();
            }

            return response;
        }

        /// <summary>
        /// Torna una RouteResolverResponse relativa alla risposta del server
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="signed"></param>
        /// <param name="urlCallback"></param>
        /// <returns></returns>
        public static RouteResolverResponse HandleResponse(int mode, Dictionary<string, byte[]> signed, string urlCallback)
        {
            // Several-document overload with the same dispatch; signed holds the contents keyed by
            // source.
            RouteResolverResponse response = null;

            switch (mode)
            {
                case MODE_HTTP:
                    response = HandleResponseMultipleFileSignHttp(mode, signed, urlCallback);
                    break;
                case MODE_FTP:
                    throw new NotImplementedException();
                case MODE_FILESYSTEM:
                    response = HandleResponseFileSystem(mode, signed);
                    break;
                default:
                    throw new NotImplementedException();
            }

            return response;
        }

        #endregion

        #region Private
        
        /// <summary>
        /// Posts all signed documents in one multipart/form-data body, one part per entry, and
        /// returns the callback server's reply as a JSON string with status 200. The dictionary
        /// keys are not sent: each part's field name and filename are a random number from 1 to 999
        /// plus the current time as HHmmss, e.g. 42_153012.
        /// </summary>
        private static RouteResolverResponse HandleResponseMultipleFileSignHttp(int mode, Dictionary<string, byte[]> signed, string urlCallback)
        {
            string url = "";
            if (NetworkManager.isACorrectURL(urlCallback))
            {
                url = urlCallback;
            }
            else
            {
                url = ConfigurationManager.AppSettings["RemoteHost"] + urlCallback;
            }

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);

            string boundary = "----------------------------" + DateTime.Now.Ticks.ToString("x");
            request.Method = "POST";
            request.ContentType = "multipart/form-data; boundary=" + boundary;
            request.KeepAlive = true;
            request.Credentials = System.Net.CredentialCache.DefaultCredentials;

            Stream memStream = new System.IO.MemoryStream();
            var boundarybytes = System.Text.Encoding.ASCII.GetBytes("\r\n--" + boundary + "\r\n");
            var endboundarybytes = System.Text.Encoding.ASCII.GetBytes("\r\n--" + boundary + "--");
            string headerTemplate =
                "Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\n" +
                "Content-Type: application/octet-stream\r\n\r\n";



            Random random = new Random();
            System.IO.MemoryStream file = null;
            // Each part starts with CRLF, the boundary and CRLF, which also ends the previous
            // part's bytes; boundaries are written as ASCII, headers as UTF-8.
            foreach (var s in signed)
            {
                string fn = random.Next(1, 1000).ToString() + "_" + String.Format("{0:HHmmss}", DateTime.Now);

                memStream.Write(boundarybytes, 0, boundarybytes.Length);
                string header = string.Format(headerTemplate, fn, fn);
                var headerbytes = System.Text.Encoding.UTF8.GetBytes(header);
                memStream.Write(headerbytes, 0, headerbytes.Length);
                file = new System.IO.MemoryStream(s.Value);

                byte[] buffer = new byte[1024];

                int bytesRead = 0;
                // Copies the content into the request buffer in 1024-byte chunks.
                while ((bytesRead = file.Read(buffer, 0, buffer.Length)) != 0)
                {
                    memStream.Write(buffer, 0, bytesRead);
                }

                file = null;
            }


            // The closing boundary ends with -- and has no trailing CRLF.
            memStream.Write(endboundarybytes, 0, endboundarybytes.Length);
            request.ContentLength = memStream.Length;

            using (Stream s = request.GetRequestStream())
            {
                // Rewinds the buffer and copies it out whole, so the bytes written match the
                // ContentLength set above.
                memStream.Position = 0;
                byte[] tempBuffer = new byte[memStream.Length];
                memStream.Read(tempBuffer, 0, tempBuffer.Length);
                memStream.Close();
                s.Write(tempBuffer, 0, tempBuffer.Length);
            }
            // There is no try/catch here, so network errors keep their original exception type.
            String responseFull = new StreamReader(request.GetResponse().GetResponseStream()).ReadToEnd();

            RouteResolverResponse responseToApp = new RouteResolverResponse();
            responseToApp.Status = 200;
            responseToApp.Message = JsonConvert.SerializeObject(responseFull);
            return responseToApp;
        }

        /// <summary>
        /// Torna una RouteResolverResponse per il canale HTTP
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="source"></param>
        /// <param name="signed"></param>
        /// <returns></returns>
        private static RouteResolverResponse HandleResponseHttp(int mode, string source, byte[] signed, string urlCallback)
        {
            // Posts one multipart body with a fixed descrizione text field and the signed bytes as
            // the attachment field, named by a random number from 1 to 999 plus HHmmss.
            try
            {
                string url = "";
                if (NetworkManager.isACorrectURL(urlCallback))
                {
                    url = urlCallback;
                }
                else
                {
                    url = ConfigurationManager.AppSettings["RemoteHost"] + urlCallback;
                }

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                string boundary = "----------------------------" + DateTime.Now.Ticks.ToString("x");
                string filename = new Random().Next(1, 1000).ToString() + "_" + String.Format("{0:HHmmss}", DateTime.Now);

                request.Method = "POST";
                request.ContentType = "multipart/form-data; boundary=" + boundary;
                request.KeepAlive = true;
                request.Credentials = System.Net.CredentialCache.DefaultCredentials;

                MemoryStream memStream = new System.IO.MemoryStream();
                StreamWriter writer = new System.IO.StreamWriter(memStream);
                writer.Write("\r\n--" + boundary + "\r\n");
                writer.Write("Content-Disposition: form-data; name=\"{0}\"\r\n\r\n{1}", "descrizione", "p7m firmato digitalmente tramite smartcard");
                writer.Write("\r\n--" + boundary + "\r\n");
                writer.Write("Content-Disposition: form-data;name=\"{0}\";filename=\"{1}\"\r\nContent-Type: {2}\r\n\r\n",
                                    "attachment", filename, "application/octet-stream");
                // The flush must come before the signed bytes are written directly to memStream,
                // so the buffered header text lands first.
                writer.Flush();

                memStream.Write(signed, 0, signed.Length);
                writer.Write("\r\n--" + boundary + "--\r\n");
                writer.Flush();

                request.ContentLength = memStream.Length;

                using (Stream s = request.GetRequestStream())
                {
                    memStream.WriteTo(s);
                }
                memStream.Close();

                String responseFull = new StreamReader(request.GetResponse().GetResponseStream()).ReadToEnd();

                RouteResolverResponse responseToApp = new RouteResolverResponse();
                responseToApp.Status = 200;
                responseToApp.Message = JsonConvert.SerializeObject(responseFull);
                return responseToApp;
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Writes the signed bytes beside the source under the name from PrepareFilename and
        /// returns that path serialized as a JSON string.
        /// </summary>
        private static RouteResolverResponse HandleResponseFileSystem(int mode, string source, byte[] signed)
        {
            try
            {
                RouteResolverResponse response = new RouteResolverResponse();
                string path = PrepareFilename(source);

                // Salvataggio byte array
                File.WriteAllBytes(path, signed);

                response.Status = 200;
                response.Message = JsonConvert.SerializeObject(path);

                return response;
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Writes each signed entry and returns the written paths joined by semicolons, e.g. keys
        /// a.pdf and b.pdf.p7m give a.pdf.p7m;b.pdf; an empty dictionary gives an empty string. If
        /// a write fails, the loop stops with the earlier files already written.
        /// </summary>
        private static RouteResolverResponse HandleResponseFileSystem(int mode, Dictionary<string, byte[]> signed)
        {
            try
            {
                RouteResolverResponse response = new RouteResolverResponse();
                string listSigned = String.Empty;
                string path = String.Empty;

                foreach (var s in signed)
                {
                    path = PrepareFilename(s.Key);

                    // Salvataggio byte array
                    File.WriteAllBytes(path, s.Value);

                    // The assignment appends a semicolon to path and adds it to the list; the
                    // trailing semicolon is removed after the loop.
                    listSigned += (path = path + ";");
                }
                if (listSigned.EndsWith(";"))
                {
                    listSigned = listSigned.Substring(0, listSigned.Length - 1);
                }

                response.Status = 200;
                response.Message = JsonConvert.SerializeObject(listSigned);

                return response;
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Toggles the p7m name. A decoded name ending in p7m, in any case, loses its last four
        /// characters, e.g. doc.pdf.P7M becomes doc.pdf. Any other name gets .p7m appended, e.g.
        /// doc.pdf becomes doc.pdf.p7m.
        /// </summary>
        private static string PrepareFilename(string source)
        {
            string filename = HttpUtility.UrlDecode(source);

            if (filename.ToLower().EndsWith("p7m"))
            {
                filename = filename.Substring(0, filename.Length - 4);
            }
            else
            {
                filename = filename + ".p7m";
            }

            return filename;
        }

        #endregion
    }
}
