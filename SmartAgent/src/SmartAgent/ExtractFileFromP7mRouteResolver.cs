/*
 * Answers an HTTP request with the name of the file extracted from a signed p7m envelope. The
 * envelope path comes from the "pathp7m" query value and is passed to P7MUTils.extractFileFromP7m.
 * The result, or an error message, goes back as a JSON-encoded string.
 */
using SmartAgentCommon;
using System;
using System.Net;
using Newtonsoft.Json;

namespace SmartAgent
{
    public class ExtractFileFromP7mRouteResolver : BaseRouteResolver, IRouteResolver
    {
        private const string PARAMETRO_PATHP7M = "pathp7m";

        private const string ERR_MSG_PARAMETRO_PATHP7M_MANCANTE = "Parametro PATHP7M mancante";
                
        #region IRouteResolver Members

        public RouteResolverResponse SendResponse(SmartAgentCommonCore.ISmartAgent agent, HttpListenerContext context)
        {
            string responseStatus = string.Empty;

            RouteResolverResponse response = new RouteResolverResponse();
            string pathp7m = context.Request.QueryString.Get(PARAMETRO_PATHP7M);

            // A missing or empty parameter stops the request before any file is touched, with
            // status 500.
            if (string.IsNullOrEmpty(pathp7m))
            {
                response.Status = 500;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_PATHP7M_MANCANTE);
                return response;
            }

            Console.WriteLine("*** PARAMETRI ***");
            Console.WriteLine("pathp7m     -> " + pathp7m);
            Console.WriteLine("*****************");
           
            try
            {
                // Any exception from the extraction, such as an unreadable or absent file, falls
                // to the catch below and becomes a 500 carrying the exception message.
                string nomeFileEstratto = SmartAgentCommon.P7MUTils.extractFileFromP7m(pathp7m);

                // Restituisco il nome file a cui è collegato il p7m
                response.Status = 200;
                response.Message = JsonConvert.SerializeObject(nomeFileEstratto);

            }
            catch (Exception ex)
            {
                Console.WriteLine("*** ERRORE: " + ex.Message);
                response.Status = 500;
                response.Message = JsonConvert.SerializeObject(ex.Message);

            }

            return response;
        }

        #endregion
    }
}
