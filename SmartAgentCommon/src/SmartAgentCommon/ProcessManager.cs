using System;
using System.IO;
using System.Linq;
using System.Diagnostics;
using System.Management;
using System.Net.NetworkInformation;

namespace SmartAgentCommon
{
    /// <summary>
    /// Finds the process listening on a TCP port by parsing netstat output, then uses WMI to read
    /// its name and path and to kill it with its descendants.
    /// </summary>
    public class ProcessManager
    {
        /// <summary>
        /// Returns the process for the PID of the process.
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        public System.Diagnostics.Process ProcessPathNameFromPid(int pid)
        {
            // This will throw an exception if the pid is not running.
            return Process.GetProcessById(pid);
        }

        /// <summary>
        /// Returns the process name running on a port.
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public string GetProcessNameAndCommandLineArgsFromPort(int port)
        {
            var helper = new TcpHelperUtil();
            var result = helper.GetPortDetails(port);

            // Item1 is the success flag, so the text begins with True or False, followed by the
            // detail text.
            return result.Item1.ToString() + " " + result.Item2?.ToString();
        }

        /// <summary>
        /// Returns the process running on a port.
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public Process ProcessFromPort(int port)
        {
            // A return of 0 means no listener was found or the output could not be parsed, so null
            // is returned rather than a process.
            int processId = this.WhichProcessIsBlockingMyTcpPort(port);
            if (processId > 0) return Process.GetProcessById(processId);
            return null;
        }

        public bool KillProcessByTcpPort(int port)
        {
            // A pid of 0 makes the kill a no-op, so the result then depends only on whether the
            // port can be bound.
            this.KillProcessAndChildren(this.WhichProcessIsBlockingMyTcpPort(port));
            return IsPortFree(port);
        }

        /// <summary>
        /// Probes by binding every interface on the port; any bind failure, including one not
        /// caused by another listener, counts as busy.
        /// </summary>
        private bool IsPortFree(int port)
        {
            try
            {
                var newListener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Any, port);
                newListener.Start();
                newListener.Stop();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Only the first process with this name is killed, together with its children; further
        /// instances keep running.
        /// </summary>
        public void KillProcessAndChildren(string processName)
        {
            var allProcesses = Process.GetProcessesByName(processName);
            if (allProcesses.Length > 0)
            {
                this.KillProcessAndChildren(allProcesses[0].Id);
            }
        }

        public void KillProcessAndChildren(int pid)
        {
            if (pid > 0)
            {
                // Children are killed before the parent, depth first, so each child is still found
                // through its ParentProcessID link.
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(
                "Select ProcessID From Win32_Process Where ParentProcessID=" + pid);
                ManagementObjectCollection moc = searcher.Get();
                foreach (ManagementObject mo in moc)
                {
                    KillProcessAndChildren(Convert.ToInt32(mo["ProcessID"]));
                }
                // Kill can fail if the process exited during the child walk; that is treated as
                // success.
                try
                {
                    Process proc = Process.GetProcessById(pid);
                    proc.Kill();
                    proc.WaitForExit();
                }
                catch
                {
                    // Process already exited.
                }
            }
        }

        public int WhichProcessIsBlockingMyTcpPort(int port)
        {
            var helper = new TcpHelperUtil();
            // The pid is read even when the lookup failed, in which case it is 0 from the empty
            // PortDetail.
            return helper.GetPortDetails(port).Item2.ProcessID;
        }

        #region private classes

        internal class PortDetail
        {
            public int Port { get; set; }
            public int ProcessID { get; set; }
            public string ProcessName { get; set; }
            public string Path { get; set; }

            /// <summary>
            /// Returns a string representation of <see cref="PortDetail"/>
            /// </summary>
            /// <returns></returns>
            public override string ToString()
            {
                return string.Format(@" Process Name: {0} ,Process ID: {1} ,
                                    Port: {2} ,\nPath : {3}", ProcessName, ProcessID, Port, Path);
            }
        }

        /// <summary>
        /// Private classs to help identify the tcp port (outgoing and incoming)
        /// </summary>
        private class TcpHelperUtil
        {
            private const short MINIMUM_TOKEN_IN_A_LINE = 5;
            private const string COMMAND_EXE = "cmd";

            /// <summary>
            /// Returns the port detail occupied by process which is blocking the passed port.
            /// </summary>
            /// <param name="port"></param>
            /// <returns></returns>
            public Tuple<bool, PortDetail> GetPortDetails(int port)
            {
                var portDetail = new PortDetail();
                var result = Tuple.Create(false, portDetail);

                // findstr keeps LISTENING lines whose text contains ":port"; with port 80, a line
                // for :8080 also matches, so the line with that local port is picked below.
                string arguments = string.Format(@"/c netstat -an -o -p tcp|findstr "":{0}.*LISTENING""", port);

                string output = ExecuteCommandAndCaptureOutput(COMMAND_EXE, arguments);

                if (string.IsNullOrEmpty(output))
                {
                    return result;
                }

                // The line whose local address ends with ":port" is parsed, not the first line (:8080 when asked for 80).
                output = output.Split('\n').FirstOrDefault(line => line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries).Skip(1).FirstOrDefault()?.EndsWith(":" + port) == true) ?? "";

                // split the result and tokenize.
                var outputTokens = output.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);

                if (outputTokens.Length < MINIMUM_TOKEN_IN_A_LINE)
                {   // we need atleast 5 entry in a tokent to parse meaningful output.
                    return result;
                }

                // second token should be local ip and port section.
                var ipAndPortToken = outputTokens[
                    1].Split(new char[] { ':' });
                if (ipAndPortToken.Length < 2)
                {   // again we need atleast 2 entries.
                    return result;
                }

                int portSearched = 0;
                // Splitting "[::]:80" on ':' gives an empty second part, so IPv6 lines fail to
                // parse and are treated as not found.
                if (!int.TryParse(ipAndPortToken[1], out portSearched))
                {   // couldn't parse the searched port.(we know here that we passed the port).
                    return result;
                }

                // Note: cmd returns results for port as incomingPort:* which is not desired in every case.
                if (portSearched != port)
                {   // there is no service blocking the port.
                    return result;
                }

                portDetail.Port = port;
                // The fifth token of a netstat -o line is the owning PID.
                portDetail.ProcessID = int.Parse(outputTokens[4].Trim());
                Tuple<string, string> processNameAndPath = null;
                try
                {
                    processNameAndPath = this.GetProcessNameAndCommandLineArgs(portDetail.ProcessID);
                    portDetail.ProcessName = processNameAndPath.Item1;
                    portDetail.Path = processNameAndPath.Item2;
                    // The flag is set only when the WMI lookup succeeds; otherwise Port and
                    // ProcessID stay filled but the flag remains false.
                    result = Tuple.Create(true, portDetail);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.ToString());
                }

                return result;
            }

            /// <summary>
            /// Returns the process name and executable path for the process id.
            /// </summary>
            /// <returns></returns>
            private Tuple<string, string> GetProcessNameAndCommandLineArgs(int processID)
            {
                Tuple<string, string> processNameAndCommandLineArgs =
                    Tuple.Create(string.Empty, string.Empty);

                string query = string.Format("Select Name,ExecutablePath from Win32_Process WHERE ProcessId='{0}'", processID);

                try
                {
                    ManagementObjectSearcher searcher = new ManagementObjectSearcher(
                        new ObjectQuery(query));
                    foreach (ManagementObject mo in searcher.Get())
                    {
                        processNameAndCommandLineArgs =
                            Tuple.Create(Convert.ToString(mo["Name"]), Convert.ToString(mo["ExecutablePath"]));
                        // ProcessId is unique, so only the first match is read; if none match,
                        // both strings stay empty.
                        break;
                    }
                }
                catch (Exception)
                {
                    throw;
                }

                return processNameAndCommandLineArgs;
            }

            private string ExecuteCommandAndCaptureOutput(string commandName, string arguments)
            {
                string output = string.Empty;
                var cmdProcess = new Process();
                cmdProcess.StartInfo.FileName = commandName;
                cmdProcess.StartInfo.Arguments = arguments;
                cmdProcess.StartInfo.UseShellExecute = false;
                cmdProcess.StartInfo.CreateNoWindow = true;
                cmdProcess.StartInfo.RedirectStandardOutput = true;
                cmdProcess.StartInfo.RedirectStandardError = true;

                cmdProcess.Start();

                // Stdout is read to the end before stderr; with a large stderr output the child
                // could block while writing to it.
                output = cmdProcess.StandardOutput.ReadToEnd();

                string result = cmdProcess.StandardError.ReadToEnd();

                try
                {
                    // Both streams have already been read to the end, so this wait normally
                    // returns at once after the process exits.
                    cmdProcess.WaitForExit((int)TimeSpan.FromSeconds(2).TotalMilliseconds);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.ToString());
                }

                return output;
            }
        }
        #endregion
    }
}
