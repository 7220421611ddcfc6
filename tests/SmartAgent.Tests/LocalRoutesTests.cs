/*
 * Tests the agent's routes that act on the local machine: file edits, hashing, XSLT, configured
 * commands and remote-app launches, certificate conversion, downloads and uploads through an HTTP
 * stub, a folder dialog, and the parameter checks of mail and LDAP. One LocalRoutesFixture serves
 * the whole class, so every test shares one agent, its folder and the stub. Tests therefore use
 * distinct file names and delete the record files they wait on before acting. The class belongs to
 * the Desktop collection, so xUnit does not run it in parallel with other tests in that
 * collection.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SmartAgent.Tests
{
    /// <summary>One started agent, with the HTTP stand-in on the port that Foto and AssociaProtocollo name (8080).</summary>
    public sealed class LocalRoutesFixture : IDisposable
    {
        /// <summary>
        /// Builds the shared setup in order: the stub first, then the agent's settings, a recording
        /// script, Commands.xml and environment variables, and Agent.Start as the last step, so
        /// that everything is in place before the agent runs.
        /// </summary>
        public LocalRoutesFixture()
        {
            Stub = new StubProcess("http/http_stub.py", 8080);
            Agent = new AgentProcess();
            // RemoteHost is the stub's URL, which is why DownloadFile below takes a path relative
            // to the stub rather than a full URL.
            Agent.SetAppSetting("RemoteHost", Stub.Url);
            Directory.CreateDirectory(Path.Combine(Agent.Dir, ".config"));
            Record = Path.Combine(Agent.Dir, "record.txt");
            // The script overwrites record.txt with its arguments and record.txt.path with the
            // PATH it ran under. Each write ends in a newline, which tests wait for to know that
            // the write is complete.
            File.WriteAllText(Path.Combine(Agent.Dir, "record.sh"), "#!/bin/sh\necho \"$@\" > \"" + Record + "\"\necho \"$PATH\" > \"" + Record + ".path\"\n");
            // The script must be executable for the agent to run it directly. WaitForExit makes
            // sure the mode is set before the agent starts.
            Process.Start("chmod", "+x " + Path.Combine(Agent.Dir, "record.sh")).WaitForExit();
            // Only the key record is configured, so ShellExec with any other cmd answers 412.
            File.WriteAllText(Path.Combine(Agent.ConfigDir, "Commands.xml"),
                "<commands><command key=\"record\" path=\"" + Path.Combine(Agent.Dir, "record.sh") + "\"/></commands>");
            // Appended: the Fattura4PA routes put their openssl folder before the first entry with a Windows separator.
            Agent.Environment["PATH"] = System.Environment.GetEnvironmentVariable("PATH") + ":" + Path.Combine(AgentProcess.Root, "stubs", "mstsc");
            // The script found through the mstsc entry on PATH logs its calls to this file, and
            // RemoteAppExecStartsTheClientOnTheTemplate reads that log.
            Agent.Environment["MSTSC_LOG"] = Path.Combine(Agent.Dir, "mstsc.log");
            Agent.Start();
        }

        public AgentProcess Agent { get; }

        public StubProcess Stub { get; }

        public string Record { get; }

        /// <summary>
        /// The agent is disposed before the stub it talks to.
        /// </summary>
        public void Dispose()
        {
            Agent.Dispose();
            Stub.Dispose();
        }
    }

    [Collection("Desktop")]
    public class LocalRoutesTests : IClassFixture<LocalRoutesFixture>
    {
        private readonly AgentProcess agent;
        private readonly LocalRoutesFixture fixture;

        public LocalRoutesTests(LocalRoutesFixture fixture)
        {
            this.fixture = fixture;
            agent = fixture.Agent;
        }

        /// <summary>
        /// Files land in the shared agent folder, so reusing a name overwrites the earlier content.
        /// </summary>
        private string NewFile(string name, string content)
        {
            string path = Path.Combine(agent.Dir, name);
            File.WriteAllText(path, content);
            return path;
        }

        /// <summary>
        /// HttpUtility.UrlEncode turns spaces into + and non-ASCII characters into UTF-8 percent
        /// escapes.
        /// </summary>
        private static string Q(string value) => HttpUtility.UrlEncode(value);

        [Fact]
        public void AppendFileAddsAtHeadAndTail()
        {
            string path = NewFile("append.txt", "middle\n");
            // %0A is the line feed separating head from the existing middle line. H prepends and T
            // appends with no separator added, as the final text shows.
            Assert.Equal(200, agent.Get("/AppendFile?path=" + path + "&position=H&to_append=head%0A&encoding=utf-8").Item1);
            Assert.Equal(200, agent.Get("/AppendFile?path=" + path + "&position=T&to_append=tail&encoding=utf-8").Item1);
            Assert.Equal("head\nmiddle\ntail", File.ReadAllText(path));

            Assert.Equal("\"Parametro to_append mancante\"", agent.Get("/AppendFile?path=" + path + "&position=T&encoding=utf-8").Item2);
            // A path that does not exist is refused with 500; no file is created.
            var missing = agent.Get("/AppendFile?path=" + path + ".none&position=T&to_append=x&encoding=utf-8");
            Assert.Equal(Tuple.Create(500, "\"File non esistente\""), missing);

            // A Latin-1 file is written in Latin-1; an unknown encoding leaves the file as it was.
            Encoding latin1 = Encoding.GetEncoding("iso-8859-1");
            string latin = Path.Combine(agent.Dir, "latin.txt");
            File.WriteAllBytes(latin, latin1.GetBytes("città\n"));
            // Q sends é as UTF-8 escapes. The file still reads back in Latin-1, so the route
            // decodes the text and writes it in the requested encoding.
            Assert.Equal(200, agent.Get("/AppendFile?path=" + latin + "&position=T&to_append=" + Q("perché") + "&encoding=iso-8859-1").Item1);
            // The unknown encoding name gives 500, and the read-back shows no x was put at the
            // head.
            Assert.Equal(500, agent.Get("/AppendFile?path=" + latin + "&position=H&to_append=x&encoding=nessuna").Item1);
            Assert.Equal("città\nperché", File.ReadAllText(latin, latin1));
        }

        [Fact]
        public void CalculateHashGivesUpperCaseHex()
        {
            string path = NewFile("hash.txt", "abc");
            // The expected values are the well-known SHA-256 and SHA-1 digests of abc, in
            // upper-case hex inside a JSON string.
            Assert.Equal("\"BA7816BF8F01CFEA414140DE5DAE2223B00361A396177A9CB410FF61F20015AD\"",
                agent.Get("/CalculateHash?path=" + path + "&encoding=SHA-256").Item2);
            Assert.Equal("\"A9993E364706816ABA3E25717850C26C9CD0D89D\"", agent.Get("/CalculateHash?path=" + path + "&encoding=SHA-1").Item2);
            // MD5 is not among the accepted names, so the route answers with its generic hash
            // error.
            Assert.Equal(Tuple.Create(500, "\"Errore nel calcolo dell'hash\""), agent.Get("/CalculateHash?path=" + path + "&encoding=MD5"));
        }

        [Fact]
        public void SetMachineNameFromAPostBodyIsReadBackByGetMachineName()
        {
            // Giving a body makes Send POST it form-encoded. The + in the value decodes to a
            // space, as the read-back shows.
            Assert.Equal(200, Http.Send("http://localhost:" + agent.Port + "/SetMachineName", "MACHINE_NAME=postazione+7").Item1);
            Assert.Equal("\"postazione 7\"", agent.Get("/GetMachineName").Item2);
            // A form without MACHINE_NAME is refused.
            Assert.Equal(500, Http.Send("http://localhost:" + agent.Port + "/SetMachineName", "OTHER=1").Item1);
        }

        [Fact]
        public void XmlToHtmlTransformsBesideTheXml()
        {
            string xml = NewFile("doc.xml", "<r><a>valore</a></r>");
            string xsl = NewFile("doc.xsl", "<xsl:stylesheet version=\"1.0\" xmlns:xsl=\"http://www.w3.org/1999/XSL/Transform\">" +
                "<xsl:template match=\"/\"><html><b><xsl:value-of select=\"r/a\"/></b></html></xsl:template></xsl:stylesheet>");
            // The HTML is written next to the XML, with the same name and a .html extension.
            Assert.Equal(200, agent.Get("/XmlToHtml?path_xml=" + xml + "&path_xsl=" + xsl).Item1);
            Assert.Contains("<b>valore</b>", File.ReadAllText(Path.Combine(agent.Dir, "doc.html")));
            // Without path_xsl the route fails.
            Assert.Equal(500, agent.Get("/XmlToHtml?path_xml=" + xml).Item1);
        }

        [Fact]
        public void ShellExecRunsTheConfiguredCommandWithItsArguments()
        {
            // Deleting the record first means the wait below cannot be satisfied by an earlier
            // run.
            File.Delete(fixture.Record);
            // arg_user becomes a -user option placed before the args, which gives the recorded
            // line -user bob x y.
            var ran = agent.Get("/ShellExec?cmd=record&procname=none-running&arg_user=bob&args=" + Q("x y"));
            Assert.Equal(Tuple.Create(201, "\"Processo eseguito\""), ran);
            // The 201 answer does not wait for the script, so the test polls until the record ends
            // with its newline.
            agent.WaitFor(() => File.Exists(fixture.Record) && File.ReadAllText(fixture.Record).EndsWith("\n"), "the command");
            Assert.Equal("-user bob x y", File.ReadAllText(fixture.Record).Trim());

            Assert.Equal(Tuple.Create(412, "\"Comando non configurato\""), agent.Get("/ShellExec?cmd=other&procname=x"));
            // A request with no cmd at all is also refused with 412.
            Assert.Equal(412, agent.Get("/ShellExec?procname=x").Item1);
        }

        [Fact]
        public void Fattura4PARoutesPutTheirOpensslFolderOnThePathOnce()
        {
            // Both routes answer 500 in this setting. Calling each one twice is what would show
            // the folder being added more than once.
            for (int i = 0; i < 2; i++)
            {
                Assert.Equal(500, agent.Get("/Fattura4PAApriSupportoFTP").Item1);
                Assert.Equal(500, agent.Get("/Fattura4PACreaSupportoFTP").Item1);
            }
            File.Delete(fixture.Record + ".path");
            // A recorded child run shows the PATH the agent hands to processes after those calls.
            // Exactly one ;-separated piece of it may start with the agent folder.
            agent.Get("/ShellExec?cmd=record&procname=none-running");
            agent.WaitFor(() => File.Exists(fixture.Record + ".path") && File.ReadAllText(fixture.Record + ".path").EndsWith("\n"), "the command");
            Assert.Single(File.ReadAllText(fixture.Record + ".path").Split(';'), folder => folder.StartsWith(agent.Dir));
        }

        [Fact]
        public void RemoteAppExecStartsTheClientOnTheTemplate()
        {
            // Same -user and args form as ShellExec, but here it ends up on the
            // remoteapplicationcmdline line of the .rdp file the client is started with.
            var ran = agent.Get("/RemoteAppExec?cmd=app&procname=none-running&arg_user=bob&args=" + Q("x y"));
            Assert.Equal(201, ran.Item1);
            string log = Path.Combine(agent.Dir, "mstsc.log");
            agent.WaitFor(() => File.Exists(log) && File.ReadAllText(log).Contains("cmdline"), "the client");
            // The client is called with remoteapp.rdp in the temp folder as its argument.
            Assert.Contains("mstsc " + Path.Combine(Path.GetTempPath(), "remoteapp.rdp"), File.ReadAllText(log));
            Assert.Contains("remoteapplicationcmdline:s:-user bob x y", File.ReadAllText(log));

            // A line break in the arguments adds no setting to the file.
            agent.Get("/RemoteAppExec?cmd=app&procname=none-running&args=" + Q("a\nfull address:s:altro"));
            // The test waits for the second call's text to appear in the log, then checks that it
            // did not arrive as a line of its own.
            agent.WaitFor(() => File.ReadAllText(log).Contains("altro"), "the client");
            Assert.DoesNotContain("\nfull address:s:altro", File.ReadAllText(log));

            // Only the app key is configured for remote apps, so any other cmd answers 412.
            Assert.Equal(Tuple.Create(412, "\"RemoteApp non configurata\""), agent.Get("/RemoteAppExec?cmd=other&procname=x"));
        }

        [Fact]
        public void P12ToPemConvertsWithTheRightPasswordOnly()
        {
            string p12 = Path.Combine(agent.Dir, "cert.p12");
            string key = Path.Combine(agent.Dir, "cert.key");
            // -nodes writes the key unencrypted. The p12 made from it is protected with the
            // password that the first P12ToPem call sends.
            Process.Start("openssl", "req -x509 -newkey rsa:2048 -nodes -subj /CN=test -days 1 -keyout " + key + " -out " + key + ".crt").WaitForExit();
            Process.Start("openssl", "pkcs12 -export -inkey " + key + " -in " + key + ".crt -out " + p12 + " -passout pass:segreta").WaitForExit();

            Assert.Equal("\"OK\"", agent.Get("/P12ToPem?pathp12=" + p12 + "&pathpem=" + p12 + ".pem&password=segreta").Item2);
            Assert.Contains("BEGIN CERTIFICATE", File.ReadAllText(p12 + ".pem"));
            // A wrong password answers KO and writes no file. A missing password is a 500, not KO.
            Assert.Equal("\"KO\"", agent.Get("/P12ToPem?pathp12=" + p12 + "&pathpem=" + p12 + ".bad.pem&password=altra").Item2);
            Assert.False(File.Exists(p12 + ".bad.pem"));
            Assert.Equal(500, agent.Get("/P12ToPem?pathp12=" + p12 + "&pathpem=x.pem").Item1);
        }

        [Fact]
        public void DownloadFileFetchesFromRemoteHostIntoTemp()
        {
            // The stub serves files from its own folder and RemoteHost points at the stub, so
            // url_download is just a name inside that folder.
            File.WriteAllText(Path.Combine(fixture.Stub.Dir, "scaricato.txt"), "contenuto");
            var answer = agent.Get("/DownloadFile?url_download=scaricato.txt&filename=scaricato.txt");
            Assert.Equal(200, answer.Item1);
            // The answer is the local path of the downloaded file, given as a JSON string.
            Assert.Equal("contenuto", File.ReadAllText(JsonConvert.DeserializeObject<string>(answer.Item2)));
            // A filename containing ../ is refused.
            Assert.Equal(Tuple.Create(500, "\"Parametro filename non valido\""), agent.Get("/DownloadFile?url_download=x&filename=../x"));
        }

        [Fact]
        public void HttpRestSendsQueryAndHeaderParameters()
        {
            // Parameters is base64 of an XML list of rows. TYPE Q makes a row a query parameter
            // and TYPE H a header, as the echoed request shows.
            string parameters = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(
                "<ROWS><ROW><NAME>a</NAME><VALUE>1</VALUE><TYPE>Q</TYPE></ROW><ROW><NAME>X-Prova</NAME><VALUE>h</VALUE><TYPE>H</TYPE></ROW></ROWS>"));
            // The stub echoes path, query and headers as JSON. Query values come back as arrays,
            // hence the [0].
            var answer = agent.Get("/HttpRest?Url=" + Q(fixture.Stub.Url) + "&Path=api/voci&Verb=GET&Parameters=" + Q(parameters));
            Assert.Equal(200, answer.Item1);
            JObject echo = JObject.Parse(answer.Item2);
            Assert.Equal("/api/voci", (string)echo["path"]);
            Assert.Equal("1", (string)echo["query"]["a"][0]);
            Assert.Equal("h", (string)echo["headers"]["X-Prova"]);
            // Without Parameters the call fails.
            Assert.Equal(500, agent.Get("/HttpRest?Url=" + Q(fixture.Stub.Url) + "&Path=x&Verb=GET").Item1);
        }

        [Fact]
        public void FotoAndAssociaProtocolloUploadToTheServices()
        {
            string photo = NewFile("foto.jpg", "jpeg");
            // The answer is a JSON string that holds the stub's JSON, hence two parses. The stub
            // stores the uploaded file under its own name in its folder.
            JObject stored = JObject.Parse(JsonConvert.DeserializeObject<string>(agent.Get("/Foto?path=" + photo).Item2));
            Assert.Equal("/TestPF/services/saveFile", (string)stored["path"]);
            Assert.Equal("jpeg", File.ReadAllText(Path.Combine(fixture.Stub.Dir, "foto.jpg")));

            // No path is passed to AssociaProtocollo. The scan is placed under a folder named C:
            // inside the agent folder, where the route finds it.
            Directory.CreateDirectory(Path.Combine(agent.Dir, "C:", "temp"));
            File.WriteAllText(Path.Combine(agent.Dir, "C:", "temp", "scanned.jpg"), "scansione");
            stored = JObject.Parse(JsonConvert.DeserializeObject<string>(agent.Get("/AssociaProtocollo").Item2));
            Assert.Equal("321654987", (string)stored["fields"]["idProtocollo"]);
            Assert.Equal("scansione", File.ReadAllText(Path.Combine(fixture.Stub.Dir, "scanned.jpg")));
        }

        [Fact]
        public void OpenFolderDialogAnswersTheChosenFolderOrNothingOnCancel()
        {
            // OK answers the initial directory as the chosen folder and Cancel an empty string,
            // both with 200.
            Assert.Equal("\"" + agent.Dir + "\"", ChooseFolder("OK"));
            Assert.Equal("\"\"", ChooseFolder("Cancel"));
            // A form that fails on its own thread is answered, and the agent goes on serving.
            Assert.Equal(500, agent.Get("/OpenFolderDialog?initialdirectory=" + agent.Dir + "&title=Cartella&parent_hwnd=abc").Item1);
            // A plain route that still answers after the failed form shows the agent kept serving.
            Assert.Equal(200, agent.Get("/Elenco?folder=" + agent.Dir + "&filter=*.none").Item1);
        }

        private string ChooseFolder(string button)
        {
            // The dialog call blocks until a button is pressed, so it runs on its own thread while
            // Desktop.Click presses the button.
            Task<Tuple<int, string>> call = Http.Background(() => agent.Get("/OpenFolderDialog?initialdirectory=" + agent.Dir + "&title=Cartella"));
            Desktop.Click(agent, button);
            // The wait is bounded at thirty seconds, so a dialog that never closes fails the
            // assertion instead of hanging the test.
            Assert.True(call.Wait(30000));
            Assert.Equal(200, call.Result.Item1);
            return call.Result.Item2;
        }


        [Fact]
        public void SendMailAndLdapAuthCheckTheirParameters()
        {
            // Everything except port is given, so PORT is reported. With only to given, FROM is
            // the one reported.
            Assert.Equal(Tuple.Create(500, "\"Parametro PORT mancante\""),
                agent.Get("/SendMail?from=a@b.it&to=c@d.it&attachment_paths=x&subject=s&priority=HIGH&body=b&host=127.0.0.1"));
            Assert.Equal(Tuple.Create(500, "\"Parametro FROM mancante\""), agent.Get("/SendMail?to=c@d.it"));
            Assert.Equal(Tuple.Create(500, "\"Parametro PASSWORD mancante\""), agent.Get("/LdapAuth?HOST=127.0.0.1&BASE_DN=dc=x&USERNAME=u"));
            // No LDAP server answers: the bind fails and the route says KO.
            Assert.Equal(Tuple.Create(500, "\"KO\""), agent.Get("/LdapAuth?HOST=127.0.0.1:1&BASE_DN=dc=x&USERNAME=u&PASSWORD=p"));
        }
    }
}
