/*
 * Converts a PKCS#12 file to PEM by running the openssl executable shipped under the application's
 * base directory. The paths come from the pathp12 and pathpem query values, and the password from
 * the password value. Each of these must be present. Success is judged by the output file rather
 * than by openssl's exit code, and the result is returned as a JSON string.
 */
using RestSharp;
using SmartAgentCommon;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using Newtonsoft.Json;

namespace SmartAgent
{
    public class P12ToPemRouteResolver : BaseRouteResolver, IRouteResolver
    {
        private const string PARAMETRO_PATHP12 = "pathp12";
        private const string PARAMETRO_PATHPEM = "pathpem";
        private const string PARAMETRO_PASSWORD = "password";

        private const string ERR_MSG_PARAMETRO_PATHP12_MANCANTE = "Parametro PATHP12 mancante";
        private const string ERR_MSG_PARAMETRO_PATHPEM_MANCANTE = "Parametro PATHPEM mancante";
        private const string ERR_MSG_PARAMETRO_PASSWORD_MANCANTE = "Parametro PASSWORD mancante";

        private const string OPENSSL_PATH = @"openssl\openssl.exe";
                
        #region IRouteResolver Members

        public RouteResolverResponse SendResponse(SmartAgentCommonCore.ISmartAgent agent, HttpListenerContext context)
        {
            string conversionStatus = string.Empty;

            RouteResolverResponse response = new RouteResolverResponse();
            
            var opensslBin = AppDomain.CurrentDomain.BaseDirectory + OPENSSL_PATH;
            
            string pathp12 = context.Request.QueryString.Get(PARAMETRO_PATHP12);
            string pathpem = context.Request.QueryString.Get(PARAMETRO_PATHPEM);
            // The password is URL-decoded once more after QueryString.Get.
            string password = System.Web.HttpUtility.UrlDecode(context.Request.QueryString.Get(PARAMETRO_PASSWORD));

            // Each missing parameter returns 500 with its own message before any process is
            // started.
            if (string.IsNullOrEmpty(pathp12))
            {
                response.Status = 500;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_PATHP12_MANCANTE);
                return response;
            }

            if (string.IsNullOrEmpty(pathpem))
            {
                response.Status = 500;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_PATHPEM_MANCANTE);
                return response;
            }

            if (string.IsNullOrEmpty(password))
            {
                response.Status = 500;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_PASSWORD_MANCANTE);
                return response;
            }

            Console.WriteLine("*** PARAMETRI ***");
            Console.WriteLine("pathp12     -> " + pathp12);
            Console.WriteLine("pathpem     -> " + pathpem);
            // The password is masked in the console output.
            Console.WriteLine("password    -> ********");
            Console.WriteLine("*****************");


            try
            {
                Console.WriteLine(" *** OPENSSL PKCS12!");

                ProcessStartInfo processStartInfo = new ProcessStartInfo();
                processStartInfo.CreateNoWindow = false;
                processStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                processStartInfo.UseShellExecute = false;
                processStartInfo.FileName = opensslBin;
                // The password is passed through an environment variable read by env:P12_PASSWORD,
                // so it does not appear on the command line. Setting EnvironmentVariables requires
                // UseShellExecute to be false, as it is above.
                processStartInfo.EnvironmentVariables["P12_PASSWORD"] = password;
                // -nodes writes the private key to the PEM file without encryption. Quotes are
                // stripped from the paths so they cannot break out of the quoted arguments.
                String argumentsToOpenssl = "pkcs12 -in \"" + pathp12.Replace("\"", "") + "\" -nodes -out \"" + pathpem.Replace("\"", "") + "\" -passin env:P12_PASSWORD -passout env:P12_PASSWORD";
                processStartInfo.Arguments = argumentsToOpenssl;
                Process process = Process.Start(processStartInfo);
                process.WaitForExit();
                FileInfo fi = new FileInfo(pathpem);
                // An output that is missing or empty counts as failure. The response is still
                // status 200, but with "KO" in place of "OK".
                if (System.IO.File.Exists(pathpem) && fi.Length > 0) {
                    Console.WriteLine(" *** OPENSSL CONVERTED!");
                    conversionStatus = "OK";
                }
                else {
                    Console.WriteLine(" *** OPENSSL ERROR!");
                    conversionStatus = "KO";
                    // Removes a zero-length output so it is not left behind; FileInfo.Delete does
                    // nothing if the file was never created.
                    fi.Delete();
                }

                response.Status = 200;
                response.Message = JsonConvert.SerializeObject(conversionStatus);

            }
            catch (Exception ex)
            {
                // Errors such as a missing openssl executable end up here and return 500 with the
                // exception message.
                Console.WriteLine("*** ERRORE: " + ex.Message);
                response.Status = 500;
                response.Message = JsonConvert.SerializeObject(ex.Message);

            }

            return response;
        }

        #endregion
    }
}
