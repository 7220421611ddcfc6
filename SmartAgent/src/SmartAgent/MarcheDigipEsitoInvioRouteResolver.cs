/*
 * Handles an HTTP request by reading five query-string parameters, downloading a signed document
 * from a remote endpoint with network credentials, and saving its extracted content as an XML file
 * on disk. SendResponse checks the parameters and passes them to callWS. callWS writes the
 * downloaded bytes to a temporary .p7m file, extracts the content through P7MUTils, deletes the
 * .p7m file and renames the result with an .xml suffix. The reply is status 200 with the saved
 * file path, or status 500 with a message; both are JSON-serialized as strings.
 */
using System;
using System.IO;
using System.Net;
using SmartAgentCommon;

namespace SmartAgent
{
    public class MarcheDigipEsitoInvioRouteResolver : BaseRouteResolver, IRouteResolver
    {

        private const string PARAMETRO_ENDPOINT = "endpoint";
        private const string PARAMETRO_USER = "user";
        private const string PARAMETRO_PASSWORD = "password";
        private const string PARAMETRO_UUID = "uuid";
        private const string PARAMETRO_PATH = "path";

        private const string ERR_MSG_WS = "Errore su ws";
        private const string ERR_MSG_PARAMETRO_ENDPOINT_MANCANTE = "Parametro endpoint mancante";
        private const string ERR_MSG_PARAMETRO_USER_MANCANTE = "Parametro user mancante";
        private const string ERR_MSG_PARAMETRO_PASSWORD_MANCANTE = "Parametro password mancante";
        private const string ERR_MSG_PARAMETRO_UUID_MANCANTE = "Parametro uuid mancante";
        private const string ERR_MSG_PARAMETRO_PATH_MANCANTE = "Parametro path mancante";
        
        public RouteResolverResponse SendResponse(SmartAgentCommonCore.ISmartAgent agent, HttpListenerContext context)
        {
            RouteResolverResponse resp = new RouteResolverResponse();

            string response = "";

            string endpoint = context.Request.QueryString.Get(PARAMETRO_ENDPOINT);
            string user = context.Request.QueryString.Get(PARAMETRO_USER);
            string password = context.Request.QueryString.Get(PARAMETRO_PASSWORD);
            string uuid = context.Request.QueryString.Get(PARAMETRO_UUID);
            string path = context.Request.QueryString.Get(PARAMETRO_PATH);
            
            // Parameters are checked in this order, and the first one that is missing or empty
            // ends the request with status 500, so only one error is reported at a time.
            if (String.IsNullOrEmpty(endpoint))
            {
                resp.Status = 500;
                resp.Message = Newtonsoft.Json.JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_ENDPOINT_MANCANTE);
                return resp;
            }
            
            if (String.IsNullOrEmpty(user))
            {
                resp.Status = 500;
                resp.Message = Newtonsoft.Json.JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_USER_MANCANTE);
                return resp;
            }
            
            if (String.IsNullOrEmpty(password))
            {
                resp.Status = 500;
                resp.Message = Newtonsoft.Json.JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_PASSWORD_MANCANTE);
                return resp;
            }

            if (String.IsNullOrEmpty(uuid))
            {
                resp.Status = 500;
                resp.Message = Newtonsoft.Json.JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_UUID_MANCANTE);
                return resp;
            }

            if (String.IsNullOrEmpty(path))
            {
                resp.Status = 500;
                resp.Message = Newtonsoft.Json.JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_PATH_MANCANTE);
                return resp;
            }

            try
            {               
                resp.Status = 200;
                // The path from callWS is serialized as a JSON string. When the download returned
                // no bytes, that path is empty, so the reply is status 200 with an empty string.
                resp.Message = Newtonsoft.Json.JsonConvert.SerializeObject(callWS(endpoint, user, password, uuid, path));
            }
            catch(Exception e)
            {             
                // An exception from the download, the file operations or the extraction becomes a
                // 500 reply that carries the exception message.
                resp.Status = 500;
                resp.Message = Newtonsoft.Json.JsonConvert.SerializeObject("Errore su ws : " + e.Message);
            }

            return resp;
        }

        private string callWS(string endpoint, string user, string password, string uuid, string path)
        {
            byte[] response;
            string filePath = string.Empty;            
            // The uuid is appended as is, so an endpoint E and a uuid U give the address E?UUID=U.
            string url = endpoint + "?UUID=" + uuid;
            WebClient myWebClient = new WebClient();
            myWebClient.Credentials = new NetworkCredential(user, password);

            response = myWebClient.DownloadData(url);

            if (response != null && response.Length > 0)
            {
                // The download is stored beside the given path with .p7m appended, so path esito
                // becomes esito.p7m. That file is removed again once its content has been
                // extracted.
                string p7FilePath = path + ".p7m";
                if (File.Exists(p7FilePath))
                {
                    File.Delete(p7FilePath);
                }

                File.WriteAllBytes(p7FilePath, response);
                filePath = P7MUTils.extractFileFromP7m(p7FilePath);
                File.Delete(p7FilePath);

                // File.Move throws when the target already exists, so any earlier result is
                // deleted first. For example, an extracted file F ends up as F.xml and replaces a
                // previous F.xml.
                if (File.Exists(filePath + ".xml"))
                {
                    File.Delete(filePath + ".xml");
                }

                File.Move(filePath, filePath + ".xml");
                filePath += ".xml";
            }

            return filePath;
        }
    }
}
