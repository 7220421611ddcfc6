/*
 * Builds an encrypted, signed delivery file from files on disk, driven by the query string of an
 * HTTP request. It first checks the required parameters. It then either zips the listed files from
 * a folder named after the support, optionally signing each through PKNETUtils and adding
 * supportName.xml from that folder, or copies a single file to an .xml output. That output is
 * signed by an external openssl.exe into a DER envelope, then encrypted with AES-256 for the
 * certificate file given in the request. The encrypted file replaces the output path, which is
 * returned JSON-serialized with status 200; missing parameters, openssl failures and caught
 * exceptions give status 500.
 */
using Ionic.Zip;
using Newtonsoft.Json;
using SmartAgentCommon;
using SmartAgentCommonCore;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;

namespace SmartAgent
{
    /// <summary>
    /// Keeps no instance state: every value lives in locals of a single SendResponse call, which
    /// returns at the first failure.
    /// </summary>
    public class Fattura4PACreaSupportoFTPRouteResolver : BaseRouteResolver, IRouteResolver
    {
        // PARAMETRI IN INPUT DEL SERVIZIO
        private const String PARAMETRO_PATH = "path";
        private const String PARAMETRO_SUPPORTNAME = "supportname";
        private const String PARAMETRO_FILELIST = "filelist";
        private const String PARAMETRO_SIGNKEYPATH = "signkeypath";
        private const String PARAMETRO_CRYPTKEYPATH = "cryptkeypath";
        private const String PARAMETRO_CRYPTCERT = "cryptcertpath";
        private const String PARAMETRO_CERTPWD = "certpwd";
        private const String PARAMETRO_EXCLUDESIGN = "excludesign";
        private const String PARAMETRO_EXCLUDEZIP = "excludezip";
        private const String PARAMETRO_ENCODING = "encoding";
        private const String PARAMETRO_VALID_CRED_FILTER = "filter_valid_cred";

        // SEGNALAZIONI DI ERRORE
        private const String ERR_MSG_PARAMETRO_PATH_MANCANTE = "Parametro PATH mancante";
        private const String ERR_MSG_PARAMETRO_SUPPORTNAME_MANCANTE = "Parametro SUPPORTNAME mancante";
        private const String ERR_MSG_PARAMETRO_FILELIST_MANCANTE = "Parametro FILELIST mancante";
        private const String ERR_MSG_PARAMETRO_SIGNKEYPATH_MANCANTE = "Parametro SIGNKEYPATH mancante";
        private const String ERR_MSG_PARAMETRO_CRYPTKEYPATH_MANCANTE = "Parametro CRYPTKEYPATH mancante";
        private const String ERR_MSG_PARAMETRO_CRYPTCERT_MANCANTE = "Parametro CRYPTCERT mancante";
        private const String ERR_MSG_PARAMETRO_CERTPWD_MANCANTE = "Parametro CERTPWD mancante";
        private const String ERR_MSG_PARAMETRO_FILELIST_MULTIPLI = "Parametro FILELIST multiplo";
        private const String ERR_MSG_OPENSSL_CRYPT = "Errore di crittografia del file";
        private const String ERR_MSG_OPENSSL_SIGN = "Errore di firma del file";

        // OPENSSL
        private const String OPENSSL_PATH = "openssl\\openssl.exe";
        private const String OPENSSL_EXEC = "openssl.exe";
        /// <summary>
        /// Name of the environment variable set on each openssl child process; "-passin
        /// env:OPENSSL_CERTPWD" makes openssl read the key password from it rather than from the
        /// command line.
        /// </summary>
        private const String OPENSSL_PASSWORD_VARIABLE = "OPENSSL_CERTPWD";

        public RouteResolverResponse SendResponse(ISmartAgent agent, HttpListenerContext context)
        {
            String nomeFileLog = String.Empty;

            // Instantiate routeResolver response
            RouteResolverResponse response = new RouteResolverResponse();

            // Set environment variable to get working OpenSSL
            String opensslPath = AppDomain.CurrentDomain.BaseDirectory + OPENSSL_PATH;
            String name = "PATH";
            // GetEnvironmentVariable returns null when PATH is unset; this code runs before the
            // try, so an exception here leaves SendResponse instead of becoming a 500 response.
            String pathvar = System.Environment.GetEnvironmentVariable(name);
            // The folder is added once: PATH does not grow with each request.
            String newPath = pathvar.Split(';').Contains(new FileInfo(opensslPath).DirectoryName) ? pathvar : new FileInfo(opensslPath).DirectoryName + ";" + pathvar;
            EnvironmentVariableTarget target = EnvironmentVariableTarget.Process;
            // Process scope only: the change lasts for this process and is inherited by the
            // ProcessStartInfo environments created later, where openssl.exe is found by its bare
            // name.
            System.Environment.SetEnvironmentVariable(name, newPath, target);

            // Recupero parametri
            String path = context.Request.QueryString.Get(PARAMETRO_PATH);
            String supportName = context.Request.QueryString.Get(PARAMETRO_SUPPORTNAME);
            String fileList = context.Request.QueryString.Get(PARAMETRO_FILELIST);                  // Separatore: ;
            String signkeypath = context.Request.QueryString.Get(PARAMETRO_SIGNKEYPATH);           // Parametro OBBLIGATORIO
            String cryptkeypath = context.Request.QueryString.Get(PARAMETRO_CRYPTKEYPATH);         // Parametro OBBLIGATORIO
            String cryptcert = context.Request.QueryString.Get(PARAMETRO_CRYPTCERT);                // Parametro OBBLIGATORIO - Percorso completo del certificato che si vuole utilizzare nella crittografia. Il file del certificato può avere estensione .pem
            String certpwd = context.Request.QueryString.Get(PARAMETRO_CERTPWD);                    // Parametro OBBLIGATORIO

            // Required parameters are checked in this order and only the first missing or empty
            // one is reported; each error is the message constant serialized as a JSON string, so
            // the body carries surrounding quotes.
            if (String.IsNullOrEmpty(path))
            {
                response.Status = 500;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_PATH_MANCANTE);
                return response;
            }
            else if (String.IsNullOrEmpty(supportName))
            {
                response.Status = 500;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_SUPPORTNAME_MANCANTE);
                return response;
            }
            else if (String.IsNullOrEmpty(fileList))
            {
                response.Status = 500;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_FILELIST_MANCANTE);
                return response;
            }
            else if (String.IsNullOrEmpty(signkeypath))
            {
                response.Status = 500;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_SIGNKEYPATH_MANCANTE);
                return response;
            }
            else if (String.IsNullOrEmpty(cryptkeypath))
            {
                response.Status = 500;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_CRYPTKEYPATH_MANCANTE);
                return response;
            }
            else if (String.IsNullOrEmpty(cryptcert))
            {
                response.Status = 500;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_CRYPTCERT_MANCANTE);
                return response;
            }
            else if (String.IsNullOrEmpty(certpwd))
            {
                response.Status = 500;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_CERTPWD_MANCANTE);
                return response;
            }

            // Parametri FACOLTATIVI

            int excludeSignParameter;                                                               // Parametro opzionale
            // A missing or non-numeric value makes TryParse fail and falls back to 0, the value
            // that keeps signing enabled; the same rule holds for sign_mode, excludezip, encoding
            // and filter_valid_cred below.
            if (!Int32.TryParse(context.Request.QueryString.Get(PARAMETRO_EXCLUDESIGN), out excludeSignParameter))
            {
                excludeSignParameter = 0;
            }

            int signModeParameter;                                                                  // Parametro opzionale
            // sign_mode, encoding and filter_valid_cred are not interpreted here; they are only
            // printed and forwarded to PKNETUtils.sign.
            if (!Int32.TryParse(context.Request.QueryString.Get("sign_mode"), out signModeParameter))
            {
                signModeParameter = 0;
            }

            int excludeZipParameter;                                                                // Parametro opzionale
            if (!Int32.TryParse(context.Request.QueryString.Get(PARAMETRO_EXCLUDEZIP), out excludeZipParameter))
            {
                excludeZipParameter = 0;
            }

            int encodingParameter;                                                                  // Parametro opzionale
            if (!Int32.TryParse(context.Request.QueryString.Get(PARAMETRO_ENCODING), out encodingParameter))
            {
                encodingParameter = 0;
            }

            int validCredParameter;                                                                 // Parametro opzionale
            if (!Int32.TryParse(context.Request.QueryString.Get(PARAMETRO_VALID_CRED_FILTER), out validCredParameter))
            {
                validCredParameter = 0;
            }

            Console.WriteLine("*** PARAMETRI ***");
            Console.WriteLine("path             -> " + path);
            Console.WriteLine("supportName      -> " + supportName);
            Console.WriteLine("fileList         -> " + fileList);
            Console.WriteLine("signkeypath      -> " + signkeypath);
            Console.WriteLine("cryptkeypath     -> " + cryptkeypath);
            Console.WriteLine("cryptcert        -> " + cryptcert);
            // Only the password's length is shown, as that many asterisks.
            Console.WriteLine("certpwd          -> " + new String('*', certpwd.Length));
            Console.WriteLine();
            Console.WriteLine("excludeSign      -> " + excludeSignParameter.ToString());
            Console.WriteLine("excludeZip       -> " + excludeZipParameter.ToString());
            Console.WriteLine("signMode         -> " + signModeParameter.ToString());
            Console.WriteLine("encoding         -> " + encodingParameter.ToString());
            Console.WriteLine("validCredFilter  -> " + validCredParameter.ToString());
            Console.WriteLine("*****************");

            try
            {
                // Aggiunta dello / finale alla path se non è presente
                if (!path.EndsWith(Path.DirectorySeparatorChar.ToString()))
                    path = path + Path.DirectorySeparatorChar.ToString();

                String tempPath = path + supportName + Path.DirectorySeparatorChar.ToString();
                // Example: path C:\out\ and supportName S1 give tempPath C:\out\S1\ and zipPath
                // C:\out\S1.zip, or C:\out\S1.xml when excludezip is any value other than 0.
                String zipPath = (excludeZipParameter == 0) ? path + supportName + ".zip" : path + supportName + ".xml";
                // Split keeps empty entries, so "a.xml;" counts as two names and no longer takes
                // the single-file branches below.
                String[] files = fileList.Split(';');

                // Se excludeZipParameter parameter == 0 allora deve essere creato un file ZIP
                // Altrimenti (-1) la fornitura è rappresentata da un solo file DER
                if(excludeZipParameter == 0)
                {
                    // Per ciascuno degli allegati è necessario creare un file .p7m
                    String p7mPath = String.Empty;
                    // The support's XML is read from inside tempPath and added to every ZIP after
                    // the signed or unsigned attachments.
                    String xmlAttPath = tempPath + supportName + ".xml";

                    byte[] signedBytes = null;
                    // Entries are added with an empty directory name, so they sit at the root of
                    // the archive; nothing is written to zipPath until Save.
                    ZipFile zip = new ZipFile();


                    if (files.Length == 1)
                    {
                        if (excludeSignParameter == 0)
                        {
                            // Firma mediante smartagent
                            byte[] fileBytes = SmartCardHelper.GetStream(2, tempPath + files[0]);
                            Console.WriteLine(" *** SIGN (single) ...");
                            signedBytes = PKNETUtils.sign(fileBytes, signModeParameter, encodingParameter, validCredParameter);
                            Console.WriteLine(" *** SIGNED!");

                            p7mPath = tempPath + files[0] + ".p7m";
                            File.WriteAllBytes(p7mPath, signedBytes);
                            File.Delete(tempPath + files[0]);
                        }
                        else
                        {
                            // Non si richiede la firma
                            p7mPath = tempPath + files[0];
                        }

                        // p7mPath points to the signed copy, or without signing to the untouched
                        // original.
                        zip.AddFile(p7mPath, "");
                    }
                    else
                    {
                        if (excludeSignParameter == 0)
                        {
                            // Firma mediante smartagent
                            String streamsKey = String.Empty;
                            foreach (String file in files)
                                streamsKey += tempPath + file + ";"; 

                            // The loop leaves a trailing ';', which Substring removes: a.xml and
                            // b.xml under C:\out\S1\ become "C:\out\S1\a.xml;C:\out\S1\b.xml".
                            Dictionary<String, byte[]> inputStreams = SmartCardHelper.GetStreams(2, streamsKey.Substring(0, streamsKey.Length - 1));
                            Console.WriteLine(" *** SIGN (multiple) ...");
                            Dictionary<String, byte[]> signedStreams = PKNETUtils.sign(inputStreams, signModeParameter, encodingParameter, validCredParameter);
                            Console.WriteLine(" *** SIGNED!");
                            foreach (KeyValuePair<string, byte[]> entry in signedStreams)
                            {
                                // Dictionary keys are full paths; only the file name is kept as
                                // the entry name, with .p7m appended unless already present.
                                // Signed bytes go into the ZIP from memory, so unlike the
                                // single-file branch no .p7m file is written to disk.
                                p7mPath = (entry.Key.EndsWith(".p7m")) ? Path.GetFileName(entry.Key) : Path.GetFileName(entry.Key) + ".p7m";
                                zip.AddEntry(p7mPath, entry.Value);
                            }
                        }
                        else
                        {
                            // Non si richiede la firma
                            foreach (String file in files)
                                zip.AddFile(tempPath + file, "");
                        }
                    }

                    // Aggiungo lo SdIPA
                    zip.AddFile(xmlAttPath, "");

                    Console.WriteLine(" *** ZIP ...");
                    // The archive is written at zipPath, beside the support folder rather than
                    // inside it.
                    zip.Save(zipPath);
                    Console.WriteLine(" *** ZIPPED!");
                }
                else
                {
                    // Lo SdIPA non deve essere incluso nella fornitura
                    // Si controlla che ci sia solo 1 file

                    if(files.Length == 1) 
                    {
                        // Here the file is taken from path itself, not from tempPath; the
                        // comparison avoids copying a file onto itself when it already has the
                        // output name, and true lets an earlier output be overwritten.
                        if ((path + files[0]) != zipPath)
                            File.Copy(path + files[0], zipPath, true);
                    }
                    else
                    {
                        // Errore -> ZIP = -1 con più file
                        response.Status = 500;
                        // More than one name is refused when no ZIP is built, because only one
                        // file can become the .xml output.
                        response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_FILELIST_MULTIPLI);
                        return response;
                    }
                }

                // Firma mediante OpenSsl
                Console.WriteLine(" *** OPENSSL SIGN!");
                // Example: C:\out\S1.zip is signed into C:\out\S1.zip.p7m, which is later
                // encrypted into C:\out\S1.zip.p7m.enc.
                String signP7MPath = zipPath + ".p7m";
                ProcessStartInfo pInfo = new ProcessStartInfo();
                pInfo.CreateNoWindow = false;
                pInfo.WindowStyle = ProcessWindowStyle.Hidden;
                // UseShellExecute must be false for EnvironmentVariables to reach the child; the
                // password is placed only in this child's environment, not in the agent's.
                pInfo.UseShellExecute = false;
                pInfo.FileName = OPENSSL_EXEC;
                pInfo.EnvironmentVariables[OPENSSL_PASSWORD_VARIABLE] = certpwd;
                // -nodetach embeds the content in the DER signature and -binary keeps the input
                // bytes unchanged; with no -inkey, openssl reads the private key from the
                // signkeypath file, unlocked with the password from OPENSSL_CERTPWD.
                String args = "smime -sign -in " + QuoteArgument(zipPath) + " -outform der -binary -nodetach -out " + QuoteArgument(signP7MPath) + " -signer " + QuoteArgument(signkeypath) + " -passin env:" + OPENSSL_PASSWORD_VARIABLE;
                pInfo.Arguments = args;
                Process process = Process.Start(pInfo);
                // WaitForExit has no timeout, so the request blocks until openssl ends; success
                // needs both exit code 0 and an existing output file.
                process.WaitForExit();
                if (process.ExitCode == 0 && File.Exists(signP7MPath))
                {
                    Console.WriteLine(" *** OPENSSL SIGNED!");
                }
                else
                {
                    Console.WriteLine(" *** OPENSSL ERROR!");
                    response.Status = 500;
                    response.Message = JsonConvert.SerializeObject(ERR_MSG_OPENSSL_SIGN);
                    return response;
                }

                // Cifratura mediante OpenSSL
                Console.WriteLine(" *** OPENSSL CRYPT!");
                String cryptP7MPath = signP7MPath + ".enc"; 
                pInfo = new ProcessStartInfo();
                pInfo.CreateNoWindow = false;
                pInfo.WindowStyle = ProcessWindowStyle.Hidden;
                pInfo.UseShellExecute = false;
                pInfo.FileName = OPENSSL_EXEC;
                // Encrypts the signed envelope with AES-256 for the recipient certificate in
                // cryptcert, again as binary DER; only the public certificate is used, so no
                // password is passed.
                args = "smime -encrypt -in " + QuoteArgument(signP7MPath) + " -outform der -binary -aes256 -out " + QuoteArgument(cryptP7MPath) + " " + QuoteArgument(cryptcert);
                pInfo.Arguments = args;
                process = Process.Start(pInfo);
                process.WaitForExit();
                if (process.ExitCode == 0 && File.Exists(cryptP7MPath))
                {
                    Console.WriteLine(" *** OPENSSL CRYPTED!");
                }
                else
                {
                    Console.WriteLine(" *** OPENSSL ERROR!");
                    response.Status = 500;
                    response.Message = JsonConvert.SerializeObject(ERR_MSG_OPENSSL_CRYPT);
                    return response;
                }

                // Intermediate files are removed only after both openssl steps succeed (an earlier
                // failure leaves them in place); the encrypted file then takes zipPath's name, so
                // the returned path holds encrypted data while still ending in .zip or .xml.
                File.Delete(zipPath);
                File.Delete(signP7MPath);
                File.Move(cryptP7MPath, zipPath);

                response.Status = 200;
                response.Message = JsonConvert.SerializeObject(zipPath);
            }
            catch (Exception ex)
            {
                Console.WriteLine("*** ERRORE: " + ex.Message);
                response.Status = 500;
                // Exceptions from file access, ZIP creation, signing or process start all end here
                // as status 500, with the exception message JSON-serialized.
                response.Message = JsonConvert.SerializeObject(ex.Message);
            }

            return response;
        }

        /// <summary>
        /// Removes every double quote, then wraps the value in quotes so a path with spaces stays
        /// one openssl argument: C:\My Files\a.zip becomes "C:\My Files\a.zip".
        /// </summary>
        private static String QuoteArgument(String value)
        {
            return "\"" + value.Replace("\"", String.Empty) + "\"";
        }
    }
}
