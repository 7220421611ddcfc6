/*
 * Returns the hash of a local file as an upper-case hexadecimal string. SendResponse checks the
 * path and algorithm parameters, then calculateHash streams the file through SHA-256 or SHA-1. An
 * algorithm name other than those two yields an empty string, which SendResponse turns into a 500
 * with the hash error message. Errors opening the file are not caught and reach the caller.
 */
using System;
using System.Net;
using SmartAgentCommon;
using SmartAgentCommonCore;
using System.Security.Cryptography;
using System.IO;

namespace SmartAgent
{
    public class CalculateHashRouteResolver : BaseRouteResolver, IRouteResolver
    {
        // Costanti per i nomi dei parametri
        private const String PARAMETRO_PATH = @"path";
        /// <summary>
        /// This parameter selects the hash algorithm and must be exactly "SHA-256" or "SHA-1",
        /// matched case-sensitively.
        /// </summary>
        private const String PARAMETRO_ENCODING = @"encoding";

        // Costanti per i messaggi di errore
        private const String ERR_MSG_PARAMETRO_PATH_MANCANTE = @"Parametro Path mancante";
        private const String ERR_MSG_PARAMETRO_ENCODING_MANCANTE = @"Parametro Encoding mancante";
        private const String ERR_MSG_ERRORE_CALCOLO_HASH = @"Errore nel calcolo dell'hash";

        #region Implementazione IRouteResolver

        public RouteResolverResponse SendResponse(ISmartAgent agent, HttpListenerContext context)
        {
            //Istanzio la risposta
            RouteResolverResponse response = new RouteResolverResponse();

            #region Recupero parametri

            String path = context.Request.QueryString.Get(PARAMETRO_PATH);
            String encoding = context.Request.QueryString.Get(PARAMETRO_ENCODING);

            #endregion

            #region Validazione dei parametri

            if (String.IsNullOrEmpty(path))
            {
                response.Status = 500;
                response.Message = Newtonsoft.Json.JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_PATH_MANCANTE);
                return response;
            }

            if (String.IsNullOrEmpty(encoding))
            {
                response.Status = 500;
                response.Message = Newtonsoft.Json.JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_ENCODING_MANCANTE);
                return response;
            }

            #endregion

            #region Calcolo hash

            String result = this.calculateHash(path, encoding);

            // An empty result means the algorithm was not recognised, since calculateHash returns
            // String.Empty only in that case.
            if (!String.IsNullOrEmpty(result))
            {
                response.Status = 200;
                response.Message = Newtonsoft.Json.JsonConvert.SerializeObject(result);
            }
            else
            {
                response.Status = 500;
                response.Message = Newtonsoft.Json.JsonConvert.SerializeObject(ERR_MSG_ERRORE_CALCOLO_HASH);
            }

            #endregion

            return response;
        }

        /// <summary>
        /// Metodo che calcola e ritorna l'impronta del file di path passato, utilizzando l'encoding passato
        /// </summary>
        /// <param name="path"></param>
        /// <param name="encoding"></param>
        /// <returns></returns>
        private String calculateHash(String path, String encoding)
        {
            //Istanzio il risultato
            String result = String.Empty;

            // hashValue stays null unless one of the two supported names matched, which is how an
            // unknown algorithm is detected below.
            Byte[] hashValue = null;

            //Istanzio l'oggetto stream per l'apertura del file
            FileStream fileStream = System.IO.File.OpenRead(path);

            //Istanzio l'oggetto per il calcolo dell'impronta
            if (encoding.Equals("SHA-256"))
            {
                SHA256Managed sha256 = new SHA256Managed();

                //Restituisco il valore calcolato
                hashValue = sha256.ComputeHash(fileStream);
            }
            else if (encoding.Equals("SHA-1"))
            {
                SHA1Managed sha1 = new SHA1Managed();

                //Restituisco il valore calcolato
                hashValue = sha1.ComputeHash(fileStream);
            }

            // The stream is closed before the null check so that the unknown-algorithm path does
            // not leave the file open.
            fileStream.Close();

            if (hashValue == null)
            {
                return result;
            }

            // BitConverter.ToString gives pairs like "3A-F0-..."; removing the hyphens leaves 64
            // upper-case hex characters for SHA-256 and 40 for SHA-1.
            result = BitConverter.ToString(hashValue).Replace("-", String.Empty);

            return result;
        }

        #endregion
    }
}
