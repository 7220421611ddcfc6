/*
 * Downloads a file from a configured remote host into the user's temp folder and answers with the
 * saved path. SendResponse first checks the two query parameters. It then keeps the target path
 * inside the temp folder and fetches RemoteHost plus url_download with WebClient. Every failure,
 * including a missing parameter, comes back as status 500 with a JSON-serialized message.
 */
using System;
using SmartAgentCommonCore;
using SmartAgentCommon;
using System.Net;
using System.IO;
using System.Configuration;
using Newtonsoft.Json;
using SmartAgentUtils = SmartAgentCommon.SmartAgentUtils;

namespace SmartAgent
{
    public class DownloadFileRouteResolver : BaseRouteResolver, IRouteResolver
    {
        private const string URL_DOWNLOAD = "url_download";
        private const string FILENAME = "filename";

        private const string ERR_MSG_PARAMETRO_URL_DOWNLOAD_MANCANTE = "Parametro url_download mancante";
        private const string ERR_MSG_PARAMETRO_FILENAME_MANCANTE = "Parametro filename mancante";
        private const string ERR_MSG_PARAMETRO_FILENAME_NON_VALIDO = "Parametro filename non valido";


        public RouteResolverResponse SendResponse(ISmartAgent agent, HttpListenerContext context)
        {
            RouteResolverResponse response = new RouteResolverResponse();

            string urlDownload = context.Request.QueryString.Get(URL_DOWNLOAD);
            string filename = context.Request.QueryString.Get(FILENAME);

            if(string.IsNullOrEmpty(urlDownload))
            {
                response.Status = 500;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_URL_DOWNLOAD_MANCANTE);
                return response;
            }
            if (string.IsNullOrEmpty(filename))
            {
                response.Status = 500;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_FILENAME_MANCANTE);
                return response;
            }
            try
            {
                // The temp path is normalized and given a trailing separator so that the prefix
                // test below matches only entries inside it; without the separator, a sibling
                // folder such as Temp2 would pass a check against Temp.
                string tempPath = System.IO.Path.GetFullPath(System.IO.Path.GetTempPath());
                if (!tempPath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                {
                    tempPath += System.IO.Path.DirectorySeparatorChar;
                }
                string dest = System.IO.Path.GetFullPath(System.IO.Path.Combine(tempPath, filename));
                // Rejects a filename that resolves outside the temp folder or to the folder
                // itself. With temp C:\Temp\, "..\a.txt" resolves to C:\a.txt and fails the prefix
                // test, while "." resolves to C:\Temp\ and fails the length test.
                if (!dest.StartsWith(tempPath, StringComparison.OrdinalIgnoreCase) || dest.Length == tempPath.Length)
                {
                    response.Status = 500;
                    response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_FILENAME_NON_VALIDO);
                    return response;
                }
                WebClient client = new WebClient();
                // RemoteHost and url_download are joined as plain strings, so any slash between
                // them must come from one of the two values.
                client.DownloadFile(ConfigurationManager.AppSettings["RemoteHost"] + urlDownload, dest);
                // On success the message is the full resolved local path, JSON-encoded.
                response.Message = JsonConvert.SerializeObject(dest);
                response.Status = 200;

            }
            catch (Exception ex)
            {
                // Exceptions are both logged through the agent's log type and returned to the
                // caller as the message text.
                SmartAgentUtils.Instance.WriteLog("RouteResolverResponse: " + ex.Message, agent.LogType);
                response.Status = 500;
                response.Message = JsonConvert.SerializeObject(ex.Message);
            }

            return response;
        }
    }
}
