using System;
using Newtonsoft.Json;
using SmartAgentCommon;
using SmartAgentCommonCore;
using System.Net;

namespace SmartAgent
{
    /// <summary>
    /// Route resolver per get families sostitutiva
    /// </summary>
    public class SostitutivaFamiliesRouteResolver: BaseRouteResolver, IRouteResolver
	{
		/// <summary>
		/// Risposta al client.
		/// </summary>
		/// <param name="agent">Agent.</param>
		/// <param name="context">Contesto di esecuzione.</param>
		/// <returns>Risposta da rispedire verso il chiamante.</returns>
		public RouteResolverResponse SendResponse(ISmartAgent agent, System.Net.HttpListenerContext context)
		{
            RouteResolverResponse response = new RouteResolverResponse();
            try
            {
                //Recupero le famiglie della sostitutiva
                string families = Sostitutiva.Families.RestoreToString();

                response.Status = (int)HttpStatusCode.OK;
                response.Message = JsonConvert.SerializeObject(families);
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
	}
}
