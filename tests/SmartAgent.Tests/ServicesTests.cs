/*
 * Checks the agent's service routes against local stubs started for each test. SOAP stubs are
 * seeded through prepare with JSON files of advances, classification entries or journal movements,
 * and an HTTP stub records what it receives. Most routes answer with a JSON string holding XML,
 * which Answer unwraps, while the gateway route answers with plain JSON. The advances test lists,
 * pays and re-pays an advance. The records office test inserts and protocols a document, then ends
 * the session. The treasury test, over https with a token, receives a journal for a range and
 * records outcomes. The last test sends a multipart deposit and a gateway insert.
 */
using System;
using System.IO;
using System.Linq;
using System.Web;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SmartAgent.Tests
{
    /// <summary>Records office (DOCAREA), travel advances (ZT), treasury (NextFinance, https), ParER and the document gateway.</summary>
    public class ServicesTests
    {
        /// <summary>
        /// These are the column names of an advance record, and the stub's seed gives every record
        /// all of them.
        /// </summary>
        private static readonly string[] ZtFields = ("IDCOMPANY IDEMPLOY ANNO NRTRASFERTA CPROWNUM DS_AZIENDA NOME_DIP COD_FISCALE DATAPARTENZA ORAPARTENZA " +
            "CITTAPARTENZA CITTAARRIVO DATARITORNO ORARITORNO MOTIVAZIONE MODALITA DS_MODALITA IMPORTO DIVISA CONTROVALORE IBAN CODUGEANT CODIMPEGNO").Split(' ');

        private static XElement Answer(Tuple<int, string> answer)
        {
            // Throws if the reply is not a JSON string or the string is not XML, so a route error
            // fails the test here.
            return XElement.Parse(JsonConvert.DeserializeObject<string>(answer.Item2));
        }

        [Fact]
        public void AdvancesAreListedAndOneIsPaid()
        {
            // Each seed entry of the form id:name:amount becomes a record. The record has
            // IDCOMPANY 001, the id in IDEMPLOY, the name in NOME_DIP, the amount in IMPORTO and
            // "1" in every other field.
            using (AgentProcess agent = new AgentProcess().Start())
            using (StubProcess zt = new StubProcess("soap/soap_stub.py", AgentProcess.FreePort(), prepare: dir =>
                File.WriteAllText(Path.Combine(dir, "anticipi.json"), new JArray(
                    new[] { "E1:Mario Rossi:150.00", "E2:Anna Bianchi:80.00" }.Select(a => new JObject(ZtFields.Select(f => new JProperty(f,
                        f == "IDCOMPANY" ? "001" : f == "IDEMPLOY" ? a.Split(':')[0] : f == "NOME_DIP" ? a.Split(':')[1] : f == "IMPORTO" ? a.Split(':')[2] : "1"))))).ToString())))
            {
                // company=001 matches both seeded records.
                string account = "endpoint=" + zt.Url + "&username=u&password=p&company=001";
                Assert.Equal(new[] { "Mario Rossi", "Anna Bianchi" }, Answer(agent.Get("/ZTElencoAnticipi?" + account)).Elements("Item").Select(i => (string)i.Element("NOME_DIP")));

                // The payment's parameters are each prefixed with p. pIDEMPLOY E1, with year, trip
                // and row number 1, picks the first seeded record, whose other fields are all "1".
                string pay = "<root><pIDCOMPANY>001</pIDCOMPANY><pIDEMPLOY>E1</pIDEMPLOY><pANNO>1</pANNO><pNRTRASFERTA>1</pNRTRASFERTA><pCPROWNUM>1</pCPROWNUM>" +
                             "<pIMPORTO>150.00</pIMPORTO><pIMPORTO2>0</pIMPORTO2><pDIVISA>EUR</pDIVISA><pDATAEROG>2026-12-14</pDATAEROG><pMODALITA>B</pMODALITA>" +
                             "<pVISTATE>S</pVISTATE><pNOTE>acconto</pNOTE></root>";
                // The reply echoes the amount, currency and payment date as XML.
                Assert.Equal("<erogazione><importo>150.00</importo><divisa>EUR</divisa><data>2026-12-14</data></erogazione>",
                    JsonConvert.DeserializeObject<string>(agent.Get("/ZTErogaAnticipo?" + account + "&xml=" + HttpUtility.UrlEncode(pay)).Item2));
                // The paid advance is no longer listed.
                Assert.Equal(new[] { "Anna Bianchi" }, Answer(agent.Get("/ZTElencoAnticipi?" + account)).Elements("Item").Select(i => (string)i.Element("NOME_DIP")));
                // Paying the same advance again answers with the already-paid message instead of
                // making a second payment.
                Assert.Contains("gia' erogato", agent.Get("/ZTErogaAnticipo?" + account + "&xml=" + HttpUtility.UrlEncode(pay)).Item2);
                // A company with no records gives the KO empty-list string rather than an empty
                // XML list.
                Assert.Equal("\"KO - Lista vuota\"", agent.Get("/ZTElencoAnticipi?" + account.Replace("001", "002")).Item2);
                // A missing parameter of the payment is a KeyNotFoundException, answered 500.
                Assert.Equal(500, agent.Get("/ZTErogaAnticipo?" + account + "&xml=" + HttpUtility.UrlEncode("<root/>")).Item1);
            }
        }

        [Fact]
        public void DocumentsAreInsertedAndProtocolledWithDimeAndTheSessionEnds()
        {
            using (AgentProcess agent = new AgentProcess().Start())
            using (StubProcess docarea = new StubProcess("soap/soap_stub.py", AgentProcess.FreePort(), prepare: dir =>
                File.WriteAllText(Path.Combine(dir, "titolario.json"),
                    "[{\"Titolo\":1,\"Classe\":2,\"Sottoclasse\":0,\"Descrizione\":\"Personale\"},{\"Titolo\":2,\"Classe\":1,\"Sottoclasse\":0,\"Descrizione\":\"Bilancio\"}]")))
            {
                string session = "endpoint=" + docarea.Url + "&path_temp=" + agent.Dir;
                // titolo=1 selects only the first seeded entry, and classe=0 does not exclude it
                // even though its Classe is 2.
                XElement voci = Answer(agent.Get("/GetVociTitolario?" + session + "&titolo=1&classe=0&token_dst=DST1"));
                Assert.Equal("1", (string)voci.Element("Count"));
                Assert.Equal("Personale", (string)voci.Element("Voci").Element("Voce").Element("Descrizione"));
                // A missing titolo is answered with 500 and a message naming the parameter.
                Assert.Equal(Tuple.Create(500, "\"Parametro titolo mancante\""), agent.Get("/GetVociTitolario?" + session + "&classe=0&token_dst=DST1"));

                string file = Path.Combine(agent.Dir, "delibera.pdf");
                File.WriteAllText(file, "delibera");
                // The first inserted document gets number 1 from the stub.
                Assert.Equal("1", (string)Answer(agent.Get("/InsertDocumentZaldeno?" + session + "&user=mrossi&token_dst=DST1&file_path=" + file)).Element("numeroDocumento"));
                // Protocolling the same file gives protocol 1 in the current year.
                XElement protocol = Answer(agent.Get("/ProtocollazioneZaldeno?" + session + "&user=mrossi&token_dst=DST1&file_path=" + file));
                Assert.Equal("1", (string)protocol.Element("numeroProtocollo"));
                Assert.Equal(DateTime.Today.Year.ToString(), (string)protocol.Element("annoProtocollo"));
                // The stub saved the content of the file sent with the protocol request, and it
                // must match what was written.
                Assert.Equal("delibera", File.ReadAllText(Path.Combine(docarea.Dir, "documento2_1.pdf")));

                // The same token logs out twice: the first call ends the session and the second
                // finds none.
                Assert.Equal("OK", (string)Answer(agent.Get("/LogoutZaldeno?endpoint=" + docarea.Url + "&token=DST1&path_temp=" + agent.Dir)).Element("esito"));
                Assert.Equal("KO", (string)Answer(agent.Get("/LogoutZaldeno?endpoint=" + docarea.Url + "&token=DST1&path_temp=" + agent.Dir)).Element("esito"));
                // After logout, the same token fails with the ended-session description.
                Assert.Equal("Sessione terminata", (string)Answer(agent.Get("/ProtocollazioneZaldeno?" + session + "&user=mrossi&token_dst=DST1&file_path=" + file)).Element("descrizioneErrore"));

                // A service that does not answer gives the error XML, not an exception.
                XElement unreachable = Answer(agent.Get("/GetVociTitolario?endpoint=http://127.0.0.1:1/&path_temp=" + agent.Dir + "&titolo=1&classe=0&token_dst=DST2"));
                // The error answer carries Count 0 and a non-empty description.
                Assert.Equal("0", (string)unreachable.Element("Count"));
                Assert.NotEmpty((string)unreachable.Element("descrizioneErrore"));
            }
        }

        [Fact]
        public void CashJournalOfARangeIsReceivedAndItsOutcomesRecorded()
        {
            // The stub serves https and accepts only the token TK.
            using (AgentProcess agent = new AgentProcess().Start())
            using (StubProcess treasury = new StubProcess("soap/soap_stub.py", AgentProcess.FreePort(), "--token TK", https: true, prepare: dir =>
                File.WriteAllText(Path.Combine(dir, "giornale.json"),
                    "[{\"Data\":\"2026-12-01\",\"Tipo\":\"Reversale\",\"Numero\":1},{\"Data\":\"2026-11-01\",\"Tipo\":\"Mandato\",\"Numero\":2}]")))
            {
                // The query ends at tokenAuth= so that each call appends its own token. A wrong
                // token, as in the last call, answers 500.
                string header = "endpoint=" + treasury.Url + "&identificativoConnettore=C1&codiceFiscaleEnte=80000000000&tokenAuth=";
                string journal = Path.Combine(agent.Dir, "giornale.xml");
                // Only movements dated inside the requested range are kept: the Mandato dated
                // before it is dropped, leaving movement 1.
                XElement received = Answer(agent.Get("/NextFinanceRiceviGiornaleDiCassa?" + header + "TK&pathDocumento=" + journal + "&dataProvvisorioDal=2026-12-01&dataProvvisorioAl=2026-12-31"));
                Assert.Equal("OK", (string)received.Element("Esito"));
                Assert.Equal("1", (string)received.Element("IdLottoInvio"));
                // The journal is written as XML to pathDocumento.
                Assert.Equal(new[] { "1" }, XElement.Load(journal).Elements("Movimento").Select(m => (string)m.Element("Numero")));

                string outcomes = Path.Combine(agent.Dir, "esiti.xml");
                // There are two outcomes, the second with an empty TipoOperazione and no
                // Descrizione.
                File.WriteAllText(outcomes, "<Documenti><Documento><TipoDocumento>REVERSALE</TipoDocumento><TipoOperazione>ESEGUITO</TipoOperazione>" +
                                            "<Numero>1</Numero><Data>2026-12-01</Data><Tipo>positivo</Tipo><Descrizione>incassata</Descrizione></Documento>" +
                                            "<Documento><TipoDocumento>MANDATO</TipoDocumento><TipoOperazione/><Numero>2</Numero><Data>2026-11-01</Data><Tipo>negativo</Tipo></Documento></Documenti>");
                XElement recorded = Answer(agent.Get("/NextFinanceRiceviEsitiGiornaleDiCassa?" + header + "TK&idLottoInvio=1&pathXmlDocumenti=" + outcomes));
                // Both documents are recorded, including the one with the empty operation.
                Assert.Equal(2, recorded.Element("Documenti").Elements("Documento").Count());
                XElement document = recorded.Element("Documenti").Element("Documento");
                // The reply recases the values: REVERSALE becomes Reversale, ESEGUITO becomes
                // Eseguito and positivo becomes POSITIVO.
                Assert.Equal("Reversale Eseguito POSITIVO", document.Element("TipoDocumento").Value + " " + document.Element("TipoOperazione").Value + " " + document.Element("Tipo").Value);
                // An unknown batch id answers KO.
                Assert.Equal("KO", (string)Answer(agent.Get("/NextFinanceRiceviEsitiGiornaleDiCassa?" + header + "TK&idLottoInvio=9&pathXmlDocumenti=" + outcomes)).Element("Esito"));
                Assert.Equal(500, agent.Get("/NextFinanceRiceviGiornaleDiCassa?" + header + "altro&pathDocumento=" + journal).Item1);
            }
        }

        [Fact]
        public void ParerDepositAndGatewayInsertAreSent()
        {
            using (AgentProcess agent = new AgentProcess().Start())
            using (StubProcess stub = new StubProcess("http/http_stub.py", AgentProcess.FreePort()))
            {
                // This is a multipart body with boundary B, holding one VERSIONE field and one
                // XMLSIP file part. The route reads it from Data and sends it with the given
                // Boundary.
                string body = Path.Combine(agent.Dir, "versamento.txt");
                File.WriteAllText(body, "--B\r\nContent-Disposition: form-data; name=\"VERSIONE\"\r\n\r\n1.5\r\n--B\r\nContent-Disposition: form-data; name=\"XMLSIP\"; filename=\"sip.xml\"\r\n\r\n<SIP/>\r\n--B--\r\n");
                // The stub answers with its JSON record of the fields and saves the file part
                // under its filename.
                JObject deposit = JObject.Parse(JsonConvert.DeserializeObject<string>(agent.Get("/ParerVersamentoSync?Data=" + body + "&Boundary=B&Url=" + stub.Url + "VersamentoSync").Item2));
                Assert.Equal("1.5", (string)deposit["fields"]["VERSIONE"]);
                Assert.Equal("<SIP/>", File.ReadAllText(Path.Combine(stub.Dir, "sip.xml")));

                string file = Path.Combine(agent.Dir, "doc.pdf");
                File.WriteAllText(file, "contenuto");
                // This route answers with JSON directly rather than a JSON string, so the reply is
                // parsed as is. The stub records each query value as a list.
                JObject sent = JObject.Parse(agent.Get("/AlfrescoInsertDocument?URL=" + stub.Url + "gateway&PATH=" + file + "&DOC_TYPE=fattura&PLACE=archivio&DATA=2026-12-14&FILENAME=doc.pdf&MIME_TYPE=application/pdf").Item2);
                Assert.Equal("INSERT_DOCUMENT", (string)sent["query"]["CALL_TYPE"][0]);
                // The file's content is sent in the body as base64.
                Assert.Equal(Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("contenuto")), (string)sent["body"]);
            }
        }
    }
}
