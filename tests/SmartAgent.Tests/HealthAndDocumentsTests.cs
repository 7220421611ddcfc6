/*
 * Exercises two groups of agent routes against HTTPS stub servers that the tests start. The WSTS
 * routes send an expenses file, then query the outcome, the error details and a PDF receipt, all
 * by the protocol number the send returned. The Notier routes send fiscal data, list documents and
 * fetch one back by its urn. Each of these routes answers with a JSON string that holds XML, which
 * Answer unwraps. Certificates are made with openssl first: a self-signed one whose key goes to
 * the WSTS stub, and a client certificate signed by the test CA that the Notier stub is told to
 * accept.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Xml.Linq;
using Newtonsoft.Json;
using Xunit;

namespace SmartAgent.Tests
{
    /// <summary>Sistema TS (the four WSTS routes, MTOM over https with Basic credentials) and NoTI-ER (REST with a client certificate).</summary>
    public class HealthAndDocumentsTests
    {
        /// <summary>
        /// Item2 is a JSON string literal whose content is XML. It is deserialized to a plain
        /// string first, and that string is then parsed.
        /// </summary>
        private static XElement Answer(Tuple<int, string> answer)
        {
            return XElement.Parse(JsonConvert.DeserializeObject<string>(answer.Item2));
        }

        [Fact]
        public void ExpensesAreSentAndTheirOutcomeErrorsAndReceiptRead()
        {
            // The agent is created here but started only after cert/SanitelCF.cer is written into
            // its folder, so the certificate is there when the routes read it.
            using (AgentProcess agent = new AgentProcess())
            {
                // The certificate the routes encrypt the PIN and fiscal codes with, read from cert\SanitelCF.cer.
                Directory.CreateDirectory(Path.Combine(agent.Dir, "cert"));
                // -nodes leaves sanitel.key unencrypted, so the stub can be given it as a plain
                // file. The DER copy made next is what the agent reads.
                TestCertificates.OpenSsl(agent.Dir, "req -x509 -newkey rsa:2048 -nodes -days 30 -subj /CN=Sanitel -keyout sanitel.key -out sanitel.pem");
                TestCertificates.OpenSsl(agent.Dir, "x509 -in sanitel.pem -outform DER -out cert/SanitelCF.cer");
                agent.Start();
                // The stub gets the same user, password and PIN that the account query carries,
                // plus the private key paired with the certificate the agent encrypts with.
                using (StubProcess ts = new StubProcess("soap/soap_stub.py", AgentProcess.FreePort(),
                    "--ts-user utente --ts-password segreta --ts-pin 1234567890 --ts-key " + Path.Combine(agent.Dir, "sanitel.key"), https: true))
                {
                    // Base64 may contain +, / and =, which a query would alter, so each value is
                    // URL-encoded after encoding.
                    Func<string, string> b64 = text => HttpUtility.UrlEncode(Convert.ToBase64String(Encoding.UTF8.GetBytes(text)));
                    // The failing cases further down are built by replacing parts of this one
                    // working account: the PIN, the password, the user.
                    string account = "uri=" + ts.Url + "ts/730&user=" + b64("utente") + "&password=" + b64("segreta") + "&pin=1234567890";
                    string expenses = Path.Combine(agent.Dir, "spese.xml");
                    // Two expense documents: one with a valid fiscal code and one with ERRATO.
                    // Hence the outcome counts two sent, one accepted and one error, and the error
                    // CSV names ERRATO.
                    string plain = "<precompilata><proprietario><codiceRegione>080</codiceRegione><codiceAsl>101</codiceAsl><codiceSSA>123456</codiceSSA>" +
                        "<cfProprietario>RSSMRA80A01H501U</cfProprietario></proprietario><documentoSpesa><cfCittadino>BNCNNA85B41H501X</cfCittadino></documentoSpesa>" +
                        "<documentoSpesa><cfCittadino>ERRATO</cfCittadino></documentoSpesa></precompilata>";
                    File.WriteAllText(expenses, plain);

                    // codiceEsito 000 marks acceptance. The protocollo returned here keys every
                    // later WSTS query.
                    XElement receipt = Answer(agent.Get("/WSTesseraSanitaria?" + account + "&path=" + expenses));
                    Assert.Equal("000", (string)receipt.Element("codiceEsito"));
                    string protocol = (string)receipt.Element("protocollo");
                    // The codes are encrypted in what is sent, not in the file, which can be sent again.
                    Assert.Equal(plain, File.ReadAllText(expenses));

                    XElement outcome = Answer(agent.Get("/WSTSEsitiInvii?" + account + "&protocollo=" + protocol)).Element("risultati").Element("risultato");
                    Assert.Equal("File elaborato con errori", (string)outcome.Element("stato"));
                    Assert.Equal("2 1 1", outcome.Element("nInviati").Value + " " + outcome.Element("nAccolti").Value + " " + outcome.Element("nErrori").Value);
                    string today = DateTime.Today.ToString("yyyy-MM-dd");
                    // The same send is also found by date range, using today as both start and end
                    // in yyyy-MM-dd form.
                    Assert.Equal(protocol, (string)Answer(agent.Get("/WSTSEsitiInvii?" + account + "&dataInizio=" + today + "&dataFine=" + today)).Element("risultati").Element("risultato").Element("protocollo"));
                    Assert.Contains("E01 - Nessun invio trovato", agent.Get("/WSTSEsitiInvii?" + account + "&protocollo=99").Item2);

                    string errors = Path.Combine(agent.Dir, "errori");
                    // path names a folder that the route writes a CSV into. Single requires that
                    // exactly one CSV ends up there.
                    Assert.Equal("0", (string)Answer(agent.Get("/WSTSDettaglioErrori?" + account + "&protocollo=" + protocol + "&path=" + errors)).Element("esitoChiamata"));
                    Assert.Contains("ERRATO;Codice fiscale non valido", File.ReadAllText(Directory.GetFiles(errors, "*.csv").Single()));

                    string pdf = Path.Combine(agent.Dir, "ricevuta.pdf");
                    // The route answers with the path it wrote to, which equals the path it was
                    // given. The file must begin with the PDF signature.
                    Assert.Equal(pdf, (string)Answer(agent.Get("/TSRicevutePdf?" + account + "&protocollo=" + protocol + "&path=" + pdf)).Element("pathPdf"));
                    Assert.StartsWith("%PDF", File.ReadAllText(pdf));

                    // A wrong PIN still gets an XML answer with the reason in descrizioneEsito,
                    // while a wrong password, on the next line, gives a bare 500.
                    Assert.Equal("PIN errato", (string)Answer(agent.Get("/WSTesseraSanitaria?" + account.Replace("1234567890", "0000") + "&path=" + expenses)).Element("descrizioneEsito"));
                    Assert.Equal(500, agent.Get("/WSTSEsitiInvii?" + account.Replace(b64("segreta"), b64("altra")) + "&protocollo=" + protocol).Item1);
                    // A user that is not base64 is answered at once, without calling the service.
                    Assert.Equal(Tuple.Create(500, "\"Impossibile decodificare user\""), agent.Get("/WSTSEsitiInvii?" + account.Replace("user=", "user=%25") + "&protocollo=" + protocol));
                }
            }
        }

        [Fact]
        public void FiscalDataIsSentAndDocumentsListedAndRead()
        {
            using (AgentProcess agent = new AgentProcess().Start())
            using (StubProcess notier = new StubProcess("notier/notier_stub.py", AgentProcess.FreePort(),
                "--client-ca " + Path.Combine(TestCertificates.Folder, "ca.crt"), https: true))
            {
                // The client key and certificate are made in the stub's folder and signed by the
                // test CA, the same ca.crt the stub was started with as --client-ca.
                TestCertificates.OpenSsl(notier.Dir, "req -newkey rsa:2048 -nodes -subj /CN=Ente -keyout client.key -out client.csr");
                TestCertificates.OpenSsl(notier.Dir, "x509 -req -in client.csr -CA " + Path.Combine(TestCertificates.Folder, "ca.crt") + " -CAkey " +
                    Path.Combine(TestCertificates.Folder, "ca.key") + " -CAcreateserial -days 30 -out client.crt");
                // The p12 is exported with SHA-1 and 3DES protection instead of openssl's default
                // algorithms. pwd_cert in the account carries its password.
                TestCertificates.OpenSsl(notier.Dir, "pkcs12 -export -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1 -inkey client.key -in client.crt -out client.p12 -passout pass:pwd");
                string account = "endpoint=" + notier.Url + "documenti&path_cert=" + Path.Combine(notier.Dir, "client.p12") + "&pwd_cert=pwd";

                // Two invoices of different years are stored, so listing by Anno below finds only
                // the first. The accented Causale checks that the text comes back unchanged.
                Assert.Equal("\"OK\"", agent.Get("/WSNotierIntegrazioneDatiFiscali?" + account + "&xml=" + HttpUtility.UrlEncode("<Fattura><Numero>12</Numero><Anno>2026</Anno><Causale>Fornitura caffè</Causale></Fattura>")).Item2);
                Assert.Equal("\"OK\"", agent.Get("/WSNotierIntegrazioneDatiFiscali?" + account + "&xml=" + HttpUtility.UrlEncode("<Fattura><Numero>13</Numero><Anno>2025</Anno></Fattura>")).Item2);
                // Text that is not XML is answered with KO plus the service's code and message,
                // still as a quoted JSON string.
                Assert.Equal("\"KO - E01 - Metadati mancanti o non validi\"", agent.Get("/WSNotierIntegrazioneDatiFiscali?" + account + "&xml=testo").Item2);

                // Numero is sent empty and Anno alone selects the single stored document whose urn
                // is read.
                XElement listed = Answer(agent.Get("/WSNotierListaDocumenti?" + account + "&xml=" + HttpUtility.UrlEncode("<root><Anno>2026</Anno><Numero></Numero></root>")));
                string urn = listed.Elements("Documento").Single().Element("Urn").Value;
                Assert.Equal("<Fattura><Numero>12</Numero><Anno>2026</Anno><Causale>Fornitura caffè</Causale></Fattura>", JsonConvert.DeserializeObject<string>(agent.Get("/WSNotierRecuperoDocumento?" + account + "&urn=" + urn).Item2));
                // The service's error answer is not a document.
                Assert.Equal(500, agent.Get("/WSNotierRecuperoDocumento?" + account + "&urn=urn:notier:99").Item1);
                // Without xml the listing route refuses at once with a 500 naming the parameter.
                Assert.Equal(Tuple.Create(500, "\"Parametro xml mancante\""), agent.Get("/WSNotierListaDocumenti?" + account));
            }
        }
    }
}
