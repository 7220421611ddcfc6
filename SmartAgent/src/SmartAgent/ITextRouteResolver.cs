/*
 * Carries out PDF jobs chosen by the "function" query value, using iTextSharp, Ghostscript or the
 * Sejda console. A merge is built over several requests: addFileToMerge appends paths to a static
 * list, then merge, ghostscript or sedja starts a background thread that joins those files into
 * one output. That thread clears the list, zeroes the progress counter and sets the state back to
 * idle when it ends. The status function reports that state, and other functions add an image page
 * to a PDF/A file or unembed TrueType fonts.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Collections.Generic;
using System.Threading;
using SmartAgentCommon;
using System.Net;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.Collections.Specialized;
using Newtonsoft.Json;
using iTextSharp.xmp;
using System.Xml.Serialization;
namespace SmartAgent
{
    /// <summary>
    /// The static fields below are shared by every instance and by the merge threads, so a file
    /// list built through one request is seen by the next.
    /// </summary>
    public class ITextRouteResolver : BaseRouteResolver, IRouteResolver
    {
        public const string cFunction = "function";
        public const string cFilename = "filename";
        public const string cCrypt = "crypt";
        public const string cOldmerge = "oldmerge";
        public const string cAddFileToMerge = "addFileToMerge";
        public const string cClearMergeFileList = "clearMergeFileList";
        public const string cMerge = "merge";
        public const string cRemoveFonts = "removeFonts";
        public const string cAddImage = "addImage";
        public const string cStatus = "status";
        public const string cGhostscript = "ghostscript";
        public const string cSedja = "sedja";
        public const string cPdfa = "pdfa";

        /// <summary>
        /// Stays merging from the moment a merge thread is started until that thread's finally
        /// block resets it to idle. While it is merging, new merge requests are refused.
        /// </summary>
        private static action currentAction;
        /// <summary>
        /// Paths in the order they were added, which is the order their pages appear in the output;
        /// duplicates and nulls are kept as given.
        /// </summary>
        private static List<String> pdfFilenames = new List<String>();
        /// <summary>
        /// The count of input files found on disk by the running merge, reported with the list size
        /// as progress, for example "files:40/120".
        /// </summary>
        private static int filesElaborated;
        /// <summary>
        /// Source of the PSW byte array below and the owner password that doCrypt applies after a
        /// concatenation.
        /// </summary>
        private static string psw = "pdf";
        private enum action
        {
            idle = 0,
            merging = 1,
            concatenating = 2
        };
        /// <summary>
        /// Always answers 200. The body is a JSON string such as "iText. action:merge.
        /// exitcode:True. files:0/3", so callers must read exitcode to see what happened. For
        /// merge, ghostscript and sedja, True only means the background thread was started, not
        /// that the output was written.
        /// </summary>
        public RouteResolverResponse SendResponse(SmartAgentCommonCore.ISmartAgent agent, HttpListenerContext context)
        {
            bool result = false;
            String responseMessage = null;

            // A missing function value becomes "", so the Equals calls below cannot throw and the
            // request falls to the unrecognised branch.
            NameValueCollection query_string = RouteHelper.ParseQueryString(context);
            string function = query_string.Get(cFunction) ?? "";
            if (function.Equals(cAddFileToMerge))
            {
                String filename = query_string.Get(cFilename);
                result = addFileToMerge(filename);
            }
            else if (function.Equals(cAddImage))
            {
                String sourceImageFileName = query_string.Get("sourceImageFileName");
                String pdfFilename = query_string.Get("pdfFilename");

                result = addImage(sourceImageFileName, pdfFilename);
            }
            else if (function.Equals(cClearMergeFileList))
            {
                result = clearMergeFileList();
            }
            else if(function.Equals(cGhostscript)){
                String filename = query_string.Get(cFilename);
                // Only the exact lowercase string "true" turns the option on; any other value, or
                // none, leaves it off.
                bool pdfa = "true".Equals(query_string.Get(cPdfa));
                // The state is checked and set here, before the thread starts. A request arriving
                // while a merge runs gets exitcode False, and the file list is left as it is.
                if (currentAction != action.merging)
                {
                    currentAction = action.merging;
                    Thread task = new Thread(() => mergeViaGhostscript(filename, pdfa));
                    task.Start();
                    result = true;
                }
                else
                {
                    result = false;
                }
            }
            else if(function.Equals(cSedja)){
                String filename = query_string.Get(cFilename);
                if (currentAction != action.merging)
                {
                    currentAction = action.merging;
                    Thread task = new Thread(() => mergeViaSedja(filename));
                    task.Start();
                    result = true;
                }
                else
                {
                    result = false;
                }
            }
            else if (function.Equals(cMerge))
            {
                String filename = query_string.Get(cFilename);
                bool crypt = "true".Equals(query_string.Get(cCrypt));
                // A missing oldmerge value counts as false, which selects the concatenate path in
                // merge.
                bool oldmerge = (query_string.Get(cOldmerge) != null) ? query_string.Get(cOldmerge).Equals("true") : false;
                if (currentAction != action.merging)
                {
                    currentAction = action.merging;
                    Thread task = new Thread(() => merge(filename, crypt, oldmerge));
                    task.Start();
                    result = true;
                }
                else
                {
                    result = false;
                }
            }
            else if (function.Equals(cRemoveFonts))
            {
                String source = query_string.Get("source");
                String destination = query_string.Get("destination");

                result = removeFonts(source, destination);

            }
            else if (function.Equals(cStatus))
            {
                // The three-second pause comes before the state is read, so each status call takes
                // at least that long.
                Thread.Sleep(3000);
                responseMessage = currentAction.ToString() + ". ";
                result = true;
            }
            else {
                SmartAgentCommon.SmartAgentUtils.Instance.WriteLog("ItextRouteResolver - string responseMessage = iText. action not recognised:" + function, SmartAgentCommonCore.SmartAgentUtils.LogType.DEBUG);
            }

            string logMessage = "iText. action:" + function + ". exitcode:" + result.ToString();
            // Only the merge-related functions add the progress counts to the message.
            if (function.Equals(cAddFileToMerge) | function.Equals(cClearMergeFileList) | function.Equals(cMerge) | function.Equals(cSedja) | function.Equals(cGhostscript) | function.Equals(cStatus))
            {
                logMessage += ". files:" + filesElaborated.ToString() + "/" + pdfFilenames.Count.ToString();
            }
            if (responseMessage != null)
            {
                logMessage += ". message:" + responseMessage;
            }
            RouteResolverResponse response = new RouteResolverResponse();
            response.Status = 200;
            response.Message = JsonConvert.SerializeObject(logMessage);
            
            return response;
        }

        /// <summary>
        /// Runs on a background thread. With oldmerge false, it uses PdfConcatenate and then
        /// encrypts afterwards if asked; with oldmerge true, it uses PdfCopyFields with the
        /// encryption set on the writer.
        /// </summary>
        private bool merge(String pdfFinalFilename, bool crypt, bool oldmerge)
        {
            if (!oldmerge) {
                return concatenate(pdfFinalFilename, crypt);
            }else{
                return mergeCryptNoCrypt(pdfFinalFilename, crypt);
            }
        }

        private bool mergeNoCrypt(String pdfFinalFilename)
        {
            return mergeCryptNoCrypt(pdfFinalFilename, false);
        }

        /// <summary>
        /// Does nothing when the list is empty or the target name is null, yet still returns true.
        /// In every case the finally block empties the list and sets the state to idle.
        /// </summary>
        private bool mergeCryptNoCrypt(String pdfFinalFilename, bool crypt)
        {
            try
            {
                if (pdfFilenames.Count > 0 && pdfFinalFilename != null)
                {
                    filesElaborated = 0;
                    // FileMode.Create truncates any existing output. It also creates the file on
                    // disk, which is what makes the File.Exists check on the target inside the
                    // loop pass.
                    PdfCopyFields pdfCopyFieldsTarget = new PdfCopyFields(new FileStream(pdfFinalFilename, FileMode.Create));
                    pdfCopyFieldsTarget.SetFullCompression();
                    // Encryption is set before the first document is added, so it applies to the
                    // whole output. The user password comes from USER and the owner password from
                    // PSW.
                    if(crypt)  pdfCopyFieldsTarget.SetEncryption(USER, PSW, PdfWriter.ALLOW_SCREENREADERS | PdfWriter.ALLOW_PRINTING | PdfWriter.ALLOW_COPY, PdfWriter.ENCRYPTION_AES_128 | PdfWriter.DO_NOT_ENCRYPT_METADATA);
                    foreach (string filename in pdfFilenames)
                    {
                        if (System.IO.File.Exists(pdfFinalFilename))
                        {
                            // Input paths that do not exist are skipped without an error and are
                            // not counted in filesElaborated.
                            if (System.IO.File.Exists(filename))
                            {
                                PdfReader pdfReader = new PdfReader(filename);
                                pdfCopyFieldsTarget.AddDocument(pdfReader);
                                pdfReader = null;
                                filesElaborated++;
                            }
                        }
                    }
                    pdfCopyFieldsTarget.Close();
                    pdfCopyFieldsTarget = null;
                }
            }
            catch (Exception e)
            {
                SmartAgentCommon.SmartAgentUtils.Instance.WriteLog("ItextRouteResolver - mergeCryptNoCrypt - Eccezione: " + e.Message, SmartAgentCommonCore.SmartAgentUtils.LogType.DEBUG);
                return false;
            }
            finally
            {
                // This runs on success, on exception and on the early-exit path alike, so a failed
                // merge also throws away the file list.
                clearMergeFileList();
                filesElaborated = 0;
                currentAction = action.idle;
            }

            return true;
        }

        /// <summary>
        /// Ghostscript is given at most 100 inputs per run. With more files, each batch is written
        /// to its own partial PDF, and a recursive call then merges those partials into the final
        /// name and deletes them. The pdfa flag adds -dPDFA=1 to every run.
        /// </summary>
        private bool mergeViaGhostscript(string pdfFinalFilename, bool pdfa) {
            bool result = false;
            try
            {
                int numbers = pdfFilenames.Count;
                int maxFilesPerGhostscript = 100;
                // Ceiling division that gives 0 for an empty list. For 250 files: 249/100 + 1 = 3
                // runs; for 0 files: (-1)/100 truncates to 0, plus min(0,1) = 0, so no run at all.
                int numberOfGhostscriptInvocations = (numbers - 1) / maxFilesPerGhostscript + Math.Min(numbers, 1);
                String idealPDFFinalFilename;
                List<String> subsets = new List<string>();
                for (int i = 0; i < numberOfGhostscriptInvocations; i++)
                {
                    // The decision uses the full list size, not the remaining count, so either
                    // every run writes a partial file or the single run writes the final name.
                    if (pdfFilenames.Count > maxFilesPerGhostscript)
                    {
                        // For 250 files the partials are named x_1_100.pdf, x_101_200.pdf and
                        // x_201_250.pdf. The names differ only if pdfFinalFilename contains
                        // ".pdf".
                        idealPDFFinalFilename = pdfFinalFilename.Replace(".pdf", "_" + (i * maxFilesPerGhostscript + 1).ToString() + "_" + (i * maxFilesPerGhostscript + Math.Min(maxFilesPerGhostscript, numbers)).ToString() + ".pdf");
                        subsets.Add(idealPDFFinalFilename);
                    }
                    else {
                        idealPDFFinalFilename = pdfFinalFilename;
                    }
                    string arguments = "-q";
                    if (pdfa)
                    {
                        arguments += " -dPDFA=1";
                    }
                    // Color is converted to RGB with the srgb.icc profile, and Ghostscript's
                    // automatic page rotation is turned off.
                    arguments += " -dBATCH -dNOPAUSE -dNOOUTERSAVE -sColorConversionStrategy=/RGB -sOutputICCProfile=srgb.icc -sDEVICE=pdfwrite -dNOPLATFONTS -dAutoRotatePages=/None ";
                    // Quotes are stripped from each path before it is wrapped in quotes, so a name
                    // cannot close the quoted argument early.
                    arguments += "-sOutputFile=\"" + idealPDFFinalFilename.Replace("\"", "") + "\" ";
                    if (numbers > 0 && pdfFinalFilename != null)
                    {
                        filesElaborated = 0;
                        // Covers the indices of batch i. For i = 2 with 50 remaining, that is j =
                        // 200 to 249. Paths that do not exist on disk are left out of the command.
                        for (int j = i * maxFilesPerGhostscript; j < i * maxFilesPerGhostscript + Math.Min(maxFilesPerGhostscript, numbers); j++)
                        {
                            String filename = pdfFilenames[j];
                            if (System.IO.File.Exists(filename))
                            {
                                arguments = arguments + " \"" + Path.GetFullPath(filename).Replace("\"", "") + "\"";
                                filesElaborated++;
                            }
                        }
                    }
                    Process process = new Process();
                    
                    string path=Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase);
                    // The Ghostscript executable is expected under lib\gs\bin next to this
                    // assembly. CodeBase is a file: URI, so the "file:\" prefix left by
                    // GetDirectoryName is removed.
                    process.StartInfo.FileName = path.Replace("file:\\", "") + "\\lib\\gs\\bin\\gswin32c.exe";
                    process.StartInfo.FileName = "\"" + process.StartInfo.FileName + "\"";

                    process.StartInfo.Arguments = arguments;
                    process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    process.Start();
                    // The runs happen one after another. Each one is waited for before the next
                    // batch, or the final merge, reads its output.
                    process.WaitForExit();
                    SmartAgentCommon.SmartAgentUtils.Instance.WriteLog("ItextRouteResolver - mergeGhostscript " + process.StartInfo.FileName + " " + process.StartInfo.Arguments, SmartAgentCommonCore.SmartAgentUtils.LogType.DEBUG);
                    // The remaining count drives both the end index and the names of the next
                    // batch.
                    numbers -= Math.Min(maxFilesPerGhostscript, numbers);
                }

                // The recursive call sees only the partial files, at most 100 for up to 10,000
                // inputs, so it writes straight to pdfFinalFilename. Its own finally clears the
                // list and sets idle before the partials are deleted here.
                if (pdfFilenames.Count > maxFilesPerGhostscript)
                {
                    clearMergeFileList();
                    filesElaborated = 0;
                    foreach (string perc in subsets)
                    {
                        pdfFilenames.Add(perc);
                    }
                    mergeViaGhostscript(pdfFinalFilename, pdfa);
                    foreach (string perc in subsets)
                    {
                        System.IO.File.Delete(perc);
                    }
                }
                result = true;
            }
            catch (Exception e){
                SmartAgentCommon.SmartAgentUtils.Instance.WriteLog("ItextRouteResolver - mergeViaGhostscript - Eccezione: " + e.Message, SmartAgentCommonCore.SmartAgentUtils.LogType.DEBUG);
            }
            finally
            {
                clearMergeFileList();
                filesElaborated = 0;
                currentAction = action.idle;
            }
            return result;
        }

        /// <summary>
        /// Follows the same batching pattern as mergeViaGhostscript, except that the inputs are
        /// handed to the Sejda console through a comma-separated list file rather than on the
        /// command line.
        /// </summary>
        private bool mergeViaSedja(string pdfFinalFilename) {
            bool result = false;
            try{
                int numbers = pdfFilenames.Count;
                // With a batch size of 100000, nearly every list is merged in a single run
                // straight to pdfFinalFilename.
                int maxFilesPerSedja = 100000;
                int numberOfSedjaInvocations = (numbers - 1) / maxFilesPerSedja + Math.Min(numbers, 1);
                String idealPDFFinalFilename;
                List<String> subsets = new List<string>();
                string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase);
                // The list file sits beside the assembly at one fixed path. It is rewritten for
                // each batch and deleted once all runs have finished.
                string listfilename = path.Replace("file:\\", "") + "\\list.csv";
                for (int i = 0; i < numberOfSedjaInvocations; i++)
                {
                    if (pdfFilenames.Count > maxFilesPerSedja)
                    {
                        idealPDFFinalFilename = pdfFinalFilename.Replace(".pdf", "_" + (i * maxFilesPerSedja + 1).ToString() + "_" + (i * maxFilesPerSedja + Math.Min(maxFilesPerSedja, numbers)).ToString() + ".pdf");
                        subsets.Add(idealPDFFinalFilename);
                    }
                    else {
                        idealPDFFinalFilename = pdfFinalFilename;
                    }

                    string arguments = " merge --l \"" + listfilename + "\" --o \"" + idealPDFFinalFilename.Replace("\"", "") + "\" --overwrite --compressed ";
                    string list= "";

                    if (numbers > 0 && pdfFinalFilename != null)
                    {
                        filesElaborated = 0;
                        // This loop stops one entry short of the batch end. Only entries that
                        // exist on disk are written, each followed by a comma.
                        for (int j = i * maxFilesPerSedja; j < i * maxFilesPerSedja + Math.Min(maxFilesPerSedja, numbers) - 1; j++)
                        {
                            String filename = pdfFilenames[j];
                            if (System.IO.File.Exists(filename))
                            {
                                list = list + filename + ",";
                                filesElaborated++;
                            }
                        }
                        // The last entry of the batch is appended with no trailing comma and no
                        // existence check. Three files give "a,b,c".
                        list+= pdfFilenames[i * maxFilesPerSedja + Math.Min(maxFilesPerSedja, numbers) - 1];

                        // The list is only written when there are inputs and a target name;
                        // otherwise the run uses whatever list file is already on disk.
                        File.WriteAllText(listfilename, list);
                    }

                    Process process = new Process();
                    process.StartInfo.FileName = path.Replace("file:\\", "") + "\\lib\\sedja\\bin\\sejda-console.bat";
                    process.StartInfo.FileName = "\"" + process.StartInfo.FileName + "\"";

                    process.StartInfo.Arguments = arguments;
                    process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    SmartAgentCommon.SmartAgentUtils.Instance.WriteLog("ItextRouteResolver - mergeSedja " + process.StartInfo.FileName + " " + process.StartInfo.Arguments, SmartAgentCommonCore.SmartAgentUtils.LogType.DEBUG);
                    process.Start();
                    process.WaitForExit();
                    numbers -= Math.Min(maxFilesPerSedja, numbers);
                }

                if (pdfFilenames.Count > maxFilesPerSedja)
                {
                    clearMergeFileList();
                    filesElaborated = 0;
                    foreach (string perc in subsets)
                    {
                        pdfFilenames.Add(perc);
                    }
                    mergeViaSedja(pdfFinalFilename);
                    foreach (string perc in subsets)
                    {
                        System.IO.File.Delete(perc);
                    }
                }
                // A missing file causes no exception in File.Delete, so this also succeeds when no
                // list was ever written.
                System.IO.File.Delete(listfilename);

                result = true;
            }
            catch (Exception e)
            {
                SmartAgentCommon.SmartAgentUtils.Instance.WriteLog("ItextRouteResolver - mergeViaSedja - Eccezione: " + e.Message, SmartAgentCommonCore.SmartAgentUtils.LogType.DEBUG);
            }
            finally
            {
                clearMergeFileList();
                filesElaborated = 0;
                currentAction = action.idle;
            }
            return result;
        }

        /// <summary>
        /// Builds the output from the pages of each listed file, then, when crypt is set, encrypts
        /// the finished file in place through doCrypt. An empty list or a null name skips the
        /// concatenation, but crypt still runs doCrypt on that name.
        /// </summary>
        private bool concatenate(String pdfFinalFilename, bool crypt)
        {
            try
            {
                if (pdfFilenames.Count > 0 && pdfFinalFilename != null)
                {
                    filesElaborated = 0;
                    FileStream fileStream = new FileStream(pdfFinalFilename, FileMode.Create);
                    PdfConcatenate pdfConcatenate = new PdfConcatenate(fileStream,true);
                    foreach (string filename in pdfFilenames)
                    {
                        if (System.IO.File.Exists(pdfFinalFilename))
                        {
                            if (System.IO.File.Exists(filename))
                            {
                                // The reader is opened with PSW as the password, so inputs already
                                // encrypted with the same password, such as earlier outputs of
                                // this class, can be read.
                                PdfReader pdfReader = new PdfReader(filename, PSW);
                                pdfConcatenate.AddPages(pdfReader);
                                // Each reader is closed as soon as its pages are copied, so only
                                // one input file is open at a time.
                                pdfReader.Close();
                                pdfReader.Dispose();
                                pdfReader = null;
                                filesElaborated++;
                            }
                        }
                    }
                    pdfConcatenate.Close();
                    pdfConcatenate = null;
                }

                if (crypt)
                {
                    doCrypt(pdfFinalFilename, psw);
                }
            }
            catch (Exception e)
            {
                SmartAgentCommon.SmartAgentUtils.Instance.WriteLog("ItextRouteResolver - concatenate - Eccezione: " + e.Message, SmartAgentCommonCore.SmartAgentUtils.LogType.DEBUG);
                return false;
            }
            finally
            {
                // The list and the state are reset here even when concatenate is called from
                // addImage rather than from a merge thread.
                clearMergeFileList();
                filesElaborated = 0;
                currentAction = action.idle;
            }

            return true;
        }

        /// <summary>
        /// The file is renamed to a temporary name, and an encrypted copy is written back under the
        /// original name. The psw parameter is used as the owner password, with no user password.
        /// </summary>
        private void doCrypt(string pdfFinalFilename, string psw)
        {
            string tempFilename = pdfFinalFilename + "tmp";
            try
            {
                if (System.IO.File.Exists(tempFilename))
                {
                    System.IO.File.Delete(tempFilename);
                }
                // File.Move fails if the source is missing. The catch block then finds no
                // temporary file and leaves things as they were.
                File.Move(pdfFinalFilename, tempFilename);
                using (Stream input = new FileStream(pdfFinalFilename,FileMode.Create,FileAccess.Write,FileShare.None))
                {

                    PdfReader reader = new PdfReader(tempFilename);
                    // The true argument selects strong encryption; the last argument is the
                    // permissions value, passed as given.
                    PdfEncryptor.Encrypt(reader, input, true, null, psw, 2590);
                    reader.Close();
                }
            }
            catch(Exception e){ 
                // The document is not lost: the unencrypted one is put back.
                if (File.Exists(tempFilename)) File.Copy(tempFilename, pdfFinalFilename, true);
            }
            finally
            {
                File.Delete(tempFilename);
            }
        }

        /// <summary>
        /// Instance fields, initialised when the object is built. PSW takes its bytes from the
        /// static psw field.
        /// </summary>
        private byte[] USER = Encoding.UTF8.GetBytes("");
        private byte[] PSW = Encoding.UTF8.GetBytes(psw);

        /// <summary>
        /// Always succeeds and performs no checks; a path that does not exist is only skipped
        /// later, by the merge.
        /// </summary>
        private bool addFileToMerge(string filename)
        {
            pdfFilenames.Add(filename);
            return true;
        }

        private bool clearMergeFileList()
        {
            pdfFilenames.Clear();
            return true;
        }

        /// <summary>
        /// Prints the fonts of the source, then visits every object in the cross-reference table,
        /// stripping embedded TrueType data from each font dictionary. It writes the result to the
        /// destination through a stamper that makes no other changes.
        /// </summary>
        private bool removeFonts(string source, string destination)
        {
            listFonts(source);
            PdfReader pdfReader = new PdfReader(source);
            // Object 0 is never a real object, so the loop starts at 1.
            int n = pdfReader.XrefSize;
            PdfObject obj;

            for (int i = 1; i < n; ++i)
            {
                obj = pdfReader.GetPdfObject(i);
                if (obj == null || !obj.IsDictionary())
                    continue;
                unembedTTF((PdfDictionary)obj);
            }
            // Drops the font file streams that no longer have any references, so they are left out
            // of the output.
            pdfReader.RemoveUnusedObjects();
            FileStream fileStream = new FileStream(destination, FileMode.Create);
            PdfStamper pdfStamper = new PdfStamper(pdfReader, fileStream);
            pdfStamper.Close();
            pdfReader.Close();
            return true;
        }

        /// <summary>
        /// Only acts on font dictionaries. It removes the subset prefix from the font name and the
        /// FontFile2 entry from the descriptor, so a viewer has to supply the font by name.
        /// </summary>
        private void unembedTTF(PdfDictionary dict)
        {
            if (!dict.IsFont()) return;
            // A font dictionary that itself holds a FontFile2 entry is left untouched.
            if (dict.GetAsDict(PdfName.FONTFILE2) != null)
                return;
            PdfName baseFont = dict.GetAsName(PdfName.BASEFONT);
            if (baseFont == null) return;
            // The name bytes start with "/", so index 7 is the "+" after a six-letter subset tag.
            // "/ABCDEF+Arial" becomes "Arial".
            if (baseFont.GetBytes().Length > 7 && baseFont.GetBytes()[7] == '+')
            {
                baseFont = new PdfName(baseFont.ToString().Substring(8));
                dict.Put(PdfName.BASEFONT, baseFont);
            }
            // Without a descriptor there is no embedded file to remove, so the font keeps only its
            // renamed BaseFont.
            PdfDictionary fontDescriptor = dict.GetAsDict(PdfName.FONTDESCRIPTOR);
            if (fontDescriptor == null) return;
            fontDescriptor.Put(PdfName.FONTNAME, baseFont);
            fontDescriptor.Remove(PdfName.FONTFILE2);
        }
        /// <summary>
        /// Opens a separate reader on the file and writes one line per font for each page's
        /// resources.
        /// </summary>
        public void listFonts(string src)
        {
            PdfReader reader = new PdfReader(src);
            PdfDictionary resources;
            for (int p = 1; p <= reader.NumberOfPages; p++)
            {
                resources = reader.GetPageN(p).GetAsDict(PdfName.RESOURCES);
                processResource(resources);
            }
            reader.Close();
        }
        /// <summary>
        /// Recurses into every XObject dictionary before listing fonts, so the output follows the
        /// nesting of the resources. Null resources end that branch.
        /// </summary>
        public static void processResource(PdfDictionary resource)
        {
            if (resource == null) return;
            PdfDictionary xobject = resource.GetAsDict(PdfName.XOBJECT);
            if (xobject != null)
            {
                foreach (PdfName key in xobject.Keys)
                {
                    processResource(xobject.GetAsDict(key));
                }
            }
            PdfDictionary fonts = resource.GetAsDict(PdfName.FONT);
            if (fonts == null) return;
            PdfDictionary font;
            foreach (PdfName key in fonts.Keys)
            {
                font = fonts.GetAsDict(key);
                // Adding "" turns a missing name into an empty string instead of null.
                String baseFont = font.GetAsName(PdfName.BASEFONT)+"";
                // "/ABCDEF+Arial" is printed as "Arial subset (ABCDEF)". Names without the prefix
                // lose their leading slash and are marked with the kind of embedded file they
                // have, or with "nofontdescriptor".
                if (baseFont.Length > 8 && baseFont.Substring(7, 1).Equals("+"))
                {
                baseFont = String.Format("{0} subset ({1})", baseFont.Substring(8), baseFont.Substring(1, 7));
                }
                else {
                    baseFont = baseFont.Substring(1);
                    PdfDictionary fdict = font.GetAsDict(PdfName.FONTDESCRIPTOR);
                    if (fdict == null) baseFont += " nofontdescriptor";
                    else if (fdict.Get(PdfName.FONTFILE) != null) baseFont += " (Type 1) embedded";
                    else if (fdict.Get(PdfName.FONTFILE2) != null) baseFont += " (TrueType) embedded";
                    else if (fdict.Get(PdfName.FONTFILE3) != null) baseFont += " (" + (font.GetAsName(PdfName.SUBTYPE)+"").Substring(1) + ") embedded";
                }
                Console.WriteLine(baseFont);
            }
        }

        /// <summary>
        /// Puts the image on a new PDF/A-3B page, scaled to fit. If pdfFilename already exists, the
        /// new page is written to a temporary file, appended to the existing document, and the
        /// combined result replaces the original.
        /// </summary>
        private bool addImage(String sourceImageFileName, String pdfFilename)
        {
            Document document = new Document();
            string initialPdfFilename = pdfFilename;
            int marginLeft = 5;
            bool mergePreviousFile = System.IO.File.Exists(pdfFilename);
            if (mergePreviousFile)
            {
                // The new page is built in the system temp folder, so the existing PDF stays
                // untouched until the merge succeeds.
                pdfFilename = System.IO.Path.GetTempPath() + System.IO.Path.GetFileName(pdfFilename) + "_temp";
                System.IO.File.Delete(pdfFilename);
            }
            // The default Document is A4 with 36-point margins. PDF/A conformance needs the XMP
            // metadata created before the document is opened.
            PdfAWriter writer = PdfAWriter.GetInstance(document, new FileStream(pdfFilename, FileMode.Create), PdfAConformanceLevel.PDF_A_3B);
            writer.CreateXmpMetadata();
            writer.SetFullCompression();
            document.Open();
            Image image = Image.GetInstance(sourceImageFileName);
            // Both percentages are computed and the smaller one is used, so the whole image fits
            // the page. On A4 with 36-point margins, a 1036x600 image gives 518/1036 = 50% and
            // 770/600 ≈ 128%, so it is scaled to 50%.
            float scaleXPercent = ((document.PageSize.Width - document.LeftMargin - document.RightMargin - marginLeft) / image.Width) * 100;
            float scaleYPercent = ((document.PageSize.Height - document.TopMargin - document.BottomMargin) / image.Height) * 100;
            image.ScalePercent(Math.Min(scaleXPercent, scaleYPercent));
            document.Add(image);
            document.Close();
            if (mergePreviousFile)
            {
                string pdfFilenameTemp = initialPdfFilename + "_merge";
                // The existing file is added first, so the new image page comes after its pages.
                // Any paths already queued for a merge are also taken in, because the list is
                // shared.
                addFileToMerge(initialPdfFilename);
                addFileToMerge(pdfFilename);

                if (System.IO.File.Exists(pdfFilenameTemp))
                {
                    System.IO.File.Delete(pdfFilenameTemp);
                }
                // The document is replaced only by a merge that succeeded.
                if (!concatenate(pdfFilenameTemp, true)) return false;
                System.IO.File.Delete(initialPdfFilename);
                // The merged, encrypted file replaces the original under its own name.
                System.IO.File.Move(initialPdfFilename + "_merge", initialPdfFilename);
            }
            return true;
        }
    }
}
