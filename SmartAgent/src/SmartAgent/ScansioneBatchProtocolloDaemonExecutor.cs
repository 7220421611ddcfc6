/*
 * Polls a scanner folder for PDFs, splits each one into documents at pages that carry a barcode,
 * and uploads each piece to a remote protocol service. On each cycle, Execute takes the oldest PDF
 * and hands it to BarCode, which reads each page's barcode, cuts page ranges, saves them to
 * separati and posts them through CallWS. CallWS sets the shared documentToDiscard flag on a KO
 * reply, and that flag decides whether the original goes to elaborati or scartati. Moving the
 * original away lets the next cycle reach the next file.
 */
using System;
using System.IO;
using System.Linq;
using SmartAgentCommon;
using System.Configuration;
using System.Threading;
using System.Drawing;
using SmartAgentCommonCore;
using System.Net;
using SmartAgentUtils = SmartAgentCommon.SmartAgentUtils;

namespace SmartAgent
{
    public class ScansioneBatchProtocolloDaemonExecutor: BaseDaemonExecutor, IDaemonExecutor
    {
        #region Fields

        /// <summary>
        /// Root of all work: PDFs are picked up from here, and the elaborati, scartati, separati
        /// and log subfolders are created directly under it.
        /// </summary>
        string scannerFolder = ConfigurationManager.AppSettings["ScanFolder"];

        /// <summary>
        /// Poll interval kept as text; it is set through the Sleep property and parsed as
        /// milliseconds after each cycle.
        /// </summary>
        string sleep;
        string codiceEnte = String.IsNullOrEmpty(ConfigurationManager.AppSettings["CODENTE"]) ? "" : ConfigurationManager.AppSettings["CODENTE"];
        string codiceAoo = String.IsNullOrEmpty(ConfigurationManager.AppSettings["CODAOO"]) ? "" : ConfigurationManager.AppSettings["CODAOO"];
        /// <summary>
        /// Comma-separated integers, for example "90,180", which are turned into an int array for
        /// barcode reading; when the setting is unset, null is passed on instead.
        /// </summary>
        string rotationRetries = String.IsNullOrEmpty(ConfigurationManager.AppSettings["ROTATION_RETRIES"]) ? null : ConfigurationManager.AppSettings["ROTATION_RETRIES"];
        /// <summary>
        /// Only the exact value "1" turns on single-barcode mode, in which the first page's barcode
        /// labels the whole file.
        /// </summary>
        string barcodeOnlyFirstPage = String.IsNullOrEmpty(ConfigurationManager.AppSettings["BARCODE_ONLY_FIRST_PAGE"]) ? null : ConfigurationManager.AppSettings["BARCODE_ONLY_FIRST_PAGE"];

        FileSystemWatcher watchFolder = new FileSystemWatcher();

        const string ELABORATI_FOLDER = "elaborati";
        const string SCARTATI_FOLDER = "scartati";
        const string SEPARATI_FOLDER = "separati";
        const string LOG_FOLDER = "log";

        /// <summary>
        /// Sent as idProtocollo in place of a barcode when a file is rejected: -1 when page 1 has
        /// no barcode, -2 when a page renders as null.
        /// </summary>
        const string ERR_FIRST_PAGE_WITHOUT_BARCODE = "-1";
        const string ERR_BAD_CONTENT = "-2";

        const string ESITO_OK = "OK";
        const string ESITO_KO = "KO";

        /// <summary>
        /// Shared by BarCode and CallWS: BarCode clears it at the start of each file, CallWS sets
        /// it on a KO reply, and BarCode reads it at the end to choose the final folder.
        /// </summary>
        bool documentToDiscard = false;

        #endregion

        #region Public Methods

        public override void Execute()
        {
            // Only one file is handled per cycle; once BarCode has moved it away, the next cycle
            // finds the next oldest file.
            while (!ShouldStop)
            {
	            try
                {
                    SmartAgentUtils.Instance.WriteLog("Executing ScansioneBatchProtocolloDaemonExecutor - ScannerFolder: " + scannerFolder + "(" + sleep + ") : " + String.Format("{0:HH:mm:ss}", DateTime.Now), Agent.LogType);

                    System.IO.DirectoryInfo dirInfo = new DirectoryInfo(scannerFolder);
                    // GetFiles searches only the top level, so files already moved into the
                    // subfolders are not picked up again.
                    FileInfo[] pdfsSortByCreationTime = dirInfo.GetFiles("*.pdf").OrderBy(p => p.CreationTime).ToArray();

                    FileInfo fileInfo = null;
                    if (pdfsSortByCreationTime != null && pdfsSortByCreationTime.Length > 0)
                    {
                        fileInfo = pdfsSortByCreationTime.First();

                        SmartAgentUtils.Instance.WriteLog("File to scan: " + fileInfo.FullName);

                        BarCode(fileInfo.FullName);
                    }
                }
                catch (Exception exception)
                {
                    // Any failure is only logged, including one that BarCode rethrows after moving
                    // the file to scartati, so the loop keeps polling.
                    SmartAgentUtils.Instance.WriteLog("ScansioneBatchProtocolloDaemonExecutor error: " + exception.Message, Agent.LogType);
                }

                // Sleep must hold an integer number of milliseconds; this parse sits outside the
                // try, so a null or non-numeric value ends the loop with an exception.
                Thread.Sleep(Int32.Parse(Sleep));
            }

            Console.WriteLine("ScansioneBatchProtocolloDaemonExecutor Daemon Stopped!");
            return;
        }
        #endregion

        #region Private Methods

        private void BarCode(String filename)
        {
            // Computed once per file, so the moved original, the separati copies and every upload
            // share the same timestamped name.
            string destinationFilename = GetDestinationFilename(filename);

            try
            {
                int[] rotationRetriesArrayInt = null;
                // A non-integer entry makes Int32.Parse throw, which sends the file to scartati
                // through the catch at the end of this method.
                if (!String.IsNullOrEmpty(rotationRetries))
                {
                    SmartAgentUtils.Instance.WriteLog("rotationRetries: " + rotationRetries);
                    String[] rotationRetriesArray = rotationRetries.Split(',');

                    int i = 0;
                    rotationRetriesArrayInt = new int[rotationRetriesArray.Length];
                    foreach(string rotationRetry in rotationRetriesArray)
                    {
                        rotationRetriesArrayInt[i] = Int32.Parse(rotationRetry);
                        i++;
                    }
                }

                string currentBarcode = string.Empty;
                int currentIndex = 1;
                documentToDiscard = false;

                int numberOfPages = SmartAgentCommon.PdfManager.GetNumberOfPages(filename);

                for (int pageIndex = 1; pageIndex <= numberOfPages; pageIndex++)
                {
                    Bitmap bm = PdfManager.Pdf2Image(filename, pageIndex);
                    string barcode = BarcodeManager.BarcodeFromImage(bm, rotationRetriesArrayInt);
                    bm?.Dispose();

                    // A first page without a barcode rejects the whole file: the original goes to
                    // scartati first, then all pages are uploaded with code -1 and a page count of
                    // 0.
                    if (pageIndex == 1 && barcode == string.Empty)
                    {
                        byte[] content = PdfManager.SplitPdf(filename, currentIndex, numberOfPages);
                        MoveFile(filename, destinationFilename, SCARTATI_FOLDER);
                        CallWS(destinationFilename, content, ERR_FIRST_PAGE_WITHOUT_BARCODE, 0);
                        return;
                    }

                    // bm was only disposed above, not set to null, so this check still detects a
                    // page that could not be rendered; the pages from the start of the open
                    // segment to the end are then sent with code -2.
                    if (bm == null)
                    {
                        byte[] content = PdfManager.SplitPdf(filename, currentIndex, numberOfPages);
                        MoveFile(filename, destinationFilename, SCARTATI_FOLDER);
                        CallWS(destinationFilename, content, ERR_BAD_CONTENT, 0);
                        return;
                    }
                    
                    // In this mode the page-1 barcode labels all pages as one upload and no
                    // further pages are read; the file then goes to elaborati unless the service
                    // answered KO.
                    if (pageIndex == 1 && !String.IsNullOrEmpty(barcodeOnlyFirstPage) && barcodeOnlyFirstPage.Equals("1"))
                    {
                        byte[] content = PdfManager.SplitPdf(filename, currentIndex, numberOfPages);
                        CopyFile(filename, destinationFilename, SEPARATI_FOLDER, content, barcode, numberOfPages, currentIndex, numberOfPages);
                        CallWS(destinationFilename, content, barcode, numberOfPages);

                        break;
                    }

                    // A segment closes when a page after the first carries any barcode, even one
                    // equal to the current barcode, or when the last page is reached. Example with
                    // 5 pages, A on page 1 and B on page 3: page 3 sends pages 1-2 as A, and page
                    // 5 sends pages 3-5 as B.
                    if ((barcode != string.Empty && pageIndex > 1) || pageIndex == numberOfPages)
                    {
                        byte[] content = null;
                        int lastPage = pageIndex == numberOfPages ? pageIndex : pageIndex - 1;

                        // A last page with its own new barcode is left out of the closing segment
                        // and sent alone afterwards. Example: with A on page 1 and C on page 4 of
                        // 4, pages 1-3 go as A and page 4 goes as C.
                        if (pageIndex == numberOfPages && numberOfPages > 1 && barcode != string.Empty && barcode != currentBarcode)
                        {
                            lastPage--;
                        }

                        // currentBarcode is only updated at the end of each iteration, so without
                        // this step a one-page file would upload with an empty barcode.
                        if (numberOfPages == 1)
                        {
                            currentBarcode = barcode;
                        }

                        content = PdfManager.SplitPdf(filename, currentIndex, lastPage);

                        CopyFile(filename, destinationFilename, SEPARATI_FOLDER, content, currentBarcode, numberOfPages, currentIndex, lastPage);

                        // The page count sent is the segment length; for example, pages 3-5 give
                        // 3.
                        CallWS(
                            destinationFilename,
                            content,
                            currentBarcode,
                            (lastPage - currentIndex) + 1);

                        // The page that closed the segment becomes the start of the next one;
                        // after the last page this value is no longer used.
                        currentIndex = pageIndex;

                        if (pageIndex == numberOfPages && numberOfPages > 1 && barcode != string.Empty && barcode != currentBarcode)
                        {
                            content = PdfManager.SplitPdf(filename, numberOfPages, numberOfPages);

                            CopyFile(filename, destinationFilename, SEPARATI_FOLDER, content, barcode, numberOfPages, numberOfPages, numberOfPages);

                            CallWS(
                                destinationFilename,
                                content,
                                barcode,
                                1);
                        }
                    }
                        
                    // Pages without a barcode inherit the last barcode seen, and that barcode
                    // labels the segment when it closes.
                    currentBarcode = (barcode != string.Empty) ? barcode : currentBarcode;
                }

                // A single KO reply for any segment of this file sends the whole original to
                // scartati.
                if (documentToDiscard)
                {
                    MoveFile(filename, destinationFilename, SCARTATI_FOLDER);
                }
                else
                {
                    MoveFile(filename, destinationFilename, ELABORATI_FOLDER);
                }
            }
            catch(Exception ex)
            {
                // The original is moved to scartati before rethrowing, so Execute does not pick up
                // the same file again.
                SmartAgentUtils.Instance.WriteLog(ex.StackTrace);
                MoveFile(filename, destinationFilename, SCARTATI_FOLDER);
                throw ex;
            }
        }

        public string Sleep
        {
            get { return sleep; }
            set { sleep = value; }
        }

        /// <summary>
        /// Moves the original to &lt;scannerFolder&gt;/&lt;destinationFolder&gt;/&lt;timestamped
        /// name&gt;, with any * replaced by _. Errors while creating the folder or deleting an
        /// existing target are only logged, but File.Move sits outside that try and throws to the
        /// caller.
        /// </summary>
        private void MoveFile(string filename, string destinationFilename, string destinationFolder)
        {
            string destinationPath = filename.Replace(scannerFolder, scannerFolder + Path.DirectorySeparatorChar + destinationFolder);
            destinationFilename = Path.GetDirectoryName(destinationPath) + Path.DirectorySeparatorChar + destinationFilename;
            destinationFilename = SanitizeFilename(destinationFilename);

            try
            {
                if (!System.IO.Directory.Exists(scannerFolder + Path.DirectorySeparatorChar + destinationFolder))
                {
                    System.IO.Directory.CreateDirectory(scannerFolder + Path.DirectorySeparatorChar + destinationFolder);
                }

                // An existing file with the same name is deleted first, because File.Move does not
                // overwrite.
                if (System.IO.File.Exists(destinationFilename))
                {
                    System.IO.File.Delete(destinationFilename);
                }
            }
            catch (Exception err)
            {
                SmartAgentUtils.Instance.WriteLog(err.Message, Agent.LogType);
            }

            File.Move(filename, destinationFilename);
            SmartAgentUtils.Instance.WriteLog(filename + " --> " + destinationFilename);
        }

        /// <summary>
        /// Writes one segment's bytes to separati under the timestamped name with "_" and the
        /// barcode inserted before the extension, replacing any existing file, then appends a line
        /// to the weekday log. Example: doc.pdf with barcode 123 becomes
        /// &lt;timestamp&gt;_doc_123.pdf.
        /// </summary>
        private void CopyFile(string filename, string destinationFilename, string destinationFolder, byte[] content, string barcode, int numberOfPages, int startPage, int lastPage)
        {
            // The log records the timestamped original name, not the separati file name built
            // below.
            string log = destinationFilename;

            filename = filename.Replace(scannerFolder, scannerFolder + Path.DirectorySeparatorChar + destinationFolder);
                
            filename = Path.GetDirectoryName(filename) + Path.DirectorySeparatorChar +
            Path.GetFileNameWithoutExtension(destinationFilename) + "_" + barcode + Path.GetExtension(destinationFilename);

            filename = SanitizeFilename(filename);

            try
            {
                if (!System.IO.Directory.Exists(scannerFolder + Path.DirectorySeparatorChar + destinationFolder))
                {
                    System.IO.Directory.CreateDirectory(scannerFolder + Path.DirectorySeparatorChar + destinationFolder);
                }
               
                if (System.IO.File.Exists(filename))
                {
                    System.IO.File.Delete(filename);
                }
            }
            catch (Exception err)
            {
                SmartAgentUtils.Instance.WriteLog(err.Message, Agent.LogType);
            }

            File.WriteAllBytes(filename, content);
            WriteLog(log, barcode, numberOfPages, startPage, lastPage);
        }

        private void WriteLog(string fileName, string barcode, int numberOfPages, int startPage, int lastPage)
        {
            // There is one log file per weekday: DayOfWeek gives 0 for Sunday through 6 for
            // Saturday, so the names run from 0.log to 6.log.
            string logFilename = scannerFolder + Path.DirectorySeparatorChar + LOG_FOLDER + Path.DirectorySeparatorChar + ((int)DateTime.Now.DayOfWeek) + ".log";
            try
            {
                if (!System.IO.Directory.Exists(scannerFolder + Path.DirectorySeparatorChar + LOG_FOLDER))
                {
                    System.IO.Directory.CreateDirectory(scannerFolder + Path.DirectorySeparatorChar + LOG_FOLDER);
                }

                // A file last written on another date is deleted before appending, so each weekday
                // file holds only the current day's entries and is reused a week later;
                // File.Delete on a missing file does nothing.
                if (!File.Exists(logFilename) || (File.Exists(logFilename) && File.GetLastWriteTime(logFilename).Date != DateTime.Now.Date))
                {
                    File.Delete(logFilename);
                }

                // Entries are tab-separated, and the segment is given as its first-last page
                // range.
                string logMessage = DateTime.Now.ToString("yyy-MM-dd_HHmmss") + "\tFile: " + fileName +
                    "\tPagine: " + numberOfPages + "\tBarcode: " + barcode +
                    "\tPag.(da-a): " + startPage.ToString() + "-" + lastPage + Environment.NewLine;

                File.AppendAllText(logFilename, logMessage);
            }
            catch(Exception err)
            {
                SmartAgentUtils.Instance.WriteLog(err.Message, Agent.LogType);
            }           
        }

        /// <summary>
        /// Posts one segment as hand-built multipart form data. The fields are idProtocollo (a
        /// barcode or an error code), fileName, numeroPagine, codiceEnte and codiceAoo, followed by
        /// the PDF bytes as attachment. Network errors and non-success statuses throw from
        /// GetResponse to the caller; a reply of exactly KO sets documentToDiscard.
        /// </summary>
        private void CallWS(string filename, byte[] content, string barcode, int numberOfPages)
        {
            String salvaAllegatoProtocollo = ConfigurationManager.AppSettings["RemoteHost"] + ConfigurationManager.AppSettings["WS_CW2"] + "salvaAllegatoProtocollo/";
     
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(salvaAllegatoProtocollo);

            // The boundary is the current tick count in hex, so it differs from call to call.
            string boundary = "----------------------------" + DateTime.Now.Ticks.ToString("x");
            request.Method = "POST";
            request.ContentType = "multipart/form-data; boundary=" + boundary;
            request.KeepAlive = true;
            request.Credentials = CredentialCache.DefaultCredentials;

            MemoryStream ms = new MemoryStream();
            StreamWriter stOut = new StreamWriter(ms);

            stOut.Write("\r\n--" + boundary + "\r\n");
            stOut.Write("Content-Disposition: form-data; name=\"{0}\"\r\n\r\n{1}", "idProtocollo", barcode);

            stOut.Write("\r\n--" + boundary + "\r\n");
            stOut.Write("Content-Disposition: form-data; name=\"{0}\"\r\n\r\n{1}", "fileName", filename);

            stOut.Write("\r\n--" + boundary + "\r\n");
            stOut.Write("Content-Disposition: form-data; name=\"{0}\"\r\n\r\n{1}", "numeroPagine", numberOfPages);

            stOut.Write("\r\n--" + boundary + "\r\n");
            stOut.Write("Content-Disposition: form-data; name=\"{0}\"\r\n\r\n{1}", "codiceEnte", codiceEnte);

            stOut.Write("\r\n--" + boundary + "\r\n");
            stOut.Write("Content-Disposition: form-data; name=\"{0}\"\r\n\r\n{1}", "codiceAoo", codiceAoo);

            stOut.Write("\r\n--" + boundary + "\r\n");
            stOut.Write("Content-Disposition: form-data;name=\"{0}\";filename=\"{1}\"\r\nContent-Type: {2}\r\n\r\n", "attachment", filename, "application/octet-stream");

            // The writer buffers its text, so it is flushed before raw bytes go straight into the
            // same stream; without the flush, the part headers would land after the content.
            stOut.Flush();

            // All callers pass PdfManager.SplitPdf output here; when it is null, the body ends
            // after the attachment headers with no closing boundary.
            if (content != null)
            {
                ms.Write(content, 0, content.Length);
                stOut.Write("\r\n--" + boundary + "--\r\n");
                stOut.Flush();
            }

            // The length is taken after all writes and flushes, so it counts the headers, the
            // content and the closing boundary.
            request.ContentLength = ms.Length;

            using (Stream requestStream = request.GetRequestStream())
            {
                ms.WriteTo(requestStream);
            }
            ms.Close();

            WebResponse response = request.GetResponse();
            StreamReader sr = new StreamReader(response.GetResponseStream());
            string responseText = sr.ReadToEnd();

            // The comparison is exact and case-sensitive; any other reply, including KO with
            // surrounding whitespace, is only logged.
            if (responseText.Equals(ESITO_KO))
            {
                documentToDiscard = true;
            }

            SmartAgentUtils.Instance.WriteLog("Response form server: " + responseText, Agent.LogType);
        }

        private int extractIdProtocolloFromBarcode(string barcode)
        {
            return Int32.Parse(barcode);
        }

        /// <summary>
        /// Keeps only the file name and prefixes it with the current time in yyy-MM-dd_HHmmss form;
        /// for example, C:\scan\doc.pdf becomes &lt;timestamp&gt;_doc.pdf.
        /// </summary>
        private string GetDestinationFilename(string filename)
        {
            return DateTime.Now.ToString("yyy-MM-dd_HHmmss") + "_" + Path.GetFileNameWithoutExtension(filename) + Path.GetExtension(filename);
        }

        private string SanitizeFilename(string input)
        {
            return input.Replace("*", "_");
        }

        #endregion
    }
}
