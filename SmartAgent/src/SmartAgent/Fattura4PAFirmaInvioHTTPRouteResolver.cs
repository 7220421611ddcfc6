/*
 * Signs one file or a ';'-separated list of files through PKNETUtils and posts the result to a
 * remote HTTP endpoint with RestSharp. A single file is sent as its signed bytes; several files
 * are signed as a set and packed into an in-memory ZIP. The payload travels Base64-encoded in the
 * form field file, with its name in nomeFile. The raw bytes of the server's reply come back
 * Base64-encoded and JSON-serialized with status 200. Missing required parameters and caught
 * exceptions give status 500, and save_p7m=1 also keeps the signed result on disk.
 */
using Ionic.Zip;
using Newtonsoft.Json;
using RestSharp;
using SmartAgentCommon;
using SmartAgentCommonCore;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace SmartAgent
{
    public class Fattura4PAFirmaInvioHTTPRouteResolver : BaseRouteResolver, IRouteResolver
    {
        // PARAMETRI IN INPUT DEL SERVIZIO
        private const String PARAMETRO_PATH = "path";
        private const String PARAMETRO_FILENAME = "filename";
        private const String PARAMETRO_SERVER_URL = "server_url";
        private const String PARAMETRO_SERVER_PATH = "server_path";
        private const String PARAMETRO_MULTIPLE = "multiple";
        private const String PARAMETRO_EXCLUDESIGN = "excludesign";
        private const String PARAMETRO_SAVE_P7M = "save_p7m";
        private const String PARAMETRO_ENCODING = "encoding";
        private const String PARAMETRO_VALID_CRED_FILTER = "filter_valid_cred";

        // SEGNALAZIONI DI ERRORE
        private const String ERR_MSG_PARAMETRO_PATH_MANCANTE = "Parametro PATH mancante";
        private const String ERR_MSG_PARAMETRO_FILENAME_MANCANTE = "Parametro FILENAME mancante";
        private const String ERR_MSG_PARAMETRO_SERVER_URL_MANCANTE = "Parametro SERVER_URL mancante";
        private const String ERR_MSG_PARAMETRO_SERVER_PATH_MANCANTE = "Parametro SERVER_PATH mancante";

        public RouteResolverResponse SendResponse(ISmartAgent agent, HttpListenerContext context)
        {
            // Holds the name of the saved .p7m or of the last ZIP entry; it is not part of the
            // response.
            String nomeFileLog = String.Empty;
            // Name sent to the server in the nomeFile form field.
            String nomeFile = String.Empty;

            // Instantiate routeResolver response
            RouteResolverResponse response = new RouteResolverResponse();

            // Recupero parametri
            String path = context.Request.QueryString.Get(PARAMETRO_PATH);
            String fileName = context.Request.QueryString.Get(PARAMETRO_FILENAME);                  // Separatore: ;
            String serverUrl = context.Request.QueryString.Get(PARAMETRO_SERVER_URL);               // Parametro OBBLIGATORIO
            String serverPath = context.Request.QueryString.Get(PARAMETRO_SERVER_PATH);             // Parametro OBBLIGATORIO

            // The first empty required parameter stops the request with status 500 and its message
            // as a JSON string.
            if (String.IsNullOrEmpty(path))
            {
                response.Status = 500;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_PATH_MANCANTE);
                return response;
            }
            else if (String.IsNullOrEmpty(fileName))
            {
                response.Status = 500;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_FILENAME_MANCANTE);
                return response;
            }
            else if (String.IsNullOrEmpty(serverUrl))
            {
                response.Status = 500;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_SERVER_URL_MANCANTE);
                return response;
            }
            else if (String.IsNullOrEmpty(serverPath))
            {
                response.Status = 500;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_SERVER_PATH_MANCANTE);
                return response;
            }

            // Parametri FACOLTATIVI
            int multipleParameter;                                                                  // Parametro opzionale
            // 0, also when absent or non-numeric, selects the single-file branch; any other value
            // splits filename on ';' and builds a ZIP.
            if (!Int32.TryParse(context.Request.QueryString.Get(PARAMETRO_MULTIPLE), out multipleParameter))
            {
                multipleParameter = 0;
            }

            int excludeSignParameter;                                                               // Parametro opzionale
            if (!Int32.TryParse(context.Request.QueryString.Get(PARAMETRO_EXCLUDESIGN), out excludeSignParameter))
            {
                excludeSignParameter = 0;
            }

            int savep7mParameter;                                                                   // Parametro opzionale
            // Takes effect only when exactly 1 and signing is not excluded.
            if (!Int32.TryParse(context.Request.QueryString.Get(PARAMETRO_SAVE_P7M), out savep7mParameter))
            {
                savep7mParameter = 0;
            }

            int signModeParameter;                                                                  // Parametro opzionale
            if (!Int32.TryParse(context.Request.QueryString.Get("sign_mode"), out signModeParameter))
            {
                signModeParameter = 0;
            }

            int encodingParameter;                                                                  // Parametro opzionale
            if (!Int32.TryParse(context.Request.QueryString.Get(PARAMETRO_ENCODING), out encodingParameter))
            {
                encodingParameter = 0;
            }

            int validCredParameter;                                                                 // Parametro opzionale
            if (!Int32.TryParse(context.Request.QueryString.Get(PARAMETRO_VALID_CRED_FILTER), out validCredParameter))
            {
                validCredParameter = 0;
            }

            Console.WriteLine("*** PARAMETRI ***");
            Console.WriteLine("path        -> " + path);
            Console.WriteLine("fileName    -> " + fileName);
            Console.WriteLine("serverUrl   -> " + serverUrl);
            Console.WriteLine("serverPath  -> " + serverPath);
            Console.WriteLine();
            Console.WriteLine("multiple    -> " + multipleParameter.ToString());
            Console.WriteLine("excludeSign -> " + excludeSignParameter.ToString());
            Console.WriteLine("savep7m     -> " + savep7mParameter.ToString());
            Console.WriteLine("signMode    -> " + signModeParameter.ToString());
            Console.WriteLine("encoding         -> " + encodingParameter.ToString());
            Console.WriteLine("validCredFilter  -> " + validCredParameter.ToString());
            Console.WriteLine("*****************");

            // Firma e invio
            try
            {
                // Aggiunta dello / finale alla path se non è presente
                if (!path.EndsWith(Path.DirectorySeparatorChar.ToString()))
                    path = path + Path.DirectorySeparatorChar.ToString();

                byte[] payload = null;

                // ------------ SBIANCA DATA SMARTAGENT - 2023-02-20
                DateTime date;
                date = DateTime.Now;
                // Two hours before the current local time; it is passed only to the single-file
                // sign overload, while the multiple-file call is made without it.
                DateTime dateImpostata = date.Subtract(new TimeSpan(2, 0, 0));
                // ------------ SBIANCA DATA SMARTAGENT - 2023-02-20

                // Firma mediante smartagent
                if (multipleParameter == 0)
                {
                    byte[] fileBytes = SmartCardHelper.GetStream(2, path + fileName);
                    Console.WriteLine(" *** SIGN (single) ...");
                    // ------------ SBIANCA DATA SMARTAGENT - 2023-02-20
                    payload = (excludeSignParameter == 0) ? PKNETUtils.sign(fileBytes, signModeParameter, encodingParameter, dateImpostata, validCredParameter) : fileBytes;
                    Console.WriteLine(" *** SIGNED!");
                    if (1 == savep7mParameter && excludeSignParameter == 0)
                    {
                        // Example: fattura.xml in C:\in\ is saved as C:\in\fattura.xml.p7m; a name
                        // already ending in .p7m is overwritten in place with the signed bytes.
                        nomeFileLog = fileName.EndsWith(".p7m") ? path + fileName : path + fileName + ".p7m";
                        File.WriteAllBytes(nomeFileLog, payload);
                    }
                }
                else
                {
                    String streamsKey = "";
                    String[] files = fileName.Split(';');
                    foreach(String file in files)
                        streamsKey += path + file + ";";

                    // Richiesta
                    Dictionary<String, byte[]> inputStreams = SmartCardHelper.GetStreams(2, streamsKey.Substring(0, streamsKey.Length - 1));
                    Console.WriteLine(" *** SIGN (multiple) ...");
                    // Without signing, the original streams are passed through, but they are still
                    // zipped below.
                    Dictionary<String, byte[]> signedStreams = (excludeSignParameter == 0) ? PKNETUtils.sign(inputStreams, signModeParameter, encodingParameter, validCredParameter) : inputStreams;
                    Console.WriteLine(" *** SIGNED!");
                    MemoryStream outputStream = new MemoryStream(); 
                    ZipFile zip = new ZipFile();
                    foreach (KeyValuePair<string, byte[]> entry in signedStreams)
                    {
                        // Each entry takes the file name of its key with .p7m appended unless
                        // already present, whether or not it was signed.
                        nomeFileLog = (entry.Key.EndsWith(".p7m")) ? Path.GetFileName(entry.Key) : Path.GetFileName(entry.Key) + ".p7m";
                        zip.AddEntry(nomeFileLog, entry.Value);
                    }

                    // The ZIP exists only in memory, and payload becomes the archive's bytes.
                    zip.Save(outputStream);
                    payload = outputStream.ToArray();
                    if (1 == savep7mParameter && excludeSignParameter == 0)
                        File.WriteAllBytes(path + files[0].Substring(0, files[0].Length - 4) + ".zip", payload);

                    // From here fileName names the ZIP, and that is the name sent to the server.
                    fileName = files[0].Substring(0, files[0].Length - 4) + ".zip";
                }

                // -----------------------
                // ---------------- HTTP
                // -----------------------
                RestClient httpClient = new RestClient(serverUrl);

                var request = new RestRequest(serverPath, Method.POST);
                if (multipleParameter == 0)
                {
                    // In the single-file branch the name always gets .p7m, even when excludesign
                    // sent the unsigned bytes.
                    nomeFile = fileName.EndsWith(".p7m") ? fileName : fileName + ".p7m";
                }
                else
                {
                    nomeFile = fileName;
                }
                request.AddParameter("nomeFile", nomeFile, ParameterType.GetOrPost);
                // Both fields go as form parameters of the POST, the file content as a Base64
                // string.
                request.AddParameter("file", Convert.ToBase64String(payload), ParameterType.GetOrPost);
                var responseHTTP = (RestResponse)httpClient.Execute(request);
                // Status 200 is set whatever HTTP status the server returned; if RawBytes is null,
                // Convert.ToBase64String throws and the catch reports 500.
                byte[] responseBuffer = responseHTTP.RawBytes;
                response.Status = 200;
                response.Message = JsonConvert.SerializeObject(Convert.ToBase64String(responseBuffer));
            }
            catch (Exception ex)
            {
                Console.WriteLine("*** ERRORE: " + ex.Message);
                response.Status = 500;
                response.Message = JsonConvert.SerializeObject(ex.Message);
            }

            return response;
        }
    }
}
