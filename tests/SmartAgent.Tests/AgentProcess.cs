/*
 * Gives each test its own copy of the run folder in a new temporary directory, with a free
 * loopback port written into the copy's SmartAgentBoot.exe.config, then starts the program under
 * mono from that copy and gathers its stdout and stderr into one shared buffer. Tests poll that
 * buffer through WaitFor, Until and Count, read or rewrite app settings in the config, and call
 * routes on the port through Get. The constructor must run before Start, because it makes the
 * folder and sets the port. Dispose kills the process and anything else whose command line holds
 * the copy's path, then deletes the copy.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace SmartAgent.Tests
{
    /// <summary>
    /// A copy of the run folder in a temporary directory, and SmartAgentBoot.exe started from it under Mono.
    /// </summary>
    public sealed class AgentProcess : IDisposable
    {
        /// <summary>
        /// Computed once per test run by climbing from the test assembly's folder to the one
        /// holding SmartAgent.slnx; the run folder below it is the template each instance copies.
        /// </summary>
        public static readonly string Root = FindRoot();
        public static readonly string RunDir = Path.Combine(Root, "run");

        /// <summary>
        /// Both reader threads and every read of Output use this buffer, so every access locks on
        /// it; it holds stdout and stderr lines interleaved in the order they arrive.
        /// </summary>
        private readonly StringBuilder output = new StringBuilder();


        /// <summary>
        /// Null until Start runs, so ExitCode and WaitForExit need Start first.
        /// </summary>
        private Process process;

        public AgentProcess()
        {
            // A new GUID without dashes makes the folder name unique, so tests running in parallel
            // never share a copy.
            Dir = Path.Combine(Path.GetTempPath(), "smartagent-" + Guid.NewGuid().ToString("N"));
            Copy(RunDir, Dir);
            Port = FreePort();
            SetAppSetting("Host", "http://localhost:" + Port);
            SetAppSetting("ServerPort", Port.ToString());
        }

        public string Dir { get; }

        /// <summary>Environment of the started program; HOME is the copy's folder, so that nothing is written outside it.</summary>
        public System.Collections.Generic.Dictionary<string, string> Environment { get; } = new System.Collections.Generic.Dictionary<string, string>();

        public int Port { get; private set; }

        public string ConfigDir => Path.Combine(Dir, "Config");

        /// <summary>
        /// Returns a snapshot, so lines that arrive later need another read; this is why the wait
        /// helpers call it inside a loop.
        /// </summary>
        public string Output { get { lock (output) { return output.ToString(); } } }

        public int ExitCode => process.ExitCode;

        /// <summary>
        /// Binding port 0 makes the system choose an unused loopback port; the listener stops at
        /// once so that the agent can bind the port, and only the number is returned.
        /// </summary>
        public static int FreePort()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>
        /// Loads and saves the whole file on each call, so it works before Start as well as while
        /// the program runs. A key with no add element gets a new one appended to appSettings, and
        /// an existing key has only its value replaced.
        /// </summary>
        public void SetAppSetting(string key, string value)
        {
            string path = Path.Combine(Dir, "SmartAgentBoot.exe.config");
            XDocument doc = XDocument.Load(path);
            XElement settings = doc.Root.Element("appSettings");
            XElement add = settings.Elements("add").FirstOrDefault(e => (string)e.Attribute("key") == key);
            if (add == null)
            {
                settings.Add(add = new XElement("add", new XAttribute("key", key)));
            }
            add.SetAttributeValue("value", value);
            doc.Save(path);
        }

        /// <summary>
        /// Reads the file again on each call, so it sees values the program rewrote, such as
        /// ServerPort after a port change; it gives null when the key is absent.
        /// </summary>
        public string GetAppSetting(string key)
        {
            XDocument doc = XDocument.Load(Path.Combine(Dir, "SmartAgentBoot.exe.config"));
            return doc.Root.Element("appSettings").Elements("add").Where(e => (string)e.Attribute("key") == key)
                      .Select(e => (string)e.Attribute("value")).FirstOrDefault();
        }

        /// <summary>Starts the program with stdin kept open, and waits for its listener unless told not to.</summary>
        public AgentProcess Start(string args = "", bool wait = true, string program = "--debug SmartAgentBoot.exe")
        {
            // The program text and args are joined with a space into a single mono command line,
            // so by default the debug flag and the boot executable come first and the test's
            // arguments follow.
            ProcessStartInfo info = new ProcessStartInfo("mono", program + " " + args)
            {
                WorkingDirectory = Dir,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            // MONO_IOMAP=all makes Mono resolve paths regardless of case and separator, and HOME
            // points at the copy.
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            info.EnvironmentVariables["HOME"] = Dir;
            // Entries of Environment are applied last, so a test can override either variable set
            // above.
            foreach (var variable in Environment)
            {
                info.EnvironmentVariables[variable.Key] = variable.Value;
            }
            process = Process.Start(info);
            // Read on threads of their own: a program whose output is not read stops at its next line.
            foreach (StreamReader stream in new[] { process.StandardOutput, process.StandardError })
            {
                // Each stream gets its own background thread, so neither stream blocks the other
                // and neither keeps the test host alive; each thread ends when its stream closes.
                new Thread(() =>
                {
                    string line;
                    while ((line = stream.ReadLine()) != null)
                    {
                        lock (output)
                        {
                            output.AppendLine(line);
                        }
                    }
                }) { IsBackground = true }.Start();
            }
            if (wait)
            {
                // Waits for the line the agent prints once it is listening. With wait set to false
                // the caller must wait itself, for example for a different port.
                WaitFor(() => Output.Contains("SmartAgent in ascolto"), "the listener");
            }
            return this;
        }

        public bool WaitForExit(int ms) => process.WaitForExit(ms);

        /// <summary>
        /// Polls every 100 ms until the condition holds. Once the given number of seconds has
        /// passed (30 by default) it throws with all the output so far, so a failed wait shows what
        /// the program printed.
        /// </summary>
        public void WaitFor(Func<bool> condition, string what, int seconds = 30)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.Now > end)
                {
                    throw new TimeoutException("Waiting for " + what + ". Output:\n" + Output);
                }
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Asks until done, at most four times: a program's watcher may not see a request made while it is off (the
        /// updater's while an action runs) or not yet armed (the boot's hot update).
        /// </summary>
        public void Until(Action ask, Func<bool> done, string what)
        {
            // For i from 0 to 2 a timeout is swallowed by the filter and ask runs again; at i = 3
            // the filter no longer matches and the timeout reaches the caller, so there are at
            // most four asks and about 80 seconds of waiting.
            for (int i = 0; ; i++)
            {
                ask();
                try
                {
                    WaitFor(done, what, 20);
                    return;
                }
                catch (TimeoutException) when (i < 3)
                {
                }
            }
        }

        /// <summary>
        /// Overlapping matches count, because each search restarts one character after the last
        /// match; for example, "aa" in "aaa" counts 2.
        /// </summary>
        public int Count(string text)
        {
            string all = Output;
            int count = 0;
            for (int i = all.IndexOf(text); i >= 0; i = all.IndexOf(text, i + 1))
            {
                count++;
            }
            return count;
        }

        /// <summary>Calls a route of the agent; the answer is the status and the body.</summary>
        public Tuple<int, string> Get(string pathAndQuery, int? port = null)
        {
            return Http.Send("http://localhost:" + (port ?? Port) + pathAndQuery);
        }

        /// <summary>
        /// Each step runs even if the one before it fails: a process that was never started or has
        /// already exited is not killed, and an exit between the check and Kill is absorbed by the
        /// catch.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (process != null && !process.HasExited)
                {
                    process.Kill();
                    process.WaitForExit(5000);
                }
            }
            catch (InvalidOperationException)
            {
            }
            // Programs it started from the copy, such as the updater's boot program.
            Process.Start("pkill", "-f " + Dir).WaitForExit();
            // An IOException while deleting is ignored, so the folder may stay behind.
            try
            {
                Directory.Delete(Dir, true);
            }
            catch (IOException)
            {
            }
        }

        /// <summary>
        /// Copies recursively and skips every subfolder named log at any depth, so logs of earlier
        /// runs never reach the copy; File.Copy without overwrite relies on the target being new.
        /// </summary>
        private static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
            {
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            }
            foreach (string dir in Directory.GetDirectories(from))
            {
                if (Path.GetFileName(dir) != "log")
                {
                    Copy(dir, Path.Combine(to, Path.GetFileName(dir)));
                }
            }
        }

        /// <summary>
        /// The trailing separator is trimmed before taking the parent, because GetDirectoryName of
        /// a path that ends in a separator returns that same directory.
        /// </summary>
        private static string FindRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "SmartAgent.slnx")))
            {
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            }
            return dir;
        }
    }
}
