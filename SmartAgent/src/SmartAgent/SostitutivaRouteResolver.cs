using System;
using System.IO;
using Newtonsoft.Json;
using SmartAgentCommon;
using SmartAgentCommonCore;
using System.Net;
using Sostitutiva.Model;
using Sostitutiva.Forms;

namespace SmartAgent
{
    /// <summary>
    /// Route resolver per la maschera della sostitutiva.
    /// </summary>
    public class SostitutivaRouteResolver : BaseRouteResolver, IRouteResolver
    {
        /// <summary>
        /// Nome chiave contente il path della configurazione.
        /// </summary>
        private const string PATH_KEY = "path";

        /// <summary>
        /// Risposta al client.
        /// </summary>
        /// <param name="agent">Agent.</param>
        /// <param name="context">Contesto di esecuzione.</param>
        /// <returns>Risposta da rispedire verso il chiamante.</returns>
        public RouteResolverResponse SendResponse(ISmartAgent agent, System.Net.HttpListenerContext context)
        {
            RouteResolverResponse response = new RouteResolverResponse();

            string path = context.Request.QueryString.Get(PATH_KEY);

            try
            {
                SostitutivaDataAndConfiguration data = this.getSostitutivaDataAndConfiguration(path);

                // NOTA: in questo modo la maschera viene mostrata su un form modale.
                SostitutivaMain sostitutivaMain = new Sostitutiva.Forms.SostitutivaMain(data, false, false);
                sostitutivaMain.ShowDialog();

                response.Status = (int)HttpStatusCode.OK;

                response.Message = JsonConvert.SerializeObject(string.Empty);
            }
            catch (Exception exc)
            {
                Console.WriteLine("*** ERRORE: " + exc.Message);

                // Restituto errore generico
                response.Status = (int)HttpStatusCode.InternalServerError;
                response.Message = JsonConvert.SerializeObject(exc.Message);
            }

            return response;
        }

        /// <summary>
        /// Gestisce la raccolta della configurazione.
        /// </summary>
        /// <param name="path">Percorso dove cercarla.</param>
        /// <returns>Configurazione + data. Lancia eccezione nel caso di errore (consigliato try, catch).</returns>
        private SostitutivaDataAndConfiguration getSostitutivaDataAndConfiguration(string path)
        {
            if (!Directory.Exists(path))
            {
                throw new DirectoryNotFoundException(string.Format("La directory {0} non esiste.", path));
            }

            string[] files = Directory.GetFiles(path, "data.xml", SearchOption.TopDirectoryOnly);

            if (files.Length > 0)
            {
                // NOTA: non gestisco il caso più di 0, considero univoco il file di esportazione.
                string file = files[0];
                SostitutivaDataAndConfiguration config = Sostitutiva.Model.SostitutivaDataAndConfiguration.Restore(file);
                config.Check(false);

                return config;
            }
            else throw new FileNotFoundException("File data.xml non trovato.");
        }
    }
}
