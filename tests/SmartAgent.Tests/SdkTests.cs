/*
 * Exercises the preservation SDK in-process, plus one agent route. NewIndex builds a package index
 * with a setup, a creating application, three index definitions, one message and one signed file.
 * The first test saves that index to a temporary file, loads it back and compares fields, then
 * validates it against an inline schema with and without its version attribute. The theory and the
 * next test check how index text is validated and converted for each type. Options round-trip
 * through a dictionary. The last test starts the agent and checks the errors the StrongDox route
 * gives for missing parameters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using SdC_ConservazioneSDK;
using SdC_ConservazioneSDK.SdC;
using SdC_ConservazioneSDK.Xml;
using SdC_ConservazioneSDK.Xml.Versamento;
using Xunit;

namespace SmartAgent.Tests
{
    /// <summary>The preservation SDK's public calls, on package indexes made here, and the StrongDox route's checks.</summary>
    public class SdkTests
    {
        /// <summary>
        /// Index definition 3 has no IndexType, which loads back as null. The file's index values
        /// name definitions 1 and 2, so they can be found both by number and by name. The message
        /// time is UTC so that it compares equal after the round trip.
        /// </summary>
        private static IndicePacchettoVersamento NewIndex()
        {
            return new IndicePacchettoVersamento
            {
                SelfDescription = new SelfDescriptionPdV
                {
                    Id = "123_abc", IdSetup = "SETUP1", IdCompany = 7,
                    CreatingApplication = new CreatingApplicationPdV { Name = "SmartAgent", Producer = "Ente", CodFiscale = "80000000000", PartitaIVA = "IT01234567890", Version = "1.0", IpProducer = "127.0.0.1" }
                },
                SourceVdA = new SourceVdAPdV
                {
                    Id = 2, Label = "Fatture", Description = "Fatture attive",
                    MetaData = new List<IndexDefPdV>
                    {
                        new IndexDefPdV { IndexNumber = 1, IndexName = "Numero", Required = true, IndexType = CostantiSdC.IndexTypes.Int32 },
                        new IndexDefPdV { IndexNumber = 2, IndexName = "Data", Required = false, IndexType = CostantiSdC.IndexTypes.Date, IndexFormatString = "yyyy-MM-dd" },
                        new IndexDefPdV { IndexNumber = 3, IndexName = "Note", Required = false },
                    },
                    RdcMessageGroup = new List<RdCMessagePdV>
                    {
                        new RdCMessagePdV { Message = "ok", RecipientMessage = "rdc", Object = new byte[] { 1, 2, 3 }, Date = new DateTime(2026, 12, 1, 10, 0, 0, DateTimeKind.Utc) }
                    }
                },
                Files = new List<FilePdV>
                {
                    new FilePdV
                    {
                        // The .pdf.p7m path lets the test check that GetExtension skips the
                        // signature wrapper and reports ".pdf".
                        IdDoc = "D1", IdDocType = 2, PathFile = "fattura.pdf.p7m", MimeType = "application/pkcs7-mime", HashType = "SHA-256", HashValue = "AB",
                        ReferenceDocYear = 2026,
                        IndexList = new List<IndexFilePdV> { new IndexFilePdV { IndexName = "Numero", IndexValue = "42" }, new IndexFilePdV { IndexName = "Data", IndexValue = "2026-12-01" } },
                        RdcMessageGroup = new List<RdCMessagePdV>()
                    }
                }
            };
        }

        [Fact]
        public void PackageIndexSavedLoadsBackEqualAndSchemaErrorsAreReported()
        {
            // A GUID file name keeps repeated runs apart. The file is deleted right after loading,
            // so all checks run on the loaded object.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            NewIndex().Save(path);
            IndicePacchettoVersamento loaded = new IndicePacchettoVersamento();
            loaded.Load(path);
            File.Delete(path);

            // NewIndex never sets VersionePdV, so this value is filled in by Save or Load.
            Assert.Equal(new Version(1, 0, 2), loaded.VersionePdV);
            Assert.Equal("SETUP1", loaded.SelfDescription.IdSetup);
            Assert.Equal(7, loaded.SelfDescription.IdCompany);
            Assert.Equal("IT01234567890", loaded.SelfDescription.CreatingApplication.PartitaIVA);
            Assert.Equal(CostantiSdC.IndexTypes.Date, loaded.SourceVdA.MetaData[1].IndexType);
            Assert.Equal("yyyy-MM-dd", loaded.SourceVdA.MetaData[1].IndexFormatString);
            Assert.Null(loaded.SourceVdA.MetaData[2].IndexType);
            RdCMessagePdV rdc = loaded.SourceVdA.RdcMessageGroup[0];
            Assert.Equal(new byte[] { 1, 2, 3 }, rdc.Object);
            Assert.Equal(new DateTime(2026, 12, 1, 10, 0, 0, DateTimeKind.Utc), rdc.Date);
            FilePdV file = loaded.Files[0];
            Assert.Equal(2026, file.ReferenceDocYear);
            Assert.Equal(".pdf", file.GetExtension());
            Assert.Equal("42", file.GetIndexByNumber(1).IndexValue);
            // GetIndexValue parses the stored text with the definition's Date type and its
            // yyyy-MM-dd format, which turns the text into a DateTime.
            Assert.Equal(new DateTime(2026, 12, 1), file.GetIndexByName("Data").GetIndexValue(loaded.SourceVdA.MetaData[1]));
            // An unknown index name gives null rather than throwing.
            Assert.Null(file.GetIndexByName("Assente"));

            XmlSchemaSet schema = new XmlSchemaSet();
            // The inline schema only requires a PdV root with a version attribute and skips all
            // child content. The only thing it can reject is therefore the missing attribute.
            schema.Add(null, XmlReader.Create(new StringReader(
                "<xs:schema xmlns:xs=\"http://www.w3.org/2001/XMLSchema\"><xs:element name=\"PdV\"><xs:complexType>" +
                "<xs:sequence><xs:any processContents=\"skip\" maxOccurs=\"unbounded\"/></xs:sequence>" +
                "<xs:attribute name=\"version\" type=\"xs:string\" use=\"required\"/></xs:complexType></xs:element></xs:schema>")));
            // Save without a path returns the XDocument instead of writing a file.
            XDocument valid = NewIndex().Save();
            Assert.True(new IndicePacchettoVersamento().Load(valid, schema));
            valid.Root.Attribute("version").Remove();
            IndicePacchettoVersamento invalid = new IndicePacchettoVersamento();
            // Without version the schema check fails, so Load returns false and collects the
            // messages in ErrorsLoad.
            Assert.False(invalid.Load(valid, schema));
            Assert.NotEmpty(invalid.ErrorsLoad);
        }

        /// <summary>
        /// A comma is the decimal separator, and a dot used as a thousands separator is refused for
        /// Double and Currency. Dates take day/month/year and refuse the ISO form. 3000000000
        /// exceeds Int32's 2147483647 but fits Int64. Boolean takes "true" but not other words. An
        /// empty value passes whatever the type.
        /// </summary>
        [Theory]
        [InlineData(CostantiSdC.IndexTypes.Boolean, "true", true)]
        [InlineData(CostantiSdC.IndexTypes.Boolean, "si", false)]
        [InlineData(CostantiSdC.IndexTypes.Double, "1234,5", true)]
        [InlineData(CostantiSdC.IndexTypes.Double, "1.234,5", false)]
        [InlineData(CostantiSdC.IndexTypes.Date, "05/03/2020", true)]
        [InlineData(CostantiSdC.IndexTypes.Date, "2020-03-05", false)]
        [InlineData(CostantiSdC.IndexTypes.DateTimeUTC, "05/03/2020 10.30.00", true)]
        [InlineData(CostantiSdC.IndexTypes.Int32, "12", true)]
        [InlineData(CostantiSdC.IndexTypes.Int32, "3000000000", false)]
        [InlineData(CostantiSdC.IndexTypes.Int64, "3000000000", true)]
        [InlineData(CostantiSdC.IndexTypes.Currency, "10,50", true)]
        [InlineData(CostantiSdC.IndexTypes.Currency, "1.000,50", false)]
        [InlineData(CostantiSdC.IndexTypes.String, "qualsiasi", true)]
        [InlineData(CostantiSdC.IndexTypes.Int32, "", true)]
        public void IndexValuesAreCheckedAgainstTheirType(CostantiSdC.IndexTypes type, string value, bool valid)
        {
            string message;
            // CheckIndexValue reports through its out message: an empty message must go with a
            // valid value and a non-empty one with an invalid value.
            Assert.Equal(valid, new IndexFilePdV { IndexValue = value }.CheckIndexValue(new IndexDefPdV { IndexType = type }, out message));
            Assert.Equal(valid, message == "");
        }

        [Fact]
        public void IndexValuesAreTypedByTheirDefinition()
        {
            // Each call builds a fresh index value and a definition holding only the type, so no
            // format string takes part.
            Func<CostantiSdC.IndexTypes?, string, object> value = (type, text) => new IndexFilePdV { IndexValue = text }.GetIndexValue(new IndexDefPdV { IndexType = type });
            Assert.Equal(true, value(CostantiSdC.IndexTypes.Boolean, "True"));
            Assert.Equal(1234.5, value(CostantiSdC.IndexTypes.Double, "1234,5"));
            // A Date comes back as midnight UTC.
            Assert.Equal(new DateTime(2020, 3, 5, 0, 0, 0, DateTimeKind.Utc), value(CostantiSdC.IndexTypes.Date, "05/03/2020"));
            Assert.Equal(3000000000L, value(CostantiSdC.IndexTypes.Int64, "3000000000"));
            // Currency becomes an IndexCurrencyValue whose Text uses a dot, so "10,50" gives
            // "10.50".
            Assert.Equal("10.50", ((IndexCurrencyValue)value(CostantiSdC.IndexTypes.Currency, "10,50")).Text);
            // Empty text is null for a typed definition. Text with no type is returned as is.
            // Unparsable text throws ConservazioneException instead of returning null.
            Assert.Null(value(CostantiSdC.IndexTypes.Int32, ""));
            Assert.Equal("testo", value(null, "testo"));
            Assert.Throws<ConservazioneException>(() => value(CostantiSdC.IndexTypes.Int32, "x"));
            string message;
            // A null definition makes the check fail rather than throw.
            Assert.False(new IndexFilePdV { IndexValue = "1" }.CheckIndexValue(null, out message));
        }

        [Fact]
        public void OptionsSaveAndLoadBackAndAnEmptySignatureTypeIsNone()
        {
            OpzioniSdC options = new OpzioniSdC { PdV_VerificaFirmaFiles = true, Firma_IdSoggettoFirmatario = "S1", Firma_TipoFirma = CostantiSdC.TipoFirmaFile.PAdES };
            OpzioniSdC loaded = new OpzioniSdC();
            // Save returns a dictionary of option values, which Load reads back.
            loaded.Load(options.Save());
            Assert.True(loaded.PdV_VerificaFirmaFiles);
            Assert.Equal(CostantiSdC.TipoFirmaFile.PAdES, loaded.Firma_TipoFirma);
            Assert.Contains("PAdES", loaded.GetDescription());

            Dictionary<string, object> saved = options.Save();
            // An empty string stored for the signature type is read as no signature type.
            saved[OpzioniSdC.Opzione_Firma_TipoFirma] = "";
            loaded.Load(saved);
            Assert.Null(loaded.Firma_TipoFirma);
            // A null dictionary is refused with ConservazioneException.
            Assert.Throws<ConservazioneException>(() => loaded.Load(null));
        }

        [Fact]
        public void StrongDoxReportRouteChecksItsParameters()
        {
            // Start returns the agent itself, so it can be chained inside the using.
            using (AgentProcess agent = new AgentProcess().Start())
            {
                string query = "/StrongDoxGetReportPdA?endpoint=https://127.0.0.1:1/RepositoryService.svc&user=u&password=p&idSetup=S";
                // idAzienda=0 counts as missing, and each error comes back as a 500 carrying a
                // JSON string.
                Assert.Equal(Tuple.Create(500, "\"Parametro idAzienda mancante\""), agent.Get(query + "&idAzienda=0&pathRisposta=x"));
                Assert.Equal(Tuple.Create(500, "\"Parametro pathRisposta mancante\""), agent.Get(query + "&idAzienda=3"));
                // With only endpoint given, the user error comes first, so user is checked before
                // idAzienda and pathRisposta.
                Assert.Equal(Tuple.Create(500, "\"Parametro user mancante\""), agent.Get("/StrongDoxGetReportPdA?endpoint=x"));
            }
        }
    }
}
