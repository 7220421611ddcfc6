/*
 * Drives the agent's document routes end to end with input files built on the spot in the copy's
 * folder: small hand-written PDFs, a JPEG drawn with System.Drawing, an ODS template zipped from
 * raw XML, and an XBRL schema. Results are checked with the pdfinfo tool, by parsing the ODS the
 * agent writes, by decoding the signature routes' Base64 XML answers, and through a stub HTTP
 * server given as a callback. Each test starts its own agent and checks both successful runs and
 * the answers to broken input or a missing parameter.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SmartAgent.Tests
{
    /// <summary>PDF tools (/IText), the graphometric signature (/QuatevioFEASign, /QuatevioFEAVerify), /ExportOds and /XBRLTaxonomyExplorer.</summary>
    public class DocumentsTests
    {
        /// <summary>A one-page PDF showing one line of text in a base font, Helvetica by default.</summary>
        private static string SimplePdf(string path, string text, string font = "Helvetica")
        {
            // The content stream selects font F1 at 12 points, moves to 40,780 and shows the text;
            // the text is inserted raw, so it has to stay valid inside a PDF string literal.
            string stream = "BT /F1 12 Tf 40 780 Td (" + text + ") Tj ET";
            // Objects 1 to 5 in order: the catalog, the page tree, one A4 page (595 by 842 points)
            // with object 4 as its content and object 5 as F1, the content stream, and a Type1
            // font with no embedded font file.
            string[] objects =
            {
                "<< /Type /Catalog /Pages 2 0 R >>", "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Contents 4 0 R /Resources << /Font << /F1 5 0 R >> >> >>",
                "<< /Length " + stream.Length + " >>\nstream\n" + stream + "\nendstream", "<< /Type /Font /Subtype /Type1 /BaseFont /" + font + " >>"
            };
            StringBuilder pdf = new StringBuilder("%PDF-1.4\n");
            // The table counts one entry per object plus the free entry for object 0, so five
            // objects give 6 entries.
            StringBuilder xref = new StringBuilder("xref\n0 " + (objects.Length + 1) + "\n0000000000 65535 f \n");
            for (int i = 0; i < objects.Length; i++)
            {
                // Each entry records the byte offset where its object starts, padded to ten digits
                // and taken before the object is appended; offsets equal string lengths because
                // the file is written as ASCII, one byte per character.
                xref.Append(pdf.Length.ToString("D10") + " 00000 n \n");
                pdf.Append((i + 1) + " 0 obj\n" + objects[i] + "\nendobj\n");
            }
            // startxref must give the offset of the xref keyword, which is the length of the file
            // before the table is appended.
            int start = pdf.Length;
            pdf.Append(xref).Append("trailer\n<< /Size " + (objects.Length + 1) + " /Root 1 0 R >>\nstartxref\n" + start + "\n%%EOF\n");
            File.WriteAllText(path, pdf.ToString(), Encoding.ASCII);
            return path;
        }

        private static string PdfInfo(string pdf)
        {
            // An empty user password lets pdfinfo open the encrypted outputs, and stderr is
            // appended so that errors appear in the text the tests match.
            Process p = Process.Start(new ProcessStartInfo("pdfinfo", "-upw \"\" " + pdf) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            string info = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
            p.WaitForExit();
            return info;
        }

        [Fact]
        public void PdfsAreMergedEncryptedTurnedFromImagesAndTheirFontsUnembedded()
        {
            using (AgentProcess agent = new AgentProcess().Start())
            {
                string a = SimplePdf(Path.Combine(agent.Dir, "a.pdf"), "Documento A");
                string b = SimplePdf(Path.Combine(agent.Dir, "b.pdf"), "Documento B");
                // Each call queues a and then b, merges them into a new file with the extra query,
                // and waits until status reports idle; the answer after adding b is expected to
                // hold files:0/2.
                Func<string, string> merge = query =>
                {
                    agent.Get("/IText?function=addFileToMerge&filename=" + a);
                    Assert.Contains("files:0/2", agent.Get("/IText?function=addFileToMerge&filename=" + b).Item2);
                    string output = Path.Combine(agent.Dir, Guid.NewGuid() + ".pdf");
                    Assert.Contains("exitcode:True", agent.Get("/IText?function=merge&filename=" + output + query).Item2);
                    agent.WaitFor(() => agent.Get("/IText?function=status").Item2.Contains("idle"), "the merge");
                    return PdfInfo(output);
                };
                // A plain merge gives two unencrypted pages, crypt=true encrypts the result, and
                // the old merge path with crypt is expected to use AES.
                Assert.Matches(@"Pages:\s+2[\s\S]*Encrypted:\s+no", merge(""));
                Assert.Matches(@"Pages:\s+2[\s\S]*Encrypted:\s+yes", merge("&crypt=true"));
                Assert.Contains("algorithm:AES", merge("&crypt=true&oldmerge=true"));

                // A damaged input ends either merge, and the next merge is taken.
                string damaged = Path.Combine(agent.Dir, "rotto.pdf");
                File.WriteAllText(damaged, "non un pdf");
                // Both merge paths get the same file, which holds plain text rather than a PDF;
                // the call still answers exitcode:True, and the test only needs status to come
                // back to idle.
                foreach (string oldmerge in new[] { "false", "true" })
                {
                    agent.Get("/IText?function=addFileToMerge&filename=" + damaged);
                    Assert.Contains("exitcode:True", agent.Get("/IText?function=merge&filename=" + damaged + ".unito.pdf&oldmerge=" + oldmerge).Item2);
                    agent.WaitFor(() => agent.Get("/IText?function=status").Item2.Contains("idle"), "the merge to end");
                }

                string image = Path.Combine(agent.Dir, "scansione.jpg");
                // A 400 by 200 white JPEG with a red rectangle serves as scanned input.
                using (Bitmap bitmap = new Bitmap(400, 200))
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(Color.White);
                    graphics.FillRectangle(Brushes.Red, 20, 20, 360, 160);
                    bitmap.Save(image, ImageFormat.Jpeg);
                }
                string fromImage = Path.Combine(agent.Dir, "immagine.pdf");
                // The first addImage creates a one-page PDF with a metadata stream; a second call
                // on the same file adds a page, and the result is encrypted.
                Assert.Contains("exitcode:True", agent.Get("/IText?function=addImage&sourceImageFileName=" + image + "&pdfFilename=" + fromImage).Item2);
                Assert.Matches(@"Metadata Stream:\s+yes[\s\S]*Pages:\s+1", PdfInfo(fromImage));
                agent.Get("/IText?function=addImage&sourceImageFileName=" + image + "&pdfFilename=" + fromImage);
                Assert.Matches(@"Pages:\s+2[\s\S]*Encrypted:\s+yes", PdfInfo(fromImage));
                // A document the image cannot be merged into stays as it was.
                Assert.Contains("exitcode:False", agent.Get("/IText?function=addImage&sourceImageFileName=" + image + "&pdfFilename=" + damaged).Item2);
                Assert.Equal("non un pdf", File.ReadAllText(damaged));

                string withoutFonts = Path.Combine(agent.Dir, "senzafont.pdf");
                // Arial is not among the standard PDF base fonts; removeFonts must still write a
                // one-page copy that pdfinfo can read.
                string arial = SimplePdf(Path.Combine(agent.Dir, "arial.pdf"), "Documento", "Arial");
                Assert.Contains("exitcode:True", agent.Get("/IText?function=removeFonts&source=" + arial + "&destination=" + withoutFonts).Item2);
                Assert.Matches(@"Pages:\s+1", PdfInfo(withoutFonts));
                // An unknown function answers exitcode:False.
                Assert.Contains("exitcode:False", agent.Get("/IText?function=altro").Item2);
            }
        }

        [Fact]
        public void GraphometricSignatureIsAppliedAtItsFieldAndVerified()
        {
            using (AgentProcess agent = new AgentProcess().Start())
            using (StubProcess callback = new StubProcess("http/http_stub.py", AgentProcess.FreePort()))
            {
                // The sign and verify routes answer a JSON string whose content is Base64 of an
                // XML document; removing the quotes and decoding gives the root element that holds
                // resultStatus.
                Func<Tuple<int, string>, XElement> results = answer => XElement.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(answer.Item2.Trim('"'))));
                // The text holds the marker #Firma01#; the PDF without it is expected to fail
                // signing.
                string contract = SimplePdf(Path.Combine(agent.Dir, "contratto.pdf"), "Firma del cliente #Firma01#");
                XElement signed = results(Http.Send("http://localhost:" + agent.Port + "/QuatevioFEASign", "channel=2&certificate=CERT&device=STU-530&source=" + contract));
                Assert.Equal("True", (string)signed.Element("resultStatus"));
                Assert.Equal("True", (string)results(Http.Send("http://localhost:" + agent.Port + "/QuatevioFEAVerify", "channel=2&source=" + contract)).Element("resultStatus"));

                string unsigned = SimplePdf(Path.Combine(agent.Dir, "bozza.pdf"), "Nessun campo");
                Assert.Equal("False", (string)results(Http.Send("http://localhost:" + agent.Port + "/QuatevioFEASign", "channel=2&certificate=CERT&device=STU-530&source=" + unsigned)).Element("resultStatus"));
                // A document without signatures is not valid.
                Assert.Equal("False", (string)results(Http.Send("http://localhost:" + agent.Port + "/QuatevioFEAVerify", "channel=2&source=" + unsigned)).Element("resultStatus"));

                // With channel=1 the source is sent as the PDF's bytes in Base64, with + escaped
                // as %2B so the form encoding keeps it, and esito on the stub is given as the
                // callback; the answer decodes to a JSON string that is itself JSON with a fields
                // object.
                string posted = JsonConvert.DeserializeObject<string>(Http.Send("http://localhost:" + agent.Port + "/QuatevioFEAVerify",
                    "channel=1&url_callback=" + callback.Url + "esito&source=" + Convert.ToBase64String(File.ReadAllBytes(contract)).Replace("+", "%2B")).Item2);
                Assert.Equal("True", (string)JObject.Parse(posted)["fields"]["resultStatus"]);
                // Without device the sign route answers 500 with a message naming the missing
                // parameter.
                Assert.Equal(Tuple.Create(500, "\"Parametro device mancante\""), Http.Send("http://localhost:" + agent.Port + "/QuatevioFEASign", "channel=2&certificate=C&source=" + contract));
            }
        }

        [Fact]
        public void SpreadsheetCellsAreFilledAndTaxonomyElementsListed()
        {
            using (AgentProcess agent = new AgentProcess().Start())
            {
                string template = Path.Combine(agent.Dir, "modello.ods");
                // The minimal ODS has a mimetype entry and a content.xml with sheet Foglio1: one
                // row of three empty cells, then one row repeated twice whose single cell, holding
                // -, is repeated three times.
                using (ZipArchive zip = ZipFile.Open(template, ZipArchiveMode.Create))
                {
                    Action<string, string> entry = (name, text) => { using (StreamWriter w = new StreamWriter(zip.CreateEntry(name).Open())) { w.Write(text); } };
                    entry("mimetype", "application/vnd.oasis.opendocument.spreadsheet");
                    entry("content.xml", "<office:document-content xmlns:office=\"urn:oasis:names:tc:opendocument:xmlns:office:1.0\" xmlns:table=\"urn:oasis:names:tc:opendocument:xmlns:table:1.0\" " +
                        "xmlns:text=\"urn:oasis:names:tc:opendocument:xmlns:text:1.0\"><office:body><office:spreadsheet><table:table table:name=\"Foglio1\">" +
                        "<table:table-row><table:table-cell table:number-columns-repeated=\"3\"/></table:table-row>" +
                        "<table:table-row table:number-rows-repeated=\"2\"><table:table-cell office:value-type=\"string\" table:number-columns-repeated=\"3\"><text:p>-</text:p></table:table-cell></table:table-row>" +
                        "</table:table></office:spreadsheet></office:body></office:document-content>");
                }
                string data = Path.Combine(agent.Dir, "dati.xml");
                // Each row gives a sheet, a one-based row and column, a value and a type; the
                // second row names FOGLIO1 in capitals and the last names a sheet that does not
                // exist, yet the export reports success.
                File.WriteAllText(data, "<DATI><LIST><ROW><TAB>Foglio1</TAB><RIGA>1</RIGA><COL>1</COL><VALORE>Totale</VALORE><TIPO>1</TIPO><FORMATO/></ROW>" +
                                        "<ROW><TAB>FOGLIO1</TAB><RIGA>2</RIGA><COL>3</COL><VALORE>123.45</VALORE><TIPO>3</TIPO><FORMATO/></ROW>" +
                                        "<ROW><TAB>Foglio1</TAB><RIGA>3</RIGA><COL>2</COL><VALORE>Nota</VALORE><TIPO>1</TIPO><FORMATO/></ROW>" +
                                        "<ROW><TAB>Assente</TAB><RIGA>1</RIGA><COL>1</COL><VALORE>x</VALORE><TIPO>1</TIPO><FORMATO/></ROW></LIST></DATI>");
                string output = Path.Combine(agent.Dir, "esportato.ods");
                Assert.Equal("\"Esportazione completata con successo\"", agent.Get("/ExportOds?PATH_DATI=" + data + "&PATH_OUTPUT=" + output + "&PATH_TEMPLATE=" + template).Item2);
                using (ZipArchive zip = ZipFile.OpenRead(output))
                {
                    XNamespace table = "urn:oasis:names:tc:opendocument:xmlns:table:1.0", office = "urn:oasis:names:tc:opendocument:xmlns:office:1.0";
                    // Row 1, column 1 maps to cells[0][0], row 2, column 3 to cells[1][2], and row
                    // 3, column 2 to cells[2][1], so the repeated rows and cells are expected to
                    // be written out one by one.
                    XElement[][] cells = XDocument.Load(zip.GetEntry("content.xml").Open()).Descendants(table + "table-row").Select(r => r.Elements(table + "table-cell").ToArray()).ToArray();
                    Assert.Equal("Totale", cells[0][0].Value);
                    // Type 3 puts 123.45 in the office:value attribute, which is what the
                    // assertion reads.
                    Assert.Equal("123.45", (string)cells[1][2].Attribute(office + "value"));
                    Assert.Equal("Nota", cells[2][1].Value);
                    // The mimetype entry must come through unchanged.
                    Assert.Equal("application/vnd.oasis.opendocument.spreadsheet", new StreamReader(zip.GetEntry("mimetype").Open()).ReadToEnd());
                }
                // Without PATH_OUTPUT the route answers 500 with a message naming that parameter.
                Assert.Equal(Tuple.Create(500, "\"Parametro PATH_OUTPUT mancante\""), agent.Get("/ExportOds?PATH_DATI=" + data));

                string taxonomy = Path.Combine(agent.Dir, "tassonomia.xsd");
                // Four elements: a plain item, an abstract item, a tuple, and one with no
                // substitution group.
                File.WriteAllText(taxonomy, "<xs:schema xmlns:xs=\"http://www.w3.org/2001/XMLSchema\" xmlns:xbrli=\"http://www.xbrl.org/2003/instance\" targetNamespace=\"http://example.org/tax\">" +
                    "<xs:element name=\"Ricavi\" id=\"tax_Ricavi\" substitutionGroup=\"xbrli:item\"/><xs:element name=\"Sezione\" id=\"tax_Sezione\" substitutionGroup=\"xbrli:item\" abstract=\"true\"/>" +
                    "<xs:element name=\"Gruppo\" id=\"tax_Gruppo\" substitutionGroup=\"xbrli:tuple\"/><xs:element name=\"Altro\" id=\"tax_Altro\"/></xs:schema>");
                // The route writes its list beside the schema as .elements.txt and answers with
                // that file's path as a JSON string.
                Assert.Equal(JsonConvert.SerializeObject(taxonomy + ".elements.txt"), agent.Get("/XBRLTaxonomyExplorer?PATH_XSD=" + taxonomy).Item2);
                // Each line holds a name, an abstract flag, a tuple flag, then tax and the target
                // namespace; Altro, in neither substitution group, is left out.
                Assert.Equal(new[] { "Ricavi 0 0 tax http://example.org/tax", "Sezione 1 0 tax http://example.org/tax", "Gruppo 0 1 tax http://example.org/tax" },
                    File.ReadAllLines(taxonomy + ".elements.txt"));
            }
        }
    }
}
