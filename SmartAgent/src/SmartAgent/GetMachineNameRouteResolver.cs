/*
 * Answers with a remembered machine name. On the first call it writes the current machine name
 * into machine-name.txt under the user's roaming application-data folder. On later calls it
 * returns that file's text instead, so a name stored there by SetMachineNameRouteResolver replaces
 * the real one. Any exception gives status 500 with its message.
 */
using System;
using System.IO;
using System.Net;

using SmartAgentCommon;
using Newtonsoft.Json;
using SmartAgentCommonCore;


namespace SmartAgent
{

    public class GetMachineNameRouteResolver : BaseRouteResolver, IRouteResolver
    {
        private const string MACHINE_NAME_FILE = "machine-name.txt";

        public SmartAgentCommon.RouteResolverResponse SendResponse(ISmartAgent agent, HttpListenerContext context)
        {
            SmartAgentCommon.RouteResolverResponse agentResp = new SmartAgentCommon.RouteResolverResponse();

            try
            {
                string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                string machineNamePath = Path.Combine(appDataPath, MACHINE_NAME_FILE);

                string machineName = "";

                // The file is created only when it is missing. Once it exists, its whole text is
                // returned untrimmed, so a trailing newline added by hand becomes part of the
                // name.
                if (!File.Exists(machineNamePath))
                {
                    machineName = Environment.MachineName;
                    File.WriteAllText(machineNamePath, machineName);
                }
                else
                {
                    machineName = File.ReadAllText(machineNamePath);
                }
                agentResp.Status = 200;
                // The name is JSON-serialized, so PC01 is sent as the quoted string "PC01".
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
