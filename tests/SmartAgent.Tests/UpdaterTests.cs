using System.Diagnostics;
using System.IO;
using Xunit;

namespace SmartAgent.Tests
{
    /// <summary>The updater program, the /updateSmartAgent route, and NETVersionChecker.</summary>
    public class UpdaterTests
    {
        private static AgentProcess StartUpdater(AgentProcess agent)
        {
            // Without --debug, so that the boot program it starts runs under the plain runtime.
            return agent.Start(program: "SmartAgentUpdater.exe");
        }

        private static void Action(AgentProcess agent, string action)
        {
            File.WriteAllText(Path.Combine(agent.ConfigDir, "action.txt"), action);
        }

        /// <summary>
        /// Asks until done: the updater switches its file watcher off while an action runs, so a request made just as
        /// the previous action ends is not seen.
        /// </summary>
        private static void Until(System.Action ask, AgentProcess agent, System.Func<bool> done, string what)
        {
            for (int i = 0; ; i++)
            {
                ask();
                try
                {
                    agent.WaitFor(done, what, 20);
                    return;
                }
                catch (System.TimeoutException) when (i < 3)
                {
                }
            }
        }

        [Fact]
        public void UpdaterStartsTheBootProgramAndFollowsTheActionFile()
        {
            using (AgentProcess agent = StartUpdater(new AgentProcess()))
            {
                Until(() => Action(agent, "stop"), agent,
                      () => { try { agent.Get("/Elenco"); return false; } catch (System.Net.WebException) { return true; } }, "the stop");
                Until(() => Action(agent, "start"), agent, () => agent.Count("SmartAgent in ascolto") == 2, "the start");
                Until(() => Action(agent, "restart"), agent, () => agent.Count("SmartAgent in ascolto") >= 3, "the restart");
                Assert.Equal(500, agent.Get("/Elenco").Item1);
            }
        }

        [Fact]
        public void UpdateSmartAgentRouteMakesTheUpdaterCopyTheUpdateAndRestart()
        {
            using (AgentProcess agent = new AgentProcess())
            {
                string update = Path.Combine(agent.Dir, "update");
                Directory.CreateDirectory(Path.Combine(update, "Config"));
                File.Copy(Path.Combine(agent.Dir, "SmartAgentBoot.exe"), Path.Combine(update, "SmartAgentBoot.exe"));
                File.WriteAllText(Path.Combine(update, "nuovo.txt"), "nuovo");
                File.WriteAllText(Path.Combine(update, "Config", "settings.xml"), "<settings/>");
                StartUpdater(agent);

                // The same version: nothing to update.
                Assert.Equal(200, agent.Get("/updateSmartAgent?updatePath=" + update).Item1);
                agent.WaitFor(() => agent.Output.Contains("Nessun aggiornamento"), "the version check");
                Assert.False(File.Exists(Path.Combine(agent.Dir, "nuovo.txt")));
                Assert.Contains("value=\"" + update + "\"", File.ReadAllText(Path.Combine(agent.ConfigDir, "settings.xml")));

                Until(() => Assert.Equal(200, agent.Get("/updateSmartAgent?force=1").Item1), agent,
                      () => agent.Count("SmartAgent in ascolto") >= 2, "the restart after the update");
                Assert.Equal("nuovo", File.ReadAllText(Path.Combine(agent.Dir, "nuovo.txt")));
                Assert.Contains("value=\"" + update + "\"", File.ReadAllText(Path.Combine(agent.ConfigDir, "settings.xml")));
            }
        }

        [Fact]
        public void NetVersionCheckerPrintsTheFrameworkOfTheOnlyVersionKey()
        {
            string registry = Path.Combine(Path.GetTempPath(), "registry-" + System.Guid.NewGuid().ToString("N"));
            // Mono keeps each key in a folder; it lists names as the folders are written and opens them lower-cased.
            string v4 = Path.Combine(registry, "LocalMachine", "software", "microsoft", "net framework setup", "ndp", "v4");
            foreach (string name in new[] { "Full", "full" })
            {
                Directory.CreateDirectory(Path.Combine(v4, name));
                File.WriteAllText(Path.Combine(v4, name, "values.xml"), "<values><value name=\"Version\" type=\"string\">4.8.1</value></values>");
            }
            ProcessStartInfo info = new ProcessStartInfo("mono", Path.Combine(AgentProcess.RunDir, "NETVersionChecker.exe"))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            info.EnvironmentVariables["MONO_REGISTRY_PATH"] = registry;
            Process p = Process.Start(info);
            string output = p.StandardOutput.ReadToEnd().Trim();
            p.WaitForExit();
            Directory.Delete(registry, true);
            Assert.Equal("4.8.1;Full", output);
            Assert.Equal(1, p.ExitCode);
        }
    }
}
