/*
 * Drives the archiving window that /Sostitutiva opens, through clicks and typed text from the
 * Desktop helpers, while the HTTP call waits in the background until the window closes. NewSession
 * writes a session folder whose data.xml lists two documents and the output folder, with extra XML
 * configuration (FTP, time stamp, remote signing) appended. Open starts the call and waits for the
 * window. One test archives with the software card over plain FTP and then runs the viewer left in
 * the output. The other cancels one session, then archives another with remote signing, a time
 * stamp and SFTP. Each test builds its own SignatureFixture, so each gets a fresh agent.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace SmartAgent.Tests
{
    /// <summary>
    /// The archiving window opened by /Sostitutiva (under Xvfb), signing with the software card or through the remote
    /// signing and time stamp stand-ins, uploading to a local FTP or SFTP server; then the viewer program on the output folder.
    /// </summary>
    [Collection("Desktop")]
    public class SostitutivaTests
    {
        /// <summary>A session folder with data.xml for two documents (Doc1.pdf, Doc2.pdf); returns the session folder.</summary>
        private static string NewSession(string root, string output, string extra)
        {
            // docs holds the files to archive and session holds data.xml, both under root. The
            // output folder is passed separately so that it can be left nonexistent.
            string docs = Path.Combine(root, "docs");
            string session = Path.Combine(root, "sessione");
            Directory.CreateDirectory(docs);
            Directory.CreateDirectory(session);
            string records = "";
            // Record i carries Numero i, a date on day i and Cliente "cliente i", plus the path of
            // Doci.pdf.
            for (int i = 1; i <= 2; i++)
            {
                File.WriteAllText(Path.Combine(docs, "Doc" + i + ".pdf"), "documento " + i);
                records += "<Record><Fields>" +
                    "<Field><Name>Numero</Name><Id>1</Id><Type>Integer</Type><Value xsi:type=\"xsd:int\">" + i + "</Value></Field>" +
                    "<Field><Name>Data</Name><Id>2</Id><Type>Date</Type><Value xsi:type=\"xsd:dateTime\">2026-12-0" + i + "T00:00:00</Value></Field>" +
                    "<Field><Name>Cliente</Name><Id>3</Id><Type>String</Type><Value xsi:type=\"xsd:string\">cliente " + i + "</Value></Field>" +
                    "</Fields><File>" + Path.Combine(docs, "Doc" + i + ".pdf") + "</File></Record>";
            }
            // {0} is filled with the role, so Responsible and Delegate describe the same person in
            // two roles.
            string user = "<Name>Mario</Name><Surname>Rossi</Surname><TaxCode>RSSMRA80A01H501U</TaxCode><Role>{0}</Role>";
            // extra is placed after AbsoluteOutputFolder, inside the root element, so callers add
            // configuration elements as plain XML.
            File.WriteAllText(Path.Combine(session, "data.xml"),
                "<SostitutivaDataAndConfiguration xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">" +
                "<Data><Records>" + records + "</Records><Family><Name>Fatture</Name><Id>1</Id><Fields/></Family><Description/>" +
                "<Responsible>" + string.Format(user, "Responsabile") + "</Responsible><Delegate>" + string.Format(user, "Delegato") + "</Delegate></Data>" +
                "<AbsoluteOutputFolder>" + output + "</AbsoluteOutputFolder>" + extra + "</SostitutivaDataAndConfiguration>");
            return session;
        }

        private static Task<Tuple<int, string>> Open(AgentProcess agent, string session)
        {
            // /Sostitutiva answers only once the window closes, so the call runs in the
            // background. The task is returned to the caller, which waits on it after driving the
            // window.
            Task<Tuple<int, string>> call = Http.Background(() => agent.Get("/Sostitutiva?path=" + session));
            // Waiting for the window keeps later clicks from firing before it exists.
            Desktop.Window(agent, "Sostitutiva");
            return call;
        }

        private static void TypeDescriptionAndArchive(AgentProcess agent, string description)
        {
            // Focuses the session description field before the text is typed into it.
            Desktop.Click(agent, "Descrizione sessione", 30, 25);
            Desktop.Xdotool("type \"" + description + "\"");
            // Clicking the Sostitutiva button starts archiving, and the typed description is later
            // expected in notSigned.xml.
            Desktop.Click(agent, "Sostitutiva");
        }

        [Fact]
        public void SmartCardSessionIsArchivedUploadedAndCheckedByTheViewer()
        {
            // A fixture of its own is built here, inside using, so the agent and both remote stubs
            // are stopped when the test ends.
            using (SignatureFixture signatures = new SignatureFixture())
            {
                AgentProcess agent = signatures.Agent;
                string ftpRoot = Path.Combine(agent.Dir, "ftp");
                Directory.CreateDirectory(ftpRoot);
                int ftpPort = AgentProcess.FreePort();
                // pyftpdlib serves ftpRoot with write access (-w) for ftpuser/ftppass on a free
                // port.
                Process ftp = Process.Start(new ProcessStartInfo("/usr/bin/python3", "-m pyftpdlib -p " + ftpPort + " -u ftpuser -P ftppass -w -d " + ftpRoot)
                    { UseShellExecute = false });
                try
                {
                    // Waits until the FTP server accepts connections before any upload is
                    // attempted.
                    StubProcess.WaitForPort(ftpPort, "pyftpdlib");
                    Assert.Contains("<Name>Fatture</Name>", agent.Get("/SostitutivaFamilies").Item2);
                    // Both refusals come back without a window: the first for a folder that does
                    // not exist, the second for the certificate folder, which has no data.xml.
                    Assert.Equal(Tuple.Create(500, "\"La directory /nessuna non esiste.\""), agent.Get("/Sostitutiva?path=/nessuna"));
                    Assert.Equal(Tuple.Create(500, "\"File data.xml non trovato.\""), agent.Get("/Sostitutiva?path=" + signatures.Certs));

                    string output = Path.Combine(agent.Dir, "uscita");
                    // Secure false selects plain FTP against the pyftpdlib server.
                    string session = NewSession(Path.Combine(agent.Dir, "archivio"), output,
                        "<FTPCredential><URL>127.0.0.1:" + ftpPort + "</URL><User>ftpuser</User><Password>ftppass</Password><Secure>false</Secure></FTPCredential>");
                    Task<Tuple<int, string>> call = Open(agent, session);
                    TypeDescriptionAndArchive(agent, "Sessione di prova");
                    // The upload's message, then the success message.
                    Desktop.Dismiss(agent, "OK");
                    Desktop.Dismiss(agent, "OK");
                    // Allows 30 seconds for the call to return after the last dialog. The body is
                    // an empty JSON string.
                    Assert.True(call.Wait(30000));
                    Assert.Equal(Tuple.Create(200, "\"\""), call.Result);

                    // notSigned.xml must carry the description typed into the window.
                    Assert.Contains("<Description>Sessione di prova</Description>", File.ReadAllText(Path.Combine(output, "notSigned.xml")));
                    // Each path's last 8 characters are the file name, since "Doc1.pdf" is 8
                    // characters long. Sorting makes the check independent of listing order.
                    Assert.Equal(new[] { "Doc1.pdf", "Doc2.pdf" }, Directory.GetFiles(Path.Combine(output, "files")).Select(f => f.Substring(f.Length - 8)).OrderBy(f => f));
                    // signed.p7m must name the card's certificate as signer.
                    Assert.Contains("RSSMRA80A01H501U", agent.Get("/SmartCardSignersInfo?mode=2&data=&source=" + Path.Combine(output, "signed.p7m")).Item2);
                    // The viewer and its library are expected beside the archive, where Viewer
                    // runs them.
                    Assert.True(File.Exists(Path.Combine(output, "SostitutivaViewer.exe")) && File.Exists(Path.Combine(output, "SmartAgentCommon.dll")));
                    // Exactly one zip must have reached the FTP root.
                    Assert.Single(Directory.GetFiles(ftpRoot, "*.zip"));

                    // A second session into the same, now full, output folder is refused.
                    Assert.Equal(Tuple.Create(500, "\"La directory di output deve essere vuota o non esistere.\""), agent.Get("/Sostitutiva?path=" + session));

                    // Runs the viewer on this output while the agent is still up.
                    Viewer(agent, output);
                }
                finally
                {
                    // The FTP server is killed in finally, so a failed assertion does not leave it
                    // running.
                    ftp.Kill();
                }
            }
        }

        /// <summary>The viewer in the output folder: MD5 check, OK and then an error once a file changes; Annulla closes it.</summary>
        private static void Viewer(AgentProcess agent, string output)
        {
            // Runs under mono with the output folder as working directory, where the viewer and
            // its library sit.
            using (Process viewer = Process.Start(new ProcessStartInfo("mono", "SostitutivaViewer.exe") { WorkingDirectory = output, UseShellExecute = false }))
            {
                try
                {
                    // The title joins Sostitutiva with the family name written in data.xml.
                    Desktop.Window(agent, "Sostitutiva Fatture");
                    Desktop.Click(agent, "Controlla MD5");
                    // With the files untouched, the MD5 check reports Ok.
                    Desktop.Window(agent, "Ok");
                    Desktop.Dismiss(agent, "OK");

                    // Appending to one archived file changes its MD5, so the next check must show
                    // Errore.
                    File.AppendAllText(Directory.GetFiles(Path.Combine(output, "files")).First(), "modificato");
                    Desktop.Click(agent, "Controlla MD5");
                    Desktop.Window(agent, "Errore");
                    Desktop.Dismiss(agent, "OK");
                    Desktop.Click(agent, "Annulla");
                    // Annulla must end the viewer process within 30 seconds.
                    Assert.True(viewer.WaitForExit(30000));
                }
                finally
                {
                    // The viewer is killed only if it is still running, so a failed step does not
                    // leave its window open for other desktop tests.
                    if (!viewer.HasExited)
                    {
                        viewer.Kill();
                    }
                }
            }
        }

        [Fact]
        public void RemoteSignedSessionIsTimeStampedAndCancelClosesWithoutArchiving()
        {
            // The time stamp and SFTP stubs live only for this test. The remote signing stub comes
            // from the fixture.
            using (SignatureFixture signatures = new SignatureFixture())
            using (StubProcess tsa = new StubProcess("tsa/tsa_stub.py", AgentProcess.FreePort(), "--user tsa --password segreta"))
            using (StubProcess sftp = new StubProcess("sftp/sftp_stub.py", AgentProcess.FreePort(), "--user ftpuser --password ftppass"))
            {
                AgentProcess agent = signatures.Agent;
                string cancelled = Path.Combine(agent.Dir, "annullata");
                // The first session has no extra configuration, and its output folder does not
                // exist yet.
                Task<Tuple<int, string>> call = Open(agent, NewSession(Path.Combine(agent.Dir, "prima"), cancelled, ""));
                // Annulla closes the window. The call still answers 200 with an empty string, and
                // the output folder is never created.
                Desktop.Click(agent, "Annulla");
                Assert.True(call.Wait(30000));
                Assert.Equal(Tuple.Create(200, "\"\""), call.Result);
                Assert.False(Directory.Exists(cancelled));

                string output = Path.Combine(agent.Dir, "firmata");
                // In the second session, TsaUrl points at the stub's /tsa with its credentials.
                // ArubaInfo carries everything remote signing needs except the OTP, and Secure
                // true sends the upload over SFTP.
                call = Open(agent, NewSession(Path.Combine(agent.Dir, "seconda"), output,
                    "<TsaUrl>" + tsa.Url + "tsa</TsaUrl><TsaUser>tsa</TsaUser><TsaPassword>segreta</TsaPassword>" +
                    "<ArubaInfo><Url>" + signatures.Aruba.Url + "</Url><CertID>AS0</CertID><TypeHSM>COSIGN</TypeHSM><TypeOtpAuth>frRTSd</TypeOtpAuth>" +
                    "<User>utente</User><UserPwd>segreta</UserPwd><Transport>BYNARYNET</Transport></ArubaInfo>" +
                    "<FTPCredential><URL>127.0.0.1:" + sftp.Port + "</URL><User>ftpuser</User><Password>ftppass</Password><Secure>true</Secure></FTPCredential>"));
                TypeDescriptionAndArchive(agent, "Firma remota");
                // Because the OTP is not in the configuration, the window asks for it. 123456 is
                // the code the remote signing stub accepts.
                Desktop.Window(agent, "OTP");
                Desktop.Xdotool("type 123456");
                Desktop.Dismiss(agent, "OK");
                // The secure upload's message, then the success message.
                Desktop.Dismiss(agent, "OK");
                Desktop.Dismiss(agent, "OK");
                Assert.True(call.Wait(30000));

                string signed = Path.Combine(output, "signed.p7m");
                // The remote signing stub signs with the card key, so the card's tax code appears
                // in the signer list.
                Assert.Contains("RSSMRA80A01H501U", agent.Get("/SmartCardSignersInfo?mode=2&data=&source=" + signed).Item2);
                // openssl prints the CMS structure. A timeStampToken attribute in it shows the
                // time stamp was added to the signature.
                Process print = Process.Start(new ProcessStartInfo("openssl", "cms -cmsout -print -inform DER -in " + signed) { UseShellExecute = false, RedirectStandardOutput = true });
                Assert.Contains("id-smime-aa-timeStampToken", print.StandardOutput.ReadToEnd());
                // tmp.p7m must not remain in the output once archiving ends.
                Assert.False(File.Exists(Path.Combine(output, "tmp.p7m")));
                // The SFTP stub must have stored exactly one zip in its folder.
                Assert.Single(Directory.GetFiles(sftp.Dir, "*.zip"));
            }
        }
    }
}
