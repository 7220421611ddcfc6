/*
 * Starts the agent from a new copy for each test and checks how it boots and reboots, through its
 * HTTP routes, its printed output and the files in its folder. The tests cover serving routes and
 * error codes, a port given on the command line, the test argument, merging Config.sample into
 * Config, moving to a new port through /Listener with its daemons stopped, and copying files from
 * an update folder both at start and while running. Each test disposes its AgentProcess, which
 * kills whatever it started and deletes the copy.
 */
using System.IO;
using Newtonsoft.Json;
using Xunit;

namespace SmartAgent.Tests
{
    /// <summary>The program's start, its command line, the Config.sample merge, port change, daemons and updates.</summary>
    public class BootTests
    {
        [Fact]
        public void StartedProgramServesRoutesAndAnswersErrors()
        {
            using (AgentProcess agent = new AgentProcess().Start())
            {
                // The assertion expects a.txt to be the only match for *.txt in the copy's root,
                // and expects the listing as a JSON string array of full paths.
                File.WriteAllText(Path.Combine(agent.Dir, "a.txt"), "");
                var ok = agent.Get("/Elenco?folder=" + agent.Dir + "&filter=*.txt");
                Assert.Equal(200, ok.Item1);
                Assert.Equal(new[] { Path.Combine(agent.Dir, "a.txt") }, JsonConvert.DeserializeObject<string[]>(ok.Item2));

                // An unknown route answers 404, as opposed to the 500 given when a route throws.
                Assert.Equal(404, agent.Get("/NoSuchRoute").Item1);
                // Elenco checks nothing: without a folder it throws, and the agent answers 500.
                Assert.Equal(500, agent.Get("/Elenco").Item1);
            }
        }

        [Fact]
        public void PortArgumentRewritesTheConfigurationBeforeBooting()
        {
            using (AgentProcess agent = new AgentProcess())
            {
                // A fresh free port is passed as the only argument; wait is false because Start
                // would accept the listener line for any port, not only this one.
                int port = AgentProcess.FreePort();
                agent.Start(port.ToString(), wait: false);
                agent.WaitFor(() => agent.Output.Contains("SmartAgent in ascolto su http://localhost:" + port), "the new port");
                // The argument is written back into the copy's config, not only used for this run.
                Assert.Equal(port.ToString(), agent.GetAppSetting("ServerPort"));
                // The new port is passed explicitly because Port still holds the one the
                // constructor picked.
                Assert.Equal(200, agent.Get("/Elenco?folder=" + agent.Dir + "&filter=*.none", port).Item1);
            }
        }

        [Fact]
        public void TestArgumentBootsNothing()
        {
            // With the test argument the program exits on its own with code 1 before the bootstrap
            // logs its start; 30 seconds bounds the wait.
            using (AgentProcess agent = new AgentProcess().Start("test", wait: false))
            {
                Assert.True(agent.WaitForExit(30000));
                Assert.Equal(1, agent.ExitCode);
                Assert.DoesNotContain("BootStrap start", agent.Output);
            }
        }

        [Fact]
        public void ConfigSampleIsMergedIntoConfigAndDeleted()
        {
            using (AgentProcess agent = new AgentProcess())
            {
                // The sample beside Config carries a new template, a setting that clashes with
                // Config (a) and one that does not (b), a command, a daemon, and routes in which
                // /Elenco is renamed /Files.
                string sample = Path.Combine(agent.Dir, "Config.sample");
                Directory.CreateDirectory(Path.Combine(sample, "templates"));
                File.WriteAllText(Path.Combine(sample, "templates", "new.rdp"), "new");
                File.WriteAllText(Path.Combine(agent.ConfigDir, "settings.xml"), "<settings><setting key=\"a\" value=\"mine\"/></settings>");
                File.WriteAllText(Path.Combine(sample, "settings.xml"), "<settings><setting key=\"a\" value=\"sample\"/><setting key=\"b\" value=\"2\"/></settings>");
                File.WriteAllText(Path.Combine(sample, "Commands.xml"), "<commands><command key=\"ls\" path=\"/bin/ls\"/></commands>");
                File.WriteAllText(Path.Combine(sample, "Daemons.xml"),
                    "<daemons><daemon clazz=\"SmartAgent.DummyDaemonExecutor\" active=\"true\"><params><param name=\"Sleep\" value=\"1\"/><param name=\"Extra\" value=\"x\"/></params></daemon></daemons>");
                File.WriteAllText(Path.Combine(sample, "Routes.xml"), File.ReadAllText(Path.Combine(agent.ConfigDir, "Routes.xml")).Replace("/Elenco", "/Files"));
                agent.Start();

                // After start the sample folder is gone, its new files are copied in, and an
                // existing setting keeps its value (a stays mine) while a missing key is added (b
                // becomes 2).
                Assert.False(Directory.Exists(sample));
                Assert.Equal("new", File.ReadAllText(Path.Combine(agent.ConfigDir, "templates", "new.rdp")));
                string settings = File.ReadAllText(Path.Combine(agent.ConfigDir, "settings.xml"));
                Assert.Contains("key=\"a\" value=\"mine\"", settings);
                Assert.Contains("key=\"b\" value=\"2\"", settings);
                Assert.Contains("key=\"ls\" path=\"/bin/ls\"", File.ReadAllText(Path.Combine(agent.ConfigDir, "Commands.xml")));
                // The assertions expect the existing daemon values to win (active false and Sleep
                // 10000, against the sample's true and 1), while Extra, which only the sample has,
                // is added.
                string daemons = File.ReadAllText(Path.Combine(agent.ConfigDir, "Daemons.xml"));
                Assert.Contains("active=\"false\"", daemons);
                Assert.Contains("name=\"Sleep\" value=\"10000\"", daemons);
                Assert.Contains("name=\"Extra\" value=\"x\"", daemons);
                // Routes.xml is expected to come from the sample as a whole: /Files answers and
                // /Elenco is gone.
                Assert.Equal(200, agent.Get("/Files?folder=" + agent.Dir + "&filter=*.none").Item1);
                Assert.Equal(404, agent.Get("/Elenco?folder=" + agent.Dir + "&filter=*.none").Item1);
            }
        }

        [Fact]
        public void ListenerRouteRebootsTheAgentOnTheNewPortAndStopsItsDaemons()
        {
            using (AgentProcess agent = new AgentProcess())
            {
                string daemons = Path.Combine(agent.ConfigDir, "Daemons.xml");
                // Activates the daemons in the copy's config and cuts their 10000 interval to 200,
                // so the dummy daemon prints often; three of its lines show it is running before
                // the port change.
                File.WriteAllText(daemons, File.ReadAllText(daemons).Replace("active=\"false\"", "active=\"true\"").Replace("10000", "200"));
                agent.Start();
                agent.WaitFor(() => agent.Count("Executing Dummy Daemon") >= 3, "the daemon's lines");

                int port = AgentProcess.FreePort();
                try
                {
                    agent.Get("/Listener?port=" + port);
                }
                catch (System.Net.WebException)
                {
                    // The request that changes the port loses its listener and gets no answer.
                }
                // The reboot's lines arrive on the same captured streams, so the wait reads them
                // from Output.
                agent.WaitFor(() => agent.Output.Contains("SmartAgent in ascolto su http://localhost:" + port), "the reboot");
                // The daemons started by the first boot are stopped by the reboot.
                Assert.Contains("Dummy Daemon Stopped!", agent.Output);
                Assert.Equal(200, agent.Get("/Elenco?folder=" + agent.Dir + "&filter=*.none", port).Item1);
                Assert.Equal(port.ToString(), agent.GetAppSetting("ServerPort"));
            }
        }

        [Fact]
        public void UpdateAtStartCopiesChangedFilesAndHotUpdateReboots()
        {
            using (AgentProcess agent = new AgentProcess())
            {
                // The update folder inside the copy holds Config/External.txt naming extra.txt,
                // plus extra.txt itself; PathUpdate points at it and both update switches are
                // turned on.
                string update = Path.Combine(agent.Dir, "update");
                Directory.CreateDirectory(Path.Combine(update, "Config"));
                File.WriteAllText(Path.Combine(update, "Config", "External.txt"), "extra.txt\n");
                File.WriteAllText(Path.Combine(update, "extra.txt"), "from update");
                agent.SetAppSetting("PathUpdate", update);
                agent.SetAppSetting("UpdateAssemblies", "true");
                agent.SetAppSetting("HotUpdateAssemblies", "true");
                agent.Start();

                // The update at start has already copied extra.txt into the copy's root by the
                // time Start sees the listener line.
                Assert.Equal("from update", File.ReadAllText(Path.Combine(agent.Dir, "extra.txt")));
                // Each ask writes a new file (new0.txt, new1.txt and so on), so every retry is a
                // change the hot update can see; a second listener line means the agent rebooted.
                int written = 0;
                agent.Until(() => File.WriteAllText(Path.Combine(update, "new" + written++ + ".txt"), "x"),
                            () => agent.Count("SmartAgent in ascolto") >= 2, "the hot update's reboot");
                // The hot update logs its preparation, and the rebooted agent still serves routes
                // on the same port.
                Assert.Contains("Prepare for updating.", agent.Output);
                Assert.Equal(200, agent.Get("/Elenco?folder=" + agent.Dir + "&filter=*.none").Item1);
            }
        }
    }
}
