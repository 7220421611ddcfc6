/*
 * Starts a remote application through the Remote Desktop client (mstsc) for a configured entry, or
 * brings an already running process to the front. SendResponse reads cmd, procname, args and the
 * flags hidden and useomnis. loadRemoteApps maps cmd to a template file name from RemoteApps.xml;
 * ExtractProcessArgs plus args build a command line; resolveTemplate writes the template with that
 * line into the temp folder and returns the path handed to mstsc. A running process named procname
 * is shown and focused (200), otherwise mstsc starts (201). Missing input or an unknown cmd gives
 * 412, other exceptions 500 plus a log entry.
 */
using System;
using System.Net;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Diagnostics;
using System.Configuration;
using System.Reflection;
using System.Collections.Specialized;
using System.Text;
using Newtonsoft.Json;
using SmartAgentCommon;
using SmartAgentCommonCore;
using System.Runtime.InteropServices;
namespace SmartAgent
{
    /// <summary>
    /// Route resolver Remote APP.
    /// </summary>
    public class RemoteAppExecRouteResolver : BaseRouteResolver, IRouteResolver
	{
		#region Constants

		/// <summary>
		/// AppSettings key holding the configuration folder, relative to the entry assembly's
		/// folder; loadRemoteApps and resolveTemplate both build their paths from it.
		/// </summary>
		private const string CONFIG_KEY_PATH_CONFIG = "PathConfig";
        private const string COMMANDS_FILENAME = "RemoteApps.xml";
        /// <summary>
        /// Process.Start launches this program with the generated file path as its only argument.
        /// </summary>
        private const string TERMINAL_SERVER_CMD = "mstsc";
        /// <summary>
        /// nCmdShow value passed to ShowWindow so a running window is shown in its normal state.
        /// </summary>
        private const int SW_SHOWNORMAL = 1;

        //I nomi parametri
        private const string PARAMETRO_CMD           = "cmd";
        private const string PARAMETRO_ARGS          = "args";
        private const string PARAMETRO_PROCNAME      = "procname";
        private const string PARAMETRO_HIDDEN        = "hidden";
        private const string PARAMETRO_USEOMNIS      = "useomnis";


        // Prefisso per gli argomenti
        private const string ARGUMENTS_PREFIX = "arg_";

        // Errore cmd mancante
        private const string ERR_MSG_PARAMETRO_CMD_MANCANTE     = "Parametro CMD mancante";
        private const string ERR_MSG_PARAMETRO_PROCNAME_MANCANTE= "Parametro PROCNAME mancante";

        // Risposte generiche
        private const string INFO_MSG_PROCESSO_ESEGUITO         = "Processo eseguito";
        private const string INFO_MSG_PROCESSO_GIA_AVVIATO = "Processo con lo stesso nome gia' avviato, portato in primo piano";
        private const string ERR_REMOTE_APP_NON_CONFIGURATA     = "RemoteApp non configurata";
        #endregion
        /// <summary>
        /// Risposta al client.
        /// </summary>
        /// <param name="agent">Agent.</param>
        /// <param name="context">Contesto di esecuzione.</param>
        /// <returns>Risposta da rispedire verso il chiamante.</returns>
        public RouteResolverResponse SendResponse(ISmartAgent agent, System.Net.HttpListenerContext context)
        {
            string outputString = string.Empty;

            RouteResolverResponse response = new RouteResolverResponse();
			string cmd      = context.Request.QueryString.Get(PARAMETRO_CMD);
            string args     = context.Request.QueryString.Get(PARAMETRO_ARGS);
            string procName = context.Request.QueryString.Get(PARAMETRO_PROCNAME);

            // Defaults to true; bool.Parse accepts "true" or "false" in any case, and any other
            // value is ignored, keeping the default.
            bool hidden = true;
            if (!string.IsNullOrEmpty(context.Request.QueryString.Get(PARAMETRO_HIDDEN)))
            {
                try
                {
                    hidden = bool.Parse(context.Request.QueryString.Get(PARAMETRO_HIDDEN));
                }
                catch { }
            }

            // Defaults to false, with the same parsing rule as hidden.
            bool useomnis = false;
            if (!string.IsNullOrEmpty(context.Request.QueryString.Get(PARAMETRO_USEOMNIS)))
            {
                try
                {
                    useomnis = bool.Parse(context.Request.QueryString.Get(PARAMETRO_USEOMNIS));
                }
                catch { }
            }

            // Both checks answer 412; when cmd and procname are both empty, the cmd message wins.
            if (String.IsNullOrEmpty(cmd))
			{
				response.Status = (int)HttpStatusCode.PreconditionFailed;
				response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_CMD_MANCANTE);
				return response;
			}

            if (String.IsNullOrEmpty(procName))
            {
                response.Status = (int)HttpStatusCode.PreconditionFailed;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_PROCNAME_MANCANTE);
                return response;
            }

            try
            {
                //Carico le remoteApps
                Dictionary<string, string> remoteApps = loadRemoteApps(agent);

                string remoteApp = string.Empty;

                // Lookup uses the default string comparer, so "Word" and "word" are different
                // keys.
                bool isremoteappconfigured = remoteApps.TryGetValue(cmd, out remoteApp);

                // Also reached when RemoteApps.xml failed to load, since loadRemoteApps then
                // returns an empty or partial map.
                if (!isremoteappconfigured)
                {
                    response.Status = (int)HttpStatusCode.PreconditionFailed;
                    response.Message = JsonConvert.SerializeObject(ERR_REMOTE_APP_NON_CONFIGURATA);
                    return response;
                }

                //Creo la il process info per la chiamata
                ProcessStartInfo processInfo = new ProcessStartInfo();

                //Estraggo i parametri
                string processArgs = ExtractProcessArgs(context.Request.QueryString, useomnis);

                // Free args go after the arg_ pairs. With useomnis, "/-user:bob" plus args "a b"
                // gives "/-user:bob:a:b"; without it, "-user bob" plus "a b" gives "-user bob a
                // b".
                if(!string.IsNullOrEmpty(args)) {
                    if (!string.IsNullOrEmpty(processArgs))
                    {
                        processArgs += useomnis ? ":" : " ";
                    }
                    processArgs += useomnis ? args.Replace(" ", ":") : args;
                }

                //configuro la process info
                processInfo.FileName    = TERMINAL_SERVER_CMD;
                // The template file is written here, before the process check, so it is
                // regenerated even when an existing process is only focused.
                processInfo.Arguments   = resolveTemplate(remoteApp, processArgs);
                processInfo.WindowStyle = hidden ? ProcessWindowStyle.Hidden : ProcessWindowStyle.Normal;
                processInfo.CreateNoWindow = true;

                //eseguo la chiamata
                Process[] processes = System.Diagnostics.Process.GetProcessesByName(procName);
               
                // procname is matched independently of cmd; when several processes share the name,
                // only the first one returned gets focus.
                if(processes.Length > 0)
                {
                    // MainWindowHandle is zero for a process without a main window; the return
                    // values of both calls are not checked, so the reply is 200 either way.
                    IntPtr ptr = processes[0].MainWindowHandle;
                    ShowWindow(ptr, SW_SHOWNORMAL);
                    SetForegroundWindow(ptr);

                    //il processo è già avviato, lo porto in primo piano
                    response.Message = JsonConvert.SerializeObject(INFO_MSG_PROCESSO_GIA_AVVIATO);
                    response.Status = (int)HttpStatusCode.OK;
                }
                else
                {
                    //il processo non è in esecuzione, lo avvio
                    Process proc = System.Diagnostics.Process.Start(processInfo);

                    response.Message = JsonConvert.SerializeObject(INFO_MSG_PROCESSO_ESEGUITO);
                    // 201 distinguishes a fresh launch from the 200 given when a running process
                    // is focused.
                    response.Status = (int)HttpStatusCode.Created;
                }
            }
            catch (Exception exc)
            {
                // The log line carries cmd and args as received; the client only gets the
                // exception message.
                SmartAgentCommon.SmartAgentUtils.Instance.WriteLog("RemoteAppExecRouteResolver: " + exc.Message + ". Parametri. cmd: " + cmd + " - args: " + args, agent.LogType);

                // Restituto errore generico
                response.Status = (int)HttpStatusCode.InternalServerError;
                response.Message = JsonConvert.SerializeObject(exc.Message);
            }

            return response;
        }

        /// <summary>
        /// Estrae gli argomenti del processo da fare eseguire
        /// </summary>
        /// <param name="args">Parametri della richiesta.</param>
        /// <param name="useomnis">Formato argomenti Omnis.</param>
        /// <returns>Argomenti del processo.</returns>
        private string ExtractProcessArgs(NameValueCollection args, bool useomnis)
        {
            string processArgs = string.Empty;

            // Every query key is visited, in query order, but only keys starting with "arg_"
            // become arguments.
            foreach (string key in args)
            {
                if (key.StartsWith(ARGUMENTS_PREFIX))
                {
                    if (processArgs.Length > 0)
                    {
                        // In Omnis format no separator is added, because each pair already begins
                        // with "-".
                        processArgs += useomnis ? string.Empty : " ";
                    }
                    // "-" plus the key without "arg_" plus the value: arg_user=bob&arg_mode=x
                    // gives "-user bob -mode x", or "-user:bob-mode:x" in Omnis format.
                    processArgs += "-" + key.Replace(ARGUMENTS_PREFIX, string.Empty) + (useomnis ? ":" : " ") + args.Get(key);
                }
            }

            // The "/" prefix is added even when no arg_ key exists, leaving just "/".
            if (useomnis)
            {
                processArgs = "/" + processArgs;
            }

            return processArgs;
        }

        /// <summary>
        /// Carica le applicazioni da fare eseguire da remoto
        /// </summary>
        /// <returns>Mappa chiave - template delle remoteApps.</returns>
        private Dictionary<string, string> loadRemoteApps(ISmartAgent agent)
        {
            Dictionary<string, string> remoteApps = new Dictionary<string, string>();
            // The settings folder is the entry assembly's folder plus the PathConfig value, ending
            // with a separator.
            string pathConfiguration = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + Path.DirectorySeparatorChar +
                                                ConfigurationManager.AppSettings[CONFIG_KEY_PATH_CONFIG] + Path.DirectorySeparatorChar;
            try
            {
                remoteApps.Clear();
                XmlDocument miXmlDoc = new XmlDocument();
                // The file is reloaded on each request, so edits to RemoteApps.xml apply without a
                // restart.
                miXmlDoc.Load(pathConfiguration + COMMANDS_FILENAME);
                XmlNodeList nodelist = miXmlDoc.SelectNodes("remoteApps/remoteApp");
                foreach (XmlNode node in nodelist)
                {
                    // A duplicate key makes Add throw, as does a missing attribute; the catch
                    // below keeps the entries added before the failure and drops the rest.
                    remoteApps.Add(node.Attributes["key"].Value, node.Attributes["template"].Value);
                }
            }
            catch (Exception ex)
            {
                // The error is only logged; the caller sees a smaller map and answers 412 for any
                // cmd not loaded.
                SmartAgentCommon.SmartAgentUtils.Instance.WriteLog("ShellExecRouteResolvere - Errore caricamento mappa remoteApps - " + ex.Message, agent.LogType);
            }

            return remoteApps;
        }

        /// <summary>
        /// Risolve il template della remoteApp nel caso ci siano "template" da valorizzare
        /// </summary>
        /// <param name="template">Nome del file di template.</param>
        /// <param name="remoteapplicationcmdline">Riga di comando dell'applicazione remota.</param>
        /// <returns>Percorso del file generato.</returns>
        private string resolveTemplate(string template, string remoteapplicationcmdline)
        {
            string directoryConfigurations = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + Path.DirectorySeparatorChar 
                + ConfigurationManager.AppSettings[CONFIG_KEY_PATH_CONFIG] + Path.DirectorySeparatorChar;
            // The output keeps the template's file name in the temp folder, so each request for
            // the same template overwrites the previous file.
            string outputpath = Path.GetTempPath() + template;
            // Templates are read from the templates subfolder of the configuration folder; a
            // missing file throws and ends in SendResponse's catch as a 500.
            string templatecontent = Encoding.UTF8.GetString(File.ReadAllBytes(directoryConfigurations + @"templates" + Path.DirectorySeparatorChar + template));
            // The command line is one setting of the file: a line break in it would start another setting.
            templatecontent = templatecontent.Replace("#remoteapplicationcmdline#", remoteapplicationcmdline.Replace("\r", " ").Replace("\n", " "));

            // GetBytes writes the text as UTF-8, and the returned path becomes mstsc's argument.
            File.WriteAllBytes(outputpath, Encoding.UTF8.GetBytes(templatecontent));
            return outputpath;
        }

        [DllImport("USER32.DLL", CharSet = CharSet.Unicode)]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        /// <summary>
        /// Called right after ShowWindow to give the restored window the foreground.
        /// </summary>
        [DllImport("USER32.DLL")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        // Activate or minimize a window
        [DllImportAttribute("user32.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
    }
}
