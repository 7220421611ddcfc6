/*
 * Starts a local program when an HTTP request names a command key, but only if Commands.xml maps
 * that key to a path. Query flags set window visibility, argument syntax and an optional printer,
 * and cmd and procname must both be present. If a printer is given, the Windows default printer is
 * switched to a matching online printer for the launch and switched back afterwards on both the
 * success and exception paths. If a process named procname is already running, its window is
 * brought to the front instead of starting a new one. The response uses 412 for missing or unknown
 * input, 200 for an existing process, 201 for a new launch and 500 for exceptions.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Xml;
using SmartAgentCommon;
using SmartAgentCommonCore;
using System.Collections.Specialized;
using Newtonsoft.Json;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using SmartAgentUtils = SmartAgentCommon.SmartAgentUtils;

namespace SmartAgent
{
    public class ShellExecRouteResolver : BaseRouteResolver, IRouteResolver
    {
        private const string CONFIG_KEY_PATH_CONFIG = "PathConfig";
        private const string COMMANDS_FILENAME = "Commands.xml";
        /// <summary>
        /// Win32 ShowWindow value that restores and shows a window, used to bring back a minimized
        /// instance.
        /// </summary>
        private const int SW_SHOWNORMAL = 1;

        //Path parametri
        private const string PARAMETRO_CMD = "cmd";
        private const string PARAMETRO_ARGS = "args";
        private const string PARAMETRO_PROCNAME = "procname";
        private const string PARAMETRO_HIDDEN = "hidden";
        private const string PARAMETRO_USEOMNIS = "useomnis";
        private const string PARAMETRO_PRINTER = "printer";
        /// <summary>
        /// Each query key with this prefix becomes one switch, for example arg_f=x becomes "-f x".
        /// </summary>
        private const string ARGUMENTS_PREFIX = "arg_";

        //Messaggi di errore
        private const string ERR_MSG_PARAMETRO_CMD_MANCANTE = "Parametro CMD mancante";
        private const string ERR_MSG_PARAMETRO_PROCNAME_MANCANTE = "Parametro PROCNAME mancante";
        private const string ERR_MSG_COMANDO_NON_CONFIGURATO = "Comando non configurato";

        //Messaggi di informazione
        private const string INFO_MSG_PROCESSO_ESEGUITO = "Processo eseguito";
        private const string INFO_MSG_PROCESSO_GIA_AVVIATO = "Processo con lo stesso nome gia' avviato, portato in primo piano";

        /// <summary>
        /// SetDefaultPrinter needs the full printer name, which ChangePrinter resolves from a
        /// partial one.
        /// </summary>
        [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool SetDefaultPrinter(string Name);


        [DllImport("USER32.DLL", CharSet = CharSet.Unicode)]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("USER32.DLL")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        public RouteResolverResponse SendResponse(ISmartAgent agent, HttpListenerContext context)
        {
            var currentPrinter = string.Empty;

            //Response
            var response = new RouteResolverResponse();

            var cmd = context.Request.QueryString.Get(PARAMETRO_CMD);
            var seriesArgs = context.Request.QueryString.Get(PARAMETRO_ARGS);
            var procName = context.Request.QueryString.Get(PARAMETRO_PROCNAME);

            // Defaults to true. bool.Parse accepts "true" or "false" in any letter case, and any
            // other text such as "yes" throws, which the empty catch turns into keeping the
            // default.
            var hidden = true;
            if (!string.IsNullOrEmpty(context.Request.QueryString.Get(PARAMETRO_HIDDEN)))
            {
                try
                {
                    hidden = bool.Parse(context.Request.QueryString.Get(PARAMETRO_HIDDEN));
                }
                catch
                {
                }
            }

            // Defaults to false; when true the arguments use the colon-joined form built in
            // ExtractProcessArgs.
            var useOmnis = false;
            if (!string.IsNullOrEmpty(context.Request.QueryString.Get(PARAMETRO_USEOMNIS)))
            {
                try
                {
                    useOmnis = bool.Parse(context.Request.QueryString.Get(PARAMETRO_USEOMNIS));
                }
                catch
                {
                }
            }

            var printer = string.Empty;
            if (!string.IsNullOrEmpty(context.Request.QueryString.Get(PARAMETRO_PRINTER)))
            {
                try
                {
                    printer = context.Request.QueryString.Get(PARAMETRO_PRINTER);
                }
                catch
                {
                }
            }

            //Verifico parametri necessari
            if (string.IsNullOrEmpty(cmd))
            {
                // Both required values are checked before Commands.xml is read, so a bad request
                // never touches the disk.
                response.Status = (int)HttpStatusCode.PreconditionFailed;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_CMD_MANCANTE);
                return response;
            }
            if (string.IsNullOrEmpty(procName))
            {
                response.Status = (int)HttpStatusCode.PreconditionFailed;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_PROCNAME_MANCANTE);
                return response;
            }

            try
            {
                // The map is reloaded from disk on every request. If loading fails it comes back
                // empty or partial, and unknown keys then fall into the "not configured" branch.
                var commands = loadCommands(agent);

                var finalCmd = string.Empty;
                // cmd is only ever a lookup key, never a path. The dictionary uses the default
                // case-sensitive comparer, so "Notepad" and "notepad" are different keys.
                var match = commands.TryGetValue(cmd, out finalCmd);
                if (!match || string.IsNullOrEmpty(finalCmd))
                {
                    response.Status = (int)HttpStatusCode.PreconditionFailed;
                    response.Message = JsonConvert.SerializeObject(ERR_MSG_COMANDO_NON_CONFIGURATO);
                    return response;
                }

                //Cambio temporaneamente stampante di default
                if (!string.IsNullOrEmpty(printer))
                {
                    // ChangePrinter returns the previous default only when it really switched and
                    // an empty string otherwise, so the restores below run only after a successful
                    // switch.
                    currentPrinter = ChangePrinter(printer);
                }

                //Preparazione parametri
                var psi = new ProcessStartInfo();
                psi.FileName = finalCmd;
                // Example: with arg_a=1&arg_b=2 and args="x y", the plain form is "-a 1 -b 2 x y"
                // and the useOmnis form is "/-a:1-b:2:x:y". With useOmnis and no arg_ keys, the
                // "/" prefix still makes Arguments non-empty, so args="x y" yields "/:x:y".
                psi.Arguments = this.ExtractProcessArgs(context.Request.QueryString, useOmnis);
                if (!string.IsNullOrEmpty(seriesArgs))
                {
                    if (!string.IsNullOrEmpty(psi.Arguments))
                    {
                        psi.Arguments = psi.Arguments + (useOmnis ? ":" : " ");
                    }
                    psi.Arguments = psi.Arguments + (useOmnis ? seriesArgs.Replace(" ", ":") : seriesArgs);
                }

                psi.WindowStyle = hidden ? ProcessWindowStyle.Hidden : ProcessWindowStyle.Normal;
                psi.CreateNoWindow = true;

                // Matching is by procname alone, so a running process with that name blocks the
                // launch even if cmd points elsewhere. Only the first match's main window is
                // restored and focused.
                var runningProc = Process.GetProcessesByName(procName);
                if (runningProc.Length > 0)
                {
                    var handle = runningProc[0].MainWindowHandle;
                    ShowWindow(handle, SW_SHOWNORMAL);
                    SetForegroundWindow(handle);

                    response.Message = JsonConvert.SerializeObject(INFO_MSG_PROCESSO_GIA_AVVIATO);
                    response.Status = (int)HttpStatusCode.OK;
                }
                else
                {
                    // Process.Start does not wait for the program to finish, so 201 means only
                    // that it was launched.
                    var proc = Process.Start(psi);
                    response.Message = JsonConvert.SerializeObject(INFO_MSG_PROCESSO_ESEGUITO);
                    response.Status = (int)HttpStatusCode.Created;

                }
                //REPOSITION PRINTER
                if (!string.IsNullOrEmpty(currentPrinter))
                {
                    // The restore is repeated in the catch block instead of a finally, so both
                    // paths put the original default printer back.
                    ChangePrinter(currentPrinter);
                }
            }
            catch (Exception ex)
            {
                //REPOSITION PRINTER
                if (!string.IsNullOrEmpty(currentPrinter))
                {
                    ChangePrinter(currentPrinter);
                }

                // The log line carries cmd and the raw args to help trace which request failed.
                SmartAgentUtils.Instance.WriteLog("ShellExecRouteResolver: " + ex.Message + ". Parametri. cmd: " + cmd + " - args: " + seriesArgs, agent.LogType);
                response.Status = (int)HttpStatusCode.InternalServerError;
                response.Message = JsonConvert.SerializeObject(ex.Message);
            }

            return response;
        }

        /// <summary>
        /// Finds the first printer whose name contains the given text case-insensitively, is not
        /// marked WorkOffline, and is accepted by SetDefaultPrinter. The WQL LIKE query narrows the
        /// candidates, and Contains re-checks each one in code. Backslashes and single quotes are
        /// escaped so the text stays inside the WQL string literal. For example, "hp" can match
        /// "\\srv\HP LaserJet". It returns the default printer read before the change, or an empty
        /// string if nothing was set.
        /// </summary>
        private string ChangePrinter(string printerToSearch)
        {
            // A fresh PrinterSettings reports the current default printer, captured here before
            // any change.
            var settings = new PrinterSettings();
            var currentPrinter = settings.PrinterName;

            //La set della default printer prevede il nome completo della stampante. Risolviamo la stampante che contiene la stringa passata come parametro.
            var escapedPrinter = printerToSearch.ToLower().Replace("\\", "\\\\").Replace("'", "\\'");
            var query = "SELECT * FROM Win32_Printer WHERE Name like '%" + escapedPrinter + "%'";
            var searcher = new System.Management.ManagementObjectSearcher(query);
            foreach (System.Management.ManagementObject printer in searcher.Get())
            {
                var name = printer["Name"].ToString();

                if (name.ToLower().Contains(printerToSearch.ToLower()))
                {
                    var isOffline = true;
                    try
                    {
                        // If WorkOffline cannot be read or cast, isOffline stays true and the
                        // printer is skipped.
                        isOffline = (bool)printer["WorkOffline"];
                    }
                    catch
                    {
                    }

                    if (!isOffline)
                    {
                        var foundDefault = SetDefaultPrinter(name);
                        if (foundDefault)
                        {
                            return currentPrinter;
                        }
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Keys are visited in query-string order. Replace removes every occurrence of the prefix,
        /// so arg_xarg_y yields "-xy". In useomnis mode pairs are joined with nothing between them
        /// and the whole string gets a leading "/", even when it is empty.
        /// </summary>
        private string ExtractProcessArgs(NameValueCollection args, bool useomnis)
        {
            var result = string.Empty;

            foreach (var key in args.Keys)
            {
                var keyString = key.ToString();
                if (keyString.StartsWith(ARGUMENTS_PREFIX))
                {
                    if (result.Length > 0)
                    {
                        result += useomnis ? string.Empty : " ";
                    }

                    result += ("-" + keyString.Replace(ARGUMENTS_PREFIX, string.Empty) + (useomnis ? ":" : " ") + args.Get(keyString));
                }
            }

            if (useomnis) result = "/" + result;

            return result;
        }

        /// <summary>
        /// Expects commands/command elements with key and path attributes under the folder named by
        /// the PathConfig app setting, relative to the entry assembly's folder. A load error, a
        /// missing attribute or a duplicate key (Dictionary.Add throws) is logged, and the entries
        /// added so far are returned.
        /// </summary>
        private Dictionary<string, string> loadCommands(ISmartAgent agent)
        {
            var commands = new Dictionary<string, string>();

            var executingFolderPath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            // An absent PathConfig setting gives null, which concatenates as empty and leaves two
            // separators in a row.
            var pathConfig = executingFolderPath + Path.DirectorySeparatorChar + ConfigurationManager.AppSettings[CONFIG_KEY_PATH_CONFIG] + Path.DirectorySeparatorChar;

            try
            {
                commands.Clear();

                var doc = new XmlDocument();
                doc.Load(pathConfig + COMMANDS_FILENAME);
                var nodes = doc.SelectNodes("commands/command");
                foreach (XmlNode node in nodes)
                {
                    commands.Add(node.Attributes["key"].Value, node.Attributes["path"].Value);
                }
            }
            catch (Exception ex)
            {
                SmartAgentUtils.Instance.WriteLog("ShellExecRouteResolvere - Errore caricamento mappa commands - " + ex.Message, agent.LogType);
            }

            return commands;
        }
    }

}
