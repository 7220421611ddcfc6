/*
 * Exercises the agent's signature routes end to end over HTTP: extracting and verifying .p7m
 * files, listing signers, downloading a signed outcome behind Basic credentials, building and
 * opening encrypted Fattura4PA bundles, signing and posting a file, and remote signing with an
 * OTP. SignatureFixture starts one agent, the HTTP stub and the remote signing stub once for the
 * class. It makes every certificate in one shared folder with openssl before the agent starts,
 * because the card path and PIN reach the agent through its environment. Tests share that folder,
 * so each uses its own file names. Each answer is a status plus a JSON-encoded string body.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SmartAgent.Tests
{
    /// <summary>
    /// A started agent whose smart card is a software certificate (PKNET_CARD), with openssl.exe on PATH, the HTTP
    /// stand-in (Basic credentials under /secure/) and the remote signing stand-in.
    /// </summary>
    public sealed class SignatureFixture : IDisposable
    {
        /// <summary>
        /// Order matters here. The certificates come first because the remote signing stub is
        /// started with the card's key and certificate, and the agent's environment points at
        /// card.p12. The agent starts last so that it sees that environment.
        /// </summary>
        public SignatureFixture()
        {
            Agent = new AgentProcess();
            Certs = Path.Combine(Agent.Dir, "certs");
            Directory.CreateDirectory(Certs);
            // The card certificate's subject carries a serialNumber with a prefixed tax code, and
            // the signer tests expect the agent to report the part after the prefix. With -nodes,
            // card.key stays unencrypted, so later openssl cms calls can sign with it without a
            // password.
            OpenSsl("req -x509 -newkey rsa:2048 -nodes -days 30 -subj \"/CN=Mario Rossi/serialNumber=TINIT-RSSMRA80A01H501U\" -keyout card.key -out card.crt");
            // Packs the key and certificate into card.p12 with the SHA1/3DES PBE algorithms and a
            // SHA-1 MAC, protected by 1234, the same value given to the agent as PKNET_PIN below.
            OpenSsl("pkcs12 -export -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1 -inkey card.key -in card.crt -out card.p12 -passout pass:1234");
            // sig and rec are the Fattura4PA signer and recipient. Their keys are encrypted with
            // pwd (no -nodes), which is the certpwd the bundle tests send.
            foreach (string who in new[] { "sig", "rec" })
            {
                OpenSsl("req -x509 -newkey rsa:2048 -days 30 -subj /CN=" + who + " -keyout " + who + ".key -out " + who + ".crt -passout pass:pwd");
                // Each .pem holds the certificate followed by its encrypted key, so the agent gets
                // both from one path.
                File.WriteAllText(Cert(who + ".pem"), File.ReadAllText(Cert(who + ".crt")) + File.ReadAllText(Cert(who + ".key")));
            }
            // This stub keeps what it receives in its Dir, and paths under /secure/ demand the
            // Basic credentials mu/mp.
            Stub = new StubProcess("http/http_stub.py", AgentProcess.FreePort(), "--user mu --password mp");
            // The remote signing stub signs with the card's own key and certificate, so its
            // signatures name the same signer as local ones, and it takes 123456 as the OTP.
            Aruba = new StubProcess("aruba/aruba_stub.py", AgentProcess.FreePort(),
                "--cert " + Cert("card.crt") + " --key " + Cert("card.key") + " --user utente --password segreta --otp 123456");
            Agent.Environment["PKNET_CARD"] = Cert("card.p12");
            Agent.Environment["PKNET_PIN"] = "1234";
            // The folder is appended after the inherited PATH, so it only supplies programs that
            // no earlier folder already has.
            Agent.Environment["PATH"] = System.Environment.GetEnvironmentVariable("PATH") + ":" + Path.Combine(AgentProcess.Root, "stubs", "openssl");
            Agent.Start();
        }

        public AgentProcess Agent { get; }

        public StubProcess Stub { get; }

        public StubProcess Aruba { get; }

        public string Certs { get; }

        public string Cert(string name) => Path.Combine(Certs, name);

        /// <summary>Runs Debian's openssl in the certificates' folder.</summary>
        public void OpenSsl(string args)
        {
            // Standard error is read to the end before WaitForExit, so a full pipe cannot block
            // the child.
            Process p = Process.Start(new ProcessStartInfo("openssl", args) { WorkingDirectory = Certs, UseShellExecute = false, RedirectStandardError = true });
            p.StandardError.ReadToEnd();
            p.WaitForExit();
        }

        public void Dispose()
        {
            // Each StubProcess also deletes its own folder when disposed.
            Agent.Dispose();
            Stub.Dispose();
            Aruba.Dispose();
        }
    }

    /// <summary>
    /// With IClassFixture, xUnit builds one SignatureFixture for all tests in this class and
    /// disposes it after the last one, so the agent and the certificate folder carry over between
    /// tests.
    /// </summary>
    public class SignatureTests : IClassFixture<SignatureFixture>
    {
        private readonly SignatureFixture fixture;
        private readonly AgentProcess agent;

        public SignatureTests(SignatureFixture fixture)
        {
            this.fixture = fixture;
            agent = fixture.Agent;
        }

        /// <summary>A .p7m made by openssl with the card's certificate.</summary>
        private string SignedFile(string name, string content)
        {
            // The plain file is signed with the card key into an attached (-nodetach) DER .p7m
            // with a SHA-256 digest, then deleted. A test that later finds the file therefore has
            // proof that the agent extracted it.
            File.WriteAllText(fixture.Cert(name), content);
            fixture.OpenSsl("cms -sign -nodetach -binary -outform DER -md sha256 -in " + name + " -out " + name + ".p7m -signer card.crt -inkey card.key");
            File.Delete(fixture.Cert(name));
            return fixture.Cert(name + ".p7m");
        }

        [Fact]
        public void ExtractFileFromP7mWritesTheContentBesideIt()
        {
            string p7m = SignedFile("estratto.txt", "contenuto firmato");
            // The body is the JSON-serialized output path: for estratto.txt.p7m it is estratto.txt
            // in the same folder.
            var answer = agent.Get("/ExtractFileFromP7m?pathp7m=" + p7m);
            Assert.Equal(Tuple.Create(200, JsonConvert.SerializeObject(fixture.Cert("estratto.txt"))), answer);
            Assert.Equal("contenuto firmato", File.ReadAllText(fixture.Cert("estratto.txt")));

            // Plain text in place of the .p7m cannot be read as CMS, so the agent answers 500.
            File.WriteAllText(p7m, "non firmato");
            Assert.Equal(500, agent.Get("/ExtractFileFromP7m?pathp7m=" + p7m).Item1);
            Assert.Equal(Tuple.Create(500, "\"Parametro PATHP7M mancante\""), agent.Get("/ExtractFileFromP7m"));
        }

        [Fact]
        public void SmartCardSignersInfoListsTheSignerFromItsCertificate()
        {
            string p7m = SignedFile("firmatari.txt", "x");
            // mode=2 takes source as a file path, and data is sent empty. The body is a JSON
            // string holding XML, and the hash OID it lists must match the digest SignedFile asked
            // for.
            string xml = JsonConvert.DeserializeObject<string>(agent.Get("/SmartCardSignersInfo?mode=2&data=&source=" + p7m).Item2);
            Assert.Contains("<FISCAL_CODE>RSSMRA80A01H501U</FISCAL_CODE>", xml);
            Assert.Contains("CN=Mario Rossi</SUBJECT_DN>", xml);
            Assert.Contains("<HASH_ALG_OID>2.16.840.1.101.3.4.2.1</HASH_ALG_OID>", xml);

            // mode=0 sends the same signature as Base64 in the request body, URL-encoded because
            // Base64 can contain + and /. The XML must be identical to the path form's.
            string posted = JsonConvert.DeserializeObject<string>(Http.Send("http://localhost:" + agent.Port + "/SmartCardSignersInfoPost",
                "mode=0&data=&source=" + HttpUtility.UrlEncode(Convert.ToBase64String(File.ReadAllBytes(p7m)))).Item2);
            Assert.Equal(xml, posted);
            Assert.Equal(Tuple.Create(500, "\"Parametro source mancante\""), agent.Get("/SmartCardSignersInfo?mode=2"));
        }

        [Fact]
        public void SmartCardVerifyWritesTheContentOrPostsItToTheCallback()
        {
            string p7m = SignedFile("verificato.txt", "verificato");
            // With mode=2 the verified content is written beside the .p7m and its path is
            // answered, as for ExtractFileFromP7m.
            Assert.Equal(JsonConvert.SerializeObject(fixture.Cert("verificato.txt")), agent.Get("/SmartCardVerify?mode=2&source=" + p7m).Item2);
            Assert.Equal("verificato", File.ReadAllText(fixture.Cert("verificato.txt")));

            // With mode=0 the agent posts the content as a file to url_callback (the stub's
            // /verifica) and answers with what the stub replied, a JSON record of that request.
            string reply = JsonConvert.DeserializeObject<string>(agent.Get("/SmartCardVerify?mode=0&url_callback=" + fixture.Stub.Url + "verifica&source=" +
                HttpUtility.UrlEncode(Convert.ToBase64String(File.ReadAllBytes(p7m)))).Item2);
            JObject stored = JObject.Parse(reply);
            Assert.Equal("/verifica", (string)stored["path"]);
            // 10 is the byte length of "verificato", so the callback received the extracted
            // content, not the .p7m.
            Assert.Equal(10, (int)stored["files"]["attachment"]["size"]);

            // mode=0 without url_callback is refused with its own message.
            Assert.Equal(Tuple.Create(500, "\"Parametro url_callback mancante (obbligatorio se mode=0)\""), agent.Get("/SmartCardVerify?mode=0&source=x"));
        }

        [Fact]
        public void MarcheDigipEsitoInvioDownloadsWithCredentialsAndExtracts()
        {
            // Placing the file in the stub's Dir lets the stub serve it. Asking for it under
            // secure/ makes the stub demand mu/mp.
            File.Copy(SignedFile("esito.xml", "<esito>OK</esito>"), Path.Combine(fixture.Stub.Dir, "esito.p7m"));
            string path = fixture.Cert("ricevuta");
            // The downloaded file is extracted to path plus ".xml", and that path is the answer.
            var answer = agent.Get("/MarcheDigipEsitoInvio?endpoint=" + fixture.Stub.Url + "secure/esito.p7m&user=mu&password=mp&uuid=42&path=" + path);
            Assert.Equal(Tuple.Create(200, JsonConvert.SerializeObject(path + ".xml")), answer);
            Assert.Equal("<esito>OK</esito>", File.ReadAllText(path + ".xml"));

            // The same request with a wrong password is refused by the stub, so the agent answers
            // 500.
            Assert.Equal(500, agent.Get("/MarcheDigipEsitoInvio?endpoint=" + fixture.Stub.Url + "secure/esito.p7m&user=mu&password=no&uuid=42&path=" + path).Item1);
        }

        [Fact]
        public void Fattura4PABundleMadeByCreaOpensWithApri()
        {
            string root = Path.Combine(fixture.Certs, "invio");
            // Two identical support folders are built: SUP for the working bundle and ERR for the
            // wrong-password case, so the failure cannot touch SUP's files.
            foreach (string support in new[] { "SUP", "ERR" })
            {
                Directory.CreateDirectory(Path.Combine(root, support));
                File.WriteAllText(Path.Combine(root, support, "fattura.xml"), "<fattura/>");
                File.WriteAllText(Path.Combine(root, support, support + ".xml"), "<supporto/>");
            }
            // The bundle is signed with sig.pem, unlocked by certpwd, and encrypted for rec. The
            // answer is root/SUP.zip.
            string crea = "/Fattura4PACreaSupportoFTP?path=" + root + "/&supportname=SUP&filelist=fattura.xml&certpwd=pwd&encoding=1" +
                "&signkeypath=" + fixture.Cert("sig.pem") + "&cryptkeypath=" + fixture.Cert("rec.pem") + "&cryptcertpath=" + fixture.Cert("rec.crt");
            Assert.Equal(Tuple.Create(200, JsonConvert.SerializeObject(Path.Combine(root, "SUP.zip"))), agent.Get(crea));
            // A wrong certpwd: openssl fails, and the empty .p7m it leaves is not taken for a signature.
            Assert.Equal(Tuple.Create(500, "\"Errore di firma del file\""), agent.Get(crea.Replace("SUP", "ERR").Replace("certpwd=pwd", "certpwd=sbagliata")));

            string inbox = Path.Combine(fixture.Certs, "ricevuto");
            Directory.CreateDirectory(inbox);
            // The bundle is renamed to .zip.p7m.enc for the opening route.
            File.Copy(Path.Combine(root, "SUP.zip"), Path.Combine(inbox, "SUP.zip.p7m.enc"));
            // Opening decrypts with rec.pem and certpwd and checks against sig.crt. The contents
            // land in a SUP folder beside the received file.
            var opened = agent.Get("/Fattura4PAApriSupportoFTP?supportpath=" + inbox + "&supportname=SUP.zip.p7m.enc&cryptkeypath=" + fixture.Cert("rec.pem") +
                "&certpwd=pwd&cacertpath=" + fixture.Cert("sig.crt"));
            Assert.Equal(200, opened.Item1);
            string signedInvoice = Path.Combine(inbox, "SUP", "fattura.xml.p7m");
            // SUP.xml held <supporto/>. The Replace turns it into <fattura/>, so the comparison
            // shows it arrived unchanged.
            Assert.Equal("<fattura/>", File.ReadAllText(Path.Combine(inbox, "SUP", "SUP.xml")).Replace("supporto", "fattura"));
            // The invoice is still signed inside the bundle. Extracting it must write fattura.xml
            // beside it, which the next line checks.
            Assert.Contains("fattura", agent.Get("/ExtractFileFromP7m?pathp7m=" + signedInvoice).Item2);
            Assert.Equal("<fattura/>", File.ReadAllText(Path.Combine(inbox, "SUP", "fattura.xml")));

            // sig.pem is not the key the bundle was encrypted for, so opening fails.
            var wrongKey = agent.Get("/Fattura4PAApriSupportoFTP?supportpath=" + inbox + "&supportname=SUP.zip.p7m.enc&cryptkeypath=" + fixture.Cert("sig.pem") +
                "&certpwd=pwd&cacertpath=" + fixture.Cert("sig.crt"));
            Assert.Equal(500, wrongKey.Item1);
            // Leaving out certpwd gives its missing-parameter message.
            Assert.Equal(Tuple.Create(500, "\"Parametro CERTPWD mancante\""),
                agent.Get("/Fattura4PAApriSupportoFTP?supportpath=x&supportname=y&cryptkeypath=z&cacertpath=w"));
        }

        [Fact]
        public void Fattura4PAFirmaInvioHTTPSignsAndPostsTheFile()
        {
            File.WriteAllText(fixture.Cert("inviata.xml"), "<inviata/>");
            // The agent signs inviata.xml and posts it to server_url plus server_path. The body is
            // Base64 of the stub's JSON record of that post.
            var answer = agent.Get("/Fattura4PAFirmaInvioHTTP?path=" + fixture.Certs + "/&filename=inviata.xml&server_url=" + fixture.Stub.Url + "&server_path=ricevi");
            Assert.Equal(200, answer.Item1);
            JObject stored = JObject.Parse(System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(JsonConvert.DeserializeObject<string>(answer.Item2))));
            Assert.Equal("inviata.xml.p7m", (string)stored["fields"]["nomeFile"]);
            // The posted "file" field is the Base64 .p7m. Writing it out and extracting it must
            // yield ricevuta.xml with the original content.
            File.WriteAllBytes(fixture.Cert("ricevuta.xml.p7m"), Convert.FromBase64String((string)stored["fields"]["file"]));
            agent.Get("/ExtractFileFromP7m?pathp7m=" + fixture.Cert("ricevuta.xml.p7m"));
            Assert.Equal("<inviata/>", File.ReadAllText(fixture.Cert("ricevuta.xml")));
        }

        [Fact]
        public void FirmaRemotaArubaAnswersAVerifiableP7mOnlyWithTheRightOtp()
        {
            File.WriteAllText(fixture.Cert("remota.txt"), "firma remota");
            // otpPwd comes last and is left empty, so each call can append its own OTP.
            string query = "/FirmaRemotaAruba?url=" + fixture.Aruba.Url + "&docPath=" + fixture.Cert("remota.txt") +
                           "&certID=AS0&typeHSM=COSIGN&typeOtpAuth=frRTSd&user=utente&userPwd=segreta&transport=BYNARYNET&otpPwd=";
            var answer = agent.Get(query + "123456");
            Assert.Equal(200, answer.Item1);
            // The body is a Base64 .p7m, and its signer must be the card's, since the stub signs
            // with the card key.
            File.WriteAllBytes(fixture.Cert("remota.out.p7m"), Convert.FromBase64String(JsonConvert.DeserializeObject<string>(answer.Item2)));
            Assert.Contains("RSSMRA80A01H501U", agent.Get("/SmartCardSignersInfo?mode=2&data=&source=" + fixture.Cert("remota.out.p7m")).Item2);

            // A wrong OTP is refused by the stub, and the agent answers 500.
            Assert.Equal(500, agent.Get(query + "000000").Item1);
            // Removing "&otpPwd=" drops the parameter entirely, which produces the
            // missing-parameter message.
            Assert.Equal(Tuple.Create(500, "\"Parametro OTPPwd mancante\""), agent.Get(query.Replace("&otpPwd=", "")));
        }
    }
}
