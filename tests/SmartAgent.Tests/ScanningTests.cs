/*
 * Drives the agent's scanner route and its batch-scan daemon end to end. LoadFeeder writes PNG
 * pages, some carrying a Code 128 barcode, into the folder named by WIA_SCANNER_PAGES. Scan starts
 * a /Scanner request in the background and keeps clicking the window's Scan button until that
 * request answers. Pages counts a PDF's pages with pdfinfo. The first test checks a JPEG written
 * to a path, a three-page PDF posted to a callback, and the 500 answers when the feeder vanishes
 * or no scanner is there. The second drops scanned PDFs into the scan folder and checks the
 * daemon's posts, split parts, discarded file and weekday log.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using ZXing;

namespace SmartAgent.Tests
{
    /// <summary>
    /// The /Scanner route (under Xvfb, with the WIA stand-in's feeder loaded from a folder) and the batch-scan
    /// protocol daemon, with the HTTP stand-in as callback and protocol service.
    /// </summary>
    [Collection("Desktop")]
    public class ScanningTests
    {
        /// <summary>Writes page images into the feeder: a page with a Code 128 barcode for a text, a blank page for null.</summary>
        private static void LoadFeeder(string folder, params string[] barcodes)
        {
            // Pages are named by zero-based index, so a later load into the same folder overwrites
            // the pages with the same index.
            Directory.CreateDirectory(folder);
            for (int i = 0; i < barcodes.Length; i++)
            {
                using (Bitmap page = new Bitmap(600, 800))
                using (Graphics graphics = Graphics.FromImage(page))
                {
                    graphics.Clear(Color.White);
                    // The caption sits near the bottom of the 800-pixel page, clear of the
                    // barcode, which spans 100 to 500 across and 100 to 250 down.
                    graphics.DrawString("Pagina " + (i + 1), new Font(FontFamily.GenericSansSerif, 20), Brushes.Black, 40, 700);
                    // A null entry leaves a page with only its caption, which the daemon test uses
                    // as a page without a barcode.
                    if (barcodes[i] != null)
                    {
                        BarcodeWriter writer = new BarcodeWriter { Format = BarcodeFormat.CODE_128 };
                        writer.Options.Width = 400;
                        writer.Options.Height = 150;
                        graphics.DrawImage(writer.Write(barcodes[i]), 100, 100);
                    }
                    page.Save(Path.Combine(folder, "p" + i + ".png"), ImageFormat.Png);
                }
            }
        }



        /// <summary>
        /// Runs pdfinfo, which must be on the PATH, and reads its whole output before waiting so
        /// that a full pipe cannot block the child. Substring(6) drops the six characters of
        /// "Pages:", so "Pages:          3" gives 3. If the output has no such line, First throws.
        /// </summary>
        private static int Pages(string pdf)
        {
            Process p = Process.Start(new ProcessStartInfo("pdfinfo", pdf) { UseShellExecute = false, RedirectStandardOutput = true });
            string info = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return int.Parse(info.Split('\n').First(l => l.StartsWith("Pages:")).Substring(6).Trim());
        }

        /// <summary>Opens the scanner window, presses Scan (it closes itself after the batch) and answers the route's reply.</summary>
        private static Tuple<int, string> Scan(AgentProcess agent, string query)
        {
            // The request runs in the background because the route answers only once the scanner
            // window closes. forceclose=1 and quality=90 go with every query.
            Task<Tuple<int, string>> call = Http.Background(() => agent.Get("/Scanner?forceclose=1&quality=90&" + query));
            Desktop.Click(agent, "Scan");
            // A click on a window just shown may be lost: click again while the window is still shown.
            for (int i = 0; i < 20 && !call.Wait(3000); i++)
            {
                // The name pattern is anchored, so only visible windows titled exactly Scan match.
                // The output holds one window id per line.
                string window = Desktop.Xdotool("search --onlyvisible --name \"^Scan$\"");
                if (window != "")
                {
                    // With several matches the last id is used, and the click lands 5 pixels in
                    // from the window's corner. Twenty rounds of three seconds bound the whole
                    // wait at about a minute.
                    Desktop.Xdotool("mousemove --window " + window.Split('\n').Last() + " 5 5 click 1");
                }
            }
            // Wait(0) only tests completion, so this fails when no answer came within the rounds
            // above.
            Assert.True(call.Wait(0));
            return call.Result;
        }

        [Fact]
        public void ScannerRouteWritesOrPostsTheScanAndReportsAMissingDevice()
        {
            using (StubProcess stub = new StubProcess("http/http_stub.py", AgentProcess.FreePort()))
            using (AgentProcess agent = new AgentProcess())
            {
                string feeder = Path.Combine(agent.Dir, "feeder");
                string output = Path.Combine(agent.Dir, "scansioni");
                Directory.CreateDirectory(output);
                // This is set before Start so that the agent process gets it in its environment.
                agent.Environment["WIA_SCANNER_PAGES"] = feeder;
                LoadFeeder(feeder, "1");
                agent.Start();

                // With forcepdf=0 and one page, the route writes a JPEG under path and answers
                // with that file's path as a JSON string.
                var single = Scan(agent, "forcepdf=0&path=" + output);
                string jpg = JsonConvert.DeserializeObject<string>(single.Item2);
                Assert.EndsWith(".jpg", jpg);
                // FF D8 is the JPEG start-of-image marker.
                Assert.Equal(new byte[] { 0xFF, 0xD8 }, File.ReadAllBytes(jpg).Take(2));

                LoadFeeder(feeder, "1", "2", "3");
                // With a callback and no path, the three pages come back as one PDF posted to the
                // stub, and the reply carries the stub's JSON record of that upload.
                var posted = Scan(agent, "url_callback=" + stub.Url + "scansione");
                JObject stored = JObject.Parse(JsonConvert.DeserializeObject<string>(posted.Item2));
                Assert.Equal("pdf", (string)stored["fields"]["estensione"]);
                Assert.Equal(3, Pages(Path.Combine(stub.Dir, (string)stored["files"]["attachment"]["filename"])));

                // The scanner goes away while the window is open: Scan ends its pass and the window stays open.
                LoadFeeder(feeder, "1");
                Task<Tuple<int, string>> gone = Http.Background(() => agent.Get("/Scanner?path=" + output));
                // The feeder is deleted only once the window is shown, so the route has found the
                // scanner and fails later, on the press of Scan.
                Desktop.Window(agent, "Scan");
                Directory.Delete(feeder, true);
                // Until keeps clicking Scan until the agent logs the scan exception.
                agent.Until(() => Desktop.Click(agent, "Scan"), () => agent.Output.Contains("ScannerForm - SCAN - Eccezione"), "the pass");
                // The request is still pending after a second, which shows the window stayed open
                // after the failed pass.
                Assert.False(gone.Wait(1000));
                Desktop.Click(agent, "Chiudi");
                Assert.True(gone.Wait(30000));
                Assert.Equal(500, gone.Result.Item1);

                // The feeder folder no longer exists, so the route shows its unavailable message
                // instead of the scan window, and closing that message gives 500.
                Task<Tuple<int, string>> none = Http.Background(() => agent.Get("/Scanner?path=" + output));
                Desktop.Window(agent, "Scanner non disponibile.");
                Desktop.Click(agent, "Chiudi");
                Assert.True(none.Wait(30000));
                Assert.Equal(500, none.Result.Item1);
            }
        }

        [Fact]
        public void BatchScanDaemonSplitsAtBarcodesPostsThePartsAndDiscardsAPdfWithoutOne()
        {
            using (StubProcess stub = new StubProcess("http/http_stub.py", AgentProcess.FreePort()))
            using (AgentProcess agent = new AgentProcess())
            {
                string feeder = Path.Combine(agent.Dir, "feeder");
                string scan = Path.Combine(agent.Dir, "scan");
                agent.Environment["WIA_SCANNER_PAGES"] = feeder;
                agent.SetAppSetting("ScanFolder", scan);
                agent.SetAppSetting("RemoteHost", stub.Url);
                agent.SetAppSetting("CODENTE", "E1");
                string daemons = Path.Combine(agent.ConfigDir, "Daemons.xml");
                // Enables only the batch protocol daemon, with a Sleep parameter of 300.
                File.WriteAllText(daemons, "<daemons><daemon clazz=\"SmartAgent.ScansioneBatchProtocolloDaemonExecutor\" active=\"true\">" +
                    "<params><param name=\"Sleep\" value=\"300\"/></params></daemon></daemons>");
                // A week-old log of today's weekday is started afresh.
                string log = Path.Combine(scan, "log", (int)DateTime.Now.DayOfWeek + ".log");
                // Logs are named by DayOfWeek as a number, 0 for Sunday to 6 for Saturday.
                // Back-dating the file by seven days makes it last week's log for the same
                // weekday. The assertions at the end check that its old text is gone.
                Directory.CreateDirectory(Path.GetDirectoryName(log));
                File.WriteAllText(log, "settimana scorsa\n");
                File.SetLastWriteTime(log, DateTime.Now.AddDays(-7));
                agent.Start();

                // The batch is scanned into a PDF through the scanner route, then dropped into the scan folder.
                LoadFeeder(feeder, "123", null, "456", null, null);
                // The batch is scanned into agent.Dir and moved into the scan folder only
                // afterwards, so the daemon sees a finished file.
                string batch = JsonConvert.DeserializeObject<string>(Scan(agent, "forcepdf=1&path=" + agent.Dir).Item2);
                LoadFeeder(feeder, null, "789");
                // This PDF's first page has no barcode. The test expects it to be moved to the
                // discarded folder and posted with id -1 and zero pages, even though its second
                // page carries a barcode.
                string noBarcode = JsonConvert.DeserializeObject<string>(Scan(agent, "forcepdf=1&path=" + feeder).Item2);
                File.Move(batch, Path.Combine(scan, "lotto.pdf"));
                agent.WaitFor(() => Directory.Exists(Path.Combine(scan, "elaborati")) && Directory.GetFiles(Path.Combine(scan, "elaborati")).Length == 1, "the batch", 60);
                // This file is moved only after the batch is done, so the posts arrive in the
                // order asserted below.
                File.Move(noBarcode, Path.Combine(scan, "senza.pdf"));
                agent.WaitFor(() => Directory.Exists(Path.Combine(scan, "scartati")) && Directory.GetFiles(Path.Combine(scan, "scartati")).Length == 1, "the discarded PDF", 60);

                // The stub appends one JSON line per request it receives.
                JObject[] posts = File.ReadAllLines(Path.Combine(stub.Dir, "requests.jsonl")).Select(JObject.Parse).ToArray();
                Assert.All(posts, p => Assert.Equal("/TestPF/services/salvaAllegatoProtocollo/", (string)p["path"]));
                Assert.Equal(new[] { "123:2", "456:3", "-1:0" }, posts.Select(p => p["fields"]["idProtocollo"] + ":" + p["fields"]["numeroPagine"]));
                Assert.Equal("E1", (string)posts[0]["fields"]["codiceEnte"]);
                // Sorted by name, the split parts are expected in barcode order, with two and
                // three pages.
                string[] parts = Directory.GetFiles(Path.Combine(scan, "separati")).OrderBy(f => f).ToArray();
                Assert.Equal(new[] { 2, 3 }, parts.Select(Pages));
                Assert.DoesNotContain("settimana scorsa", File.ReadAllText(log));
                Assert.Contains("Barcode: 456", File.ReadAllText(log));
            }
        }
    }
}
