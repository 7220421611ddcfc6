/*
 * Stores a machine name given by the caller. The MACHINE_NAME value, read through
 * RouteHelper.ParseQueryString, overwrites machine-name.txt in the user's roaming application-data
 * folder. That is the file GetMachineNameRouteResolver reads, so later get requests return this
 * value instead of the real machine name. Success echoes the stored name JSON-quoted with status
 * 200, and a missing value or any exception gives 500.
 */
using System;
using System.IO;
using System.Net;

using SmartAgentCommon;
using Newtonsoft.Json;
using SmartAgentCommonCore;
using System.Collections.Specialized;

namespace SmartAgent
{

    public class SetMachineNameRouteResolver : BaseRouteResolver, IRouteResolver
    {
        private const string MACHINE_NAME_FILE = "machine-name.txt";
        private const string PARAMETRO_MACHINE_NAME = "MACHINE_NAME";
        private const string ERR_MSG_PARAMETRO_MACHINE_NAME_MANCANTE = "Parametro MACHINE_NAME mancante";

        public SmartAgentCommon.RouteResolverResponse SendResponse(ISmartAgent agent, HttpListenerContext context)
        {
            SmartAgentCommon.RouteResolverResponse agentResp = new SmartAgentCommon.RouteResolverResponse();

            try
            {
                NameValueCollection querystringKeyValues = RouteHelper.ParseQueryString(context);
                string machineName = querystringKeyValues.Get(PARAMETRO_MACHINE_NAME);

                // Null and empty names are rejected, so the file never receives an empty name.
                // Whitespace-only names still pass.
                if (string.IsNullOrEmpty(machineName))
                {
                    agentResp.Status = 500;
                    agentResp.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_MACHINE_NAME_MANCANTE);
                    return agentResp;
                }

                string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                string machineNamePath = Path.Combine(appDataPath, MACHINE_NAME_FILE);

                // WriteAllText replaces the whole file, creating it if needed. If the folder does
                // not exist, the exception is caught below as a 500.
                File.WriteAllText(machineNamePath, machineName);

                agentResp.Status = 200;
                agentResp.Message = JsonConvert.SerializeObject(machineName);
            }
            catch (Exception ex)
            {
                agentResp.Status = 500;
                agentResp.Message = JsonConvert.SerializeObject(ex.Message);
            }

            return agentResp;
        }
    }
}
