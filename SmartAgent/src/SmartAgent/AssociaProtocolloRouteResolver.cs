/*
 * Uploads a fixed local image as a protocol attachment by building a multipart/form-data POST by
 * hand. The body holds four text fields with constant values, then the file part, all buffered in
 * a MemoryStream so the exact Content-Length is known before sending. Nothing from the incoming
 * request is read. No exception is caught here, so a missing file or a failed call propagates to
 * the caller. The remote body is returned as a JSON string with status 200.
 */
using System;
using System.Net;
using System.IO;
using SmartAgentCommon;
using SmartAgentCommonCore;

namespace SmartAgent
{
    public class AssociaProtocolloRouteResolver : BaseRouteResolver, IRouteResolver
    {
        #region Implementazione IRouteResolver

        public RouteResolverResponse SendResponse(ISmartAgent agent, HttpListenerContext context)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create("http://localhost:8080/TestPF/services/salvaAllegatoProtocollo");

            // The boundary embeds the current tick count in hex so that it is unlikely to occur
            // inside the file bytes.
            String boundary = "----------------------------" + DateTime.Now.Ticks.ToString("x");

            String file = @"C:\temp\scanned.jpg";

            request.Method = "POST";
            request.ContentType = "multipart/form-data; boundary=" + boundary;
            request.KeepAlive = true;
            request.Credentials = System.Net.CredentialCache.DefaultCredentials;

            MemoryStream stream = new MemoryStream();
            StreamWriter writer = new StreamWriter(stream);

            writer.Write("\r\n--" + boundary + "\r\n");
            writer.Write("Content-Disposition: form-data; name=\"{0}\"\r\n\r\n{1}", "descrizione", "Immagine da allegare ad un protocollo");

            writer.Write("\r\n--" + boundary + "\r\n");
            writer.Write("Content-Disposition: form-data; name=\"{0}\"\r\n\r\n{1}", "idProtocollo", "321654987");

            writer.Write("\r\n--" + boundary + "\r\n");
            writer.Write("Content-Disposition: form-data; name=\"{0}\"\r\n\r\n{1}", "fileName", Path.GetFileName(file));

            writer.Write("\r\n--" + boundary + "\r\n");
            writer.Write("Content-Disposition: form-data; name=\"{0}\"\r\n\r\n{1}", "numeroPagine", "2");

            writer.Write("\r\n--" + boundary + "\r\n");
            writer.Write("Content-Disposition: form-data;" + "name=\"{0}\";" + "filename=\"{1}\"\r\nContent-Type: {2}\r\n\r\n",
                "attachment", Path.GetFileName(file), "application/octet-stream");

            // Flush pushes the buffered header text into the MemoryStream before the file bytes
            // are written to it directly; without it, the headers would land after the file
            // content.
            writer.Flush();

            FileStream fileStream = new FileStream(file, FileMode.Open, FileAccess.Read);
            byte[] buffer = new byte[1024];
            int read = 0;
            while ((read = fileStream.Read(buffer, 0, buffer.Length)) != 0)
            {
                stream.Write(buffer, 0, read);
            }
            fileStream.Close();

            // The closing delimiter ends with an extra "--" to mark the last part.
            writer.Write("\r\n--" + boundary + "--\r\n");
            writer.Flush();

            // ContentLength must be set before GetRequestStream, which is why the whole body is
            // built first.
            request.ContentLength = stream.Length;

            using (Stream requestStream = request.GetRequestStream())
            {
                stream.WriteTo(requestStream);
            }

            stream.Close();

            // GetResponse throws a WebException on a non-success HTTP status, so the lines below
            // only see successful replies.
            System.Net.WebResponse response = request.GetResponse();
            System.IO.StreamReader resStreamRead = new System.IO.StreamReader(response.GetResponseStream());
            String responseString = resStreamRead.ReadToEnd();

            RouteResolverResponse resolverResponse = new RouteResolverResponse();

            resolverResponse.Status = 200;
            resolverResponse.Message = Newtonsoft.Json.JsonConvert.SerializeObject(responseString);

            return resolverResponse;
        }

        #endregion
    }
}
