/*
 * Reads the local file named by the "path" query parameter and uploads it as a single-part
 * multipart/form-data POST to a fixed local HTTP endpoint. The content length is computed up front
 * from the framing bytes and the file size, and the body is streamed in that order: boundary, part
 * header, file bytes, trailer. A 200 reply's body is returned as a JSON string. Any other status
 * that reaches this code is logged and rethrown as ApplicationException.
 */
using System;
using System.Net;
using System.Windows.Forms;
using System.IO;
using Newtonsoft.Json;
using SmartAgentCommonCore;
using SmartAgentCommon;
using SmartAgentUtils = SmartAgentCommon.SmartAgentUtils;

namespace SmartAgent
{
    class FotoRouteResolver : BaseRouteResolver, IRouteResolver
    {
        public RouteResolverResponse SendResponse(ISmartAgent agent, HttpListenerContext context)
        {
            String responseString = String.Empty;          
            string filePath = context.Request.QueryString.Get("path");
            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create("http://localhost:8080/TestPF/services/saveFile");

            // The boundary ends with the current tick count in hex; for example, ticks 255 give a
            // suffix of "ff".
            String boundary = "----------------------------" + DateTime.Now.Ticks.ToString("x");
            // With write buffering off, ContentLength must be set before GetRequestStream, and the
            // bytes written must match it exactly.
            request.AllowWriteStreamBuffering = false;
            request.Method = "POST";
            request.ContentType = "multipart/form-data; boundary=" + boundary;
            System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
            // The leading CRLF before the first boundary is counted in the length below like every
            // other framing byte.
            byte[] boundaryBytes = encoding.GetBytes("\r\n--" + boundary + "\r\n");
            byte[] trailer = encoding.GetBytes("\r\n--" + boundary + "--\r\n");
            byte[] fileHeaderBytes = encoding.GetBytes(string.Format("Content-Disposition: form-data;" +
                "name=\"{0}\"; filename=\"{1}\"\r\nContent-Type: {2}\r\n\r\n",
                "attachment", Path.GetFileName(filePath),
                "application/octet-stream"));
            FileInfo fil = new FileInfo(filePath);
            // For example, a 1000-byte file gives 1000 plus the byte counts of the opening
            // boundary, the part header and the trailer.
            long contentLength = boundaryBytes.Length + trailer.Length + fileHeaderBytes.Length + fil.Length;
            request.ContentLength = contentLength;
            using (Stream requestStream = request.GetRequestStream())
            {
                requestStream.Write(boundaryBytes, 0, boundaryBytes.Length);
                requestStream.Write(fileHeaderBytes, 0, fileHeaderBytes.Length);
                using (FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    #region Send File Stream
                    // The file is copied in 1 KB chunks. Only bytesRead bytes are written, so a
                    // short final chunk sends no stale buffer data.
                    byte[] buffer = new Byte[1024];
                    int bytesRead = 0;
                    while ((bytesRead = fileStream.Read(buffer, 0, buffer.Length)) != 0)
                    {
                        requestStream.Write(buffer, 0, bytesRead);
                    }
                    fileStream.Close();
                    #endregion
                }
                // The trailer's closing "--" marks the end of the multipart body.
                requestStream.Write(trailer, 0, trailer.Length);
            }
            // GetResponse throws WebException for 4xx and 5xx replies, so the else branch below
            // sees only other non-200 statuses.
            using (WebResponse resp = request.GetResponse())
            {
                using (HttpWebResponse response = (HttpWebResponse)resp)
                {
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        using (Stream responseStream = response.GetResponseStream())
                        {
                            using (StreamReader reader = new StreamReader(responseStream))
                            {
                                responseString = reader.ReadToEnd();
                            }
                        }
                    }
                    else
                    {
                        SmartAgentUtils.Instance.WriteLog("ERROR: " + response.StatusCode.ToString() + " - " + response.StatusDescription, agent.LogType);
                        string message = string.Format("POST failed. Received HTTP {0}", response.StatusCode);
                        throw new ApplicationException(message);
                    }
                }
            }
            
            var responseObject = new RouteResolverResponse();
            // A failed upload throws before this point, so the status set here is only ever 200.
            responseObject.Status = 200;            
            // Serializing a string gives a quoted JSON literal; for example, a body of ok becomes
            // "ok" with the quotes included.
            responseObject.Message = JsonConvert.SerializeObject(responseString);
            return responseObject;
        }
    }
}
