using System;
using System.Net;
using SmartAgentCommon;
using SmartAgentCommonCore;

namespace SmartAgent
{
    public class AppendFileRouteResolver : BaseRouteResolver, IRouteResolver
    {
        // Costanti per i nomi dei parametri
        private const String PARAMETRO_PATH = @"path";
        private const String PARAMETRO_POSITION = @"position";
        private const String PARAMETRO_TO_APPEND = @"to_append";
        private const String PARAMETRO_ENCODING = @"encoding";

        // Costanti per i messaggi di errore
        private const String ERR_MSG_PARAMETRO_PATH_MANCANTE = @"Parametro path mancante";
        private const String ERR_MSG_PARAMETRO_POSITION_MANCANTE = @"Parametro position mancante";
        private const String ERR_MSG_PARAMETRO_TO_APPEND_MANCANTE = @"Parametro to_append mancante";
        private const String ERR_MSG_PARAMETRO_ENCODING_MANCANTE = @"Parametro encoding mancante";
        private const String ERR_MSG_FILE_NOT_FOUND = @"File non esistente";

        // Dichiaro gli oggetti utilizzati
        private System.IO.FileStream stream = null;
        private System.IO.StreamWriter sw = null;
        private System.IO.StreamReader sr = null;

        #region Implementazione IRouteResolver

        public RouteResolverResponse SendResponse(ISmartAgent agent, HttpListenerContext context)
        {
            // Istanzio la risposta
            RouteResolverResponse response = new RouteResolverResponse();

            #region Recupero parametri

            String path = context.Request.QueryString.Get(PARAMETRO_PATH);
            String position = context.Request.QueryString.Get(PARAMETRO_POSITION);
            String toAppend = context.Request.QueryString.Get(PARAMETRO_TO_APPEND);
            String encoding = context.Request.QueryString.Get(PARAMETRO_ENCODING);

            #endregion

            #region Validazioni parametri

            if (String.IsNullOrEmpty(path))
            {
                response.Status = 500;
                response.Message = Newtonsoft.Json.JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_PATH_MANCANTE);
                return response;
            }

            if (String.IsNullOrEmpty(position))
            {
                response.Status = 500;
                response.Message = Newtonsoft.Json.JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_POSITION_MANCANTE);
                return response;
            }

            if (String.IsNullOrEmpty(toAppend))
            {
                response.Status = 500;
                response.Message = Newtonsoft.Json.JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_TO_APPEND_MANCANTE);
                return response;
            }

            if (String.IsNullOrEmpty(encoding))
            {
                response.Status = 500;
                response.Message = Newtonsoft.Json.JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_ENCODING_MANCANTE);
                return response;
            }

            if (!System.IO.File.Exists(path))
            {
                response.Status = 500;
                response.Message = Newtonsoft.Json.JsonConvert.SerializeObject(ERR_MSG_FILE_NOT_FOUND);
                return response;
            }

            #endregion

            #region Append in testa/in coda

            try
            {
                // The file's encoding is looked up before the file is touched; UTF-8 is written without a byte order mark.
                System.Text.Encoding fileEncoding = System.Text.Encoding.GetEncoding(encoding);
                if (fileEncoding is System.Text.UTF8Encoding) fileEncoding = new System.Text.UTF8Encoding(false);

                // "position" può essere: T o H
                switch (position)
                {
                    case "H": // Faccio un copia del file originale, cancello il contenuto del file originale, aggiungo l'intestazione, poi creo un reader sulla copia e scrivo uno ad uno
                              // i valori restituiti dal reader sul file originale
                              #region Append in testa

                        // Creo il percorso della copia di backup del file
                        String backupFileName = path + ".old";

                        // Verifico se il file di backup esiste già
                        if (System.IO.File.Exists(backupFileName))
                        {
                            System.IO.File.Delete(backupFileName);
                        }

                        // Copio il file originale in quello di backup
                        System.IO.File.Copy(path, backupFileName);

                        // Cancello il contenuto del file originale
                        stream = System.IO.File.Create(path);
                        stream.Close();

                        // Scrivo il testo da aggiungere
                        sw = new System.IO.StreamWriter(path, true, fileEncoding);
                        sw.Write(toAppend);

                        // Apro con il reader il file di backup e aggiungo riga per riga questa volta in coda al testo aggiunto in precedenza

                        // Creo un reader sul file di backup
                        sr = new System.IO.StreamReader(backupFileName, fileEncoding);

                        String strAux = String.Empty;

                        // Leggo i contenuti della copia del file e li aggiungo al file originale vuoto
                        while ((strAux = sr.ReadLine()) != null)
                        {
                            sw.WriteLine(strAux);
                        }

                        // Chiudo il reader
                        sr.Close();

                        // Cancello il file di backup
                        System.IO.File.Delete(backupFileName);

                        #endregion

                        break;
                    case "T": // Apro il file originale, scrivo il testo da aggiungere in coda
                              #region Append in coda

                        // Scrivo il testo da aggiungere
                        sw = new System.IO.StreamWriter(path, true, fileEncoding);
                        sw.Write(toAppend);

                        #endregion

                        break;
                }

                response.Status = 200;
                response.Message = Newtonsoft.Json.JsonConvert.SerializeObject("OK");
            }
            catch (Exception ex)
            {
                response.Status = 500;
                response.Message = Newtonsoft.Json.JsonConvert.SerializeObject(ex.Message);
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }

                if (sw != null)
                {
                    sw.Close();
                }

                if (sr != null)
                {
                    sr.Close();
                }
            }

            #endregion

            return response;
        }

        #endregion
    }
}
