/*
 * Runs the LORLAVIO routes in sequence against a SOAP stub over HTTPS. Before the stub starts,
 * prepare writes its data: two services of different entes, one position and one flow. The steps
 * depend on each other: configurations A1 and A2 are created, modified, enabled and listed, then
 * associated with service TARI and switched on or off, so each assertion sees the state left by
 * the ones before. Each route answers a JSON string that holds XML, which the get helper parses.
 * The last calls check that missing parameters are refused.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Newtonsoft.Json;
using Xunit;

namespace SmartAgent.Tests
{
    /// <summary>The twelve LORLAVIO routes against the PlugAndPay stand-in (SOAP over https).</summary>
    public class PlugAndPayTests
    {
        [Fact]
        public void ConfigurationsAreCreatedAssociatedListedAndPositionsRead()
        {
            using (AgentProcess agent = new AgentProcess().Start())
            using (StubProcess pnp = new StubProcess("soap/soap_stub.py", AgentProcess.FreePort(), https: true, prepare: dir =>
            {
                // TARI belongs to E1 and MENSA to E2, which is why only TARI is listed for ente
                // E1.
                File.WriteAllText(Path.Combine(dir, "servizi.json"),
                    "[{\"CodiceEnte\":\"E1\",\"CodiceServizio\":\"TARI\",\"DescrizioneServizio\":\"Tassa rifiuti\"},{\"CodiceEnte\":\"E2\",\"CodiceServizio\":\"MENSA\",\"DescrizioneServizio\":\"Mensa\"}]");
                // E1 has a single position, IUV1, with one amount of 12000 cents, which is read
                // back later. IUV9 is absent.
                File.WriteAllText(Path.Combine(dir, "posizioni.json"), "{\"E1\":{\"IUV1\":{\"IdentificativoPosizione\":\"IUV1\",\"Causale\":\"TARI 2026\"," +
                    "\"Debitore\":{\"TipoPagatore\":\"PersonaFisica\",\"Nominativo\":\"Mario Rossi\",\"CodiceFiscalePartitaIva\":\"RSSMRA80A01H501U\",\"Indirizzo\":\"Via Roma 1\"}," +
                    "\"Accertamenti\":[{\"Codice\":\"A1\",\"Descrizione\":\"Quota fissa\",\"PeriodoDiRiferimento\":\"2026\",\"ImportoInCentesimi\":12000}]}}}");
                // Flow FL1 of E1 lists IUV1 and IUV2. FL9 does not exist.
                File.WriteAllText(Path.Combine(dir, "flussi.json"), "{\"E1\":{\"FL1\":[\"IUV1\",\"IUV2\"]}}");
            }))
            {
                // These parameters start every query. codice_ente E1 selects E1's entries in the
                // stub's files.
                string ente = "endpoint=" + pnp.Url + "&id_applicazione=APP&codice_ente=E1";
                // "Route&parameters": the route's own parameters follow the ente's.
                Func<string, XElement> get = route => XElement.Parse(JsonConvert.DeserializeObject<string>(
                    agent.Get("/" + route.Split('&')[0] + "?" + ente + route.Substring(route.Split('&')[0].Length)).Item2));
                // Writes an XML file into the agent folder and returns its path, for the routes
                // that take path_xml.
                Func<string, string, string> xml = (name, content) => { string path = Path.Combine(agent.Dir, name); File.WriteAllText(path, content); return path; };

                // A1 is created disabled and A2 enabled. The first create answers OK for both.
                string created = xml("crea.xml", "<root><c><Codice>A1</Codice><Descrizione>Quota fissa</Descrizione><PeriodoDiRiferimento>2026</PeriodoDiRiferimento><Abilitato>false</Abilitato></c>" +
                                                 "<c><Codice>A2</Codice><Descrizione>Quota variabile</Descrizione><PeriodoDiRiferimento>2026</PeriodoDiRiferimento><Abilitato>true</Abilitato></c></root>");
                Assert.Equal(new[] { "A1:OK", "A2:OK" }, get("LORLAVIOCreaConfigurazioniAccertamenti&path_xml=" + created).Elements().Select(e => e.Element("CodiceAccertamento").Value + ":" + e.Element("Esito").Value));
                // Creating the same codes a second time is refused: A1's Esito turns KO.
                Assert.Equal("KO", get("LORLAVIOCreaConfigurazioniAccertamenti&path_xml=" + created).Elements().First().Element("Esito").Value);

                string modified = xml("modifica.xml", "<root><c><Codice>A2</Codice><Descrizione>Quota variabile 2027</Descrizione><PeriodoDiRiferimento>2027</PeriodoDiRiferimento><Abilitato>true</Abilitato></c>" +
                                                      "<c><Codice>A9</Codice><Descrizione>x</Descrizione><PeriodoDiRiferimento>x</PeriodoDiRiferimento><Abilitato>true</Abilitato></c></root>");
                // A2 exists and is changed. A9 was never created, so its Esito is KO.
                Assert.Equal(new[] { "OK", "KO" }, get("LORLAVIOModificaConfigurazioniAccertamenti&path_xml=" + modified).Elements().Select(e => e.Element("Esito").Value));
                // This enables A1, which is why the listing shows both as enabled. Disabling the
                // unknown A9 answers KO.
                Assert.Equal("OK", get("LORLAVIOAbilitaAccertamento&codice_accertamento=A1").Value);
                Assert.Equal("KO", get("LORLAVIODisabilitaAccertamento&codice_accertamento=A9").Value);
                // Without codice_servizio the listing returns both configurations, A2 with its
                // modified description.
                XElement listed = get("LORLAVIOConfigurazioniAccertamentiEnteServizio");
                Assert.Equal(new[] { "A1:Quota fissa:True", "A2:Quota variabile 2027:True" },
                    listed.Elements("Configurazione").Select(c => c.Element("Codice").Value + ":" + c.Element("Descrizione").Value + ":" + c.Element("Abilitato").Value));

                // Both associations with TARI start neither default nor active.
                string associations = xml("associa.xml", "<root><a><CodiceServizio>TARI</CodiceServizio><CodiceAccertamento>A1</CodiceAccertamento><Default>false</Default><Attivo>false</Attivo></a>" +
                                                         "<a><CodiceServizio>TARI</CodiceServizio><CodiceAccertamento>A2</CodiceAccertamento><Default>false</Default><Attivo>false</Attivo></a></root>");
                Assert.Equal("OK", get("LORLAVIOAssociaAccertamentoServizio&path_xml=" + associations).Value);
                Assert.Equal("OK", get("LORLAVIOAttivaAssociazioneAccertamentoServizio&codice_accertamento=A1&codice_servizio=TARI").Value);
                Assert.Equal("OK", get("LORLAVIOAttivaAccertamentoDiDefault&codice_accertamento=A2&codice_servizio=TARI").Value);
                Assert.Equal("OK", get("LORLAVIODisattivaAssociazioneAccertamentoServizio&codice_accertamento=A2&codice_servizio=TARI").Value);
                // A1 has no association with MENSA, a service of E2 in servizi.json, and this call
                // answers KO.
                Assert.Equal("KO", get("LORLAVIOAttivaAssociazioneAccertamentoServizio&codice_accertamento=A1&codice_servizio=MENSA").Value);
                // Final TARI state: A1 active but not default, A2 default yet inactive. Default
                // and active are therefore kept separately.
                Assert.Equal(new[] { "A1:False:True", "A2:True:False" }, get("LORLAVIOConfigurazioniAccertamentiEnteServizio&codice_servizio=TARI").Elements("Configurazione")
                    .Select(c => c.Element("Codice").Value + ":" + c.Element("Default").Value + ":" + c.Element("Attivo").Value));

                Assert.Equal(new[] { "TARI" }, get("LORLAVIOElencoServiziPerEnte").Elements("Servizio").Select(s => s.Element("CodiceServizio").Value));
                // Debitore is nested as in posizioni.json, while the amount is read from the
                // Posizione element itself.
                XElement position = get("LORLAVIOEstraiDettaglioPosizionePerIuv&identificativo=IUV1").Element("Posizione");
                Assert.Equal("Mario Rossi", position.Element("Debitore").Element("Nominativo").Value);
                Assert.Equal("12000", position.Element("ImportoInCentesimi").Value);
                // An unknown IUV, like an unknown flow below, answers a bare KO instead of an
                // element.
                Assert.Equal("KO", get("LORLAVIOEstraiDettaglioPosizionePerIuv&identificativo=IUV9").Value);
                Assert.Equal(new[] { "IUV1", "IUV2" }, get("LORLAVIOEstraiIUVPerFlussoRiversamento&id_flusso=FL1").Elements("iuv").Select(i => i.Element("identificativo").Value));
                Assert.Equal("KO", get("LORLAVIOEstraiIUVPerFlussoRiversamento&id_flusso=FL9").Value);

                // A missing parameter, the route's own or the ente's, is answered.
                Tuple<int, string> answer = agent.Get("/LORLAVIOAbilitaAccertamento?" + ente);
                Assert.Equal(500, answer.Item1);
                // The error text names the missing parameter.
                Assert.Contains("codice_accertamento", answer.Item2);
                answer = agent.Get("/LORLAVIOElencoServiziPerEnte?id_applicazione=APP&codice_ente=E1");
                Assert.Equal(500, answer.Item1);
                // Here the ente part lacks endpoint, and the error names it.
                Assert.Contains("endpoint", answer.Item2);
            }
        }
    }
}
