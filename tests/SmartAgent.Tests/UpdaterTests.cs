/*
 * Tests the updater program, which starts the boot program and acts on the word written to
 * action.txt in the agent's config folder (stop, start, restart, forceupdate). It also tests the
 * route that hands an update folder to the updater, and NETVersionChecker. Progress is read from
 * the agent's output, where each "SmartAgent in ascolto" line counts one start. The update test
 * marks a copied boot program as newer by editing its version resource in place. The version
 * checker runs against a Mono registry built in a temporary folder.
 */
using System.Diagnostics;
using System.IO;
using System.Text;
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
            // Writing this file is how these tests send the updater an action.
            File.WriteAllText(Path.Combine(agent.ConfigDir, "action.txt"), action);
        }

        [Fact]
        public void UpdaterStartsTheBootProgramAndFollowsTheActionFile()
        {
            using (AgentProcess agent = StartUpdater(new AgentProcess()))
            {
                // The stop counts as done once /Elenco fails with a WebException, meaning nothing
                // answers on the agent's port.
                agent.Until(() => Action(agent, "stop"),
                            () => { try { agent.Get("/Elenco"); return false; } catch (System.Net.WebException) { return true; } }, "the stop");
                // Two starts in the output: the first launch and this one.
                agent.Until(() => Action(agent, "start"), () => agent.Count("SmartAgent in ascolto") == 2, "the start");
                agent.Until(() => Action(agent, "restart"), () => agent.Count("SmartAgent in ascolto") >= 3, "the restart");
                // The restarted agent answers /Elenco again, with status 500.
                Assert.Equal(500, agent.Get("/Elenco").Item1);
            }
        }

        /// <summary>Makes a copy of the boot program a newer build: its ProductVersion 1.0.0 becomes 1.0.1.</summary>
        private static void MakeNewer(string exe)
        {
            // ISO-8859-1 maps each byte to one character and back, so the binary survives the
            // round trip through a string.
            Encoding bytes = Encoding.GetEncoding("iso-8859-1");
            string text = bytes.GetString(File.ReadAllBytes(exe));
            // Version resources store strings as UTF-16LE. "\0" is a NUL character followed by
            // "1.0.0", separating key from value.
            string version = bytes.GetString(Encoding.Unicode.GetBytes("ProductVersion\01.0.0"));
            Assert.Contains(version, text);
            // The replacement has the same length, so no offset in the file moves.
            File.WriteAllBytes(exe, bytes.GetBytes(text.Replace(version, bytes.GetString(Encoding.Unicode.GetBytes("ProductVersion\01.0.1")))));
        }

        [Fact]
        public void UpdateSmartAgentRouteAnswersThenTheUpdaterCopiesANewerBuildAndRestarts()
        {
            using (AgentProcess agent = new AgentProcess())
            {
                // The update folder mirrors an install: a boot program, a new file and a
                // Config/settings.xml.
                string update = Path.Combine(agent.Dir, "update");
                Directory.CreateDirectory(Path.Combine(update, "Config"));
                File.Copy(Path.Combine(agent.Dir, "SmartAgentBoot.exe"), Path.Combine(update, "SmartAgentBoot.exe"));
                File.WriteAllText(Path.Combine(update, "nuovo.txt"), "nuovo");
                File.WriteAllText(Path.Combine(update, "Config", "settings.xml"), "<settings/>");
                StartUpdater(agent);
                System.Tuple<int, string> ok = System.Tuple.Create(200, "\"OK\"");

                // A newer build: the caller has its answer before the updater stops the agent.
                MakeNewer(Path.Combine(update, "SmartAgentBoot.exe"));
                // The route must answer OK, and a second start must then appear in the output.
                agent.Until(() => Assert.Equal(ok, agent.Get("/updateSmartAgent?updatePath=" + update)),
                            () => agent.Count("SmartAgent in ascolto") >= 2, "the restart after the update");
                // nuovo.txt arrives from the update folder, and settings.xml records updatePath.
                // The next call sends no updatePath and still finds the update folder, which
                // reports that nothing is newer.
                Assert.Equal("nuovo", File.ReadAllText(Path.Combine(agent.Dir, "nuovo.txt")));
                Assert.Contains("value=\"" + update + "\"", File.ReadAllText(Path.Combine(agent.ConfigDir, "settings.xml")));

                // Now the same version: nothing to update.
                agent.Until(() => Assert.Equal(ok, agent.Get("/updateSmartAgent")), () => agent.Output.Contains("Nessun aggiornamento"), "the version check");

                // Forced, the same version is copied again.
                File.WriteAllText(Path.Combine(update, "forzato.txt"), "forzato");
                // forceupdate copies even at the same version, and forzato.txt appearing proves
                // the copy.
                agent.Until(() => Action(agent, "forceupdate"), () => File.Exists(Path.Combine(agent.Dir, "forzato.txt")), "the forced update");
            }
        }

        [Fact]
        public void NetVersionCheckerPrintsTheFrameworkOfTheOnlyVersionKey()
        {
            // A unique folder serves as Mono's registry, so the test neither reads nor changes a
            // shared one.
            string registry = Path.Combine(Path.GetTempPath(), "registry-" + System.Guid.NewGuid().ToString("N"));
            // Mono keeps each key in a folder; it lists names as the folders are written and opens them lower-cased.
            string v4 = Path.Combine(registry, "LocalMachine", "software", "microsoft", "net framework setup", "ndp", "v4");
            // Both spellings hold the same Version, so the value is found whichever folder the
            // lookup reaches.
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
            // MONO_REGISTRY_PATH points Mono's registry at the temporary folder for this child
            // process only.
            info.EnvironmentVariables["MONO_REGISTRY_PATH"] = registry;
            Process p = Process.Start(info);
            // Standard output is read to the end before WaitForExit. The folder is deleted before
            // the assertions, so a failure does not leave it behind.
            string output = p.StandardOutput.ReadToEnd().Trim();
            p.WaitForExit();
            Directory.Delete(registry, true);
            // The output is the version and the key name, separated by a semicolon.
            Assert.Equal("4.8.1;Full", output);
            Assert.Equal(1, p.ExitCode);
        }
    }
}
