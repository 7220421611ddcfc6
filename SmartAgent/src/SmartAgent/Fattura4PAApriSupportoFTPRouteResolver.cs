/*
 * Handles an HTTP request that prepares a received support file on disk. It may decrypt the file
 * and verify its signature by running openssl smime as child processes, then may unzip the result
 * into a folder beside it. First, the folder of the bundled openssl is put on the process PATH so
 * the children can be started by bare executable name. Parameters are checked in order, and the
 * first missing one returns 500. The simulation, excludezip and noverify switches choose which
 * steps run. The response carries the JSON-serialized path of the extracted folder or resulting
 * file, or an error text with status 500.
 */
using System; 
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net; 
using System.Collections.Generic;

using Ionic.Zip;

using SmartAgentCommon;
using SmartAgentCommonCore;

using Newtonsoft.Json;

namespace SmartAgent
{
  public class Fattura4PAApriSupportoFTPRouteResolver : BaseRouteResolver, IRouteResolver
  {
    #region costanti

    // Mappatura dei parametri

    private const string PARAMETRO_SUPPORTPATH = "supportpath";
    private const string PARAMETRO_SUPPORTNAME = "supportname";
    private const string PARAMETRO_CRYPTKEYPATH = "cryptkeypath";
    private const string PARAMETRO_CERTPWD = "certpwd";
    private const string PARAMETRO_CACERT = "cacertpath";
    private const string PARAMETRO_SIMULATION = "simulation";
    private const string PARAMETRO_NOVERIFY = "noverify";
    private const string PARAMETRO_EXCLUDEZIP = "excludezip";  
    #endregion


    #region errors
    private const string ERR_MSG_PARAMETRO_SUPPORTPATH_MANCANTE = "Parametro SUPPORTPATH mancante";
    private const string ERR_MSG_PARAMETRO_SUPPORTNAME_MANCANTE = "Parametro SUPPORTNAME mancante";
    private const string ERR_MSG_PARAMETRO_CRYPTKEYPATH_MANCANTE = "Parametro CRYPTKEYPATH mancante";
    private const string ERR_MSG_PARAMETRO_CERTPWD_MANCANTE = "Parametro CERTPWD mancante";
    private const string ERR_MSG_PARAMETRO_CACERT_MANCANTE = "Parametro CACERT mancante";
    private const string ERR_MSG_OPENSSL_DECRYPT = "Errore di decrittografia del file";
    private const string ERR_MSG_OPENSSL_VERIFY = "Errore di verifica firma del file";
    #endregion
    
    #region OpenSSL

    /// <summary>
    /// This path is relative to the application base directory. Only its directory is used, to
    /// extend PATH; processes are started with OPENSSL_EXEC.
    /// </summary>
    private const string OPENSSL_PATH = @"openssl\openssl.exe";
    private const string OPENSSL_EXEC = "openssl.exe";
    /// <summary>
    /// Names the environment variable that carries the certificate password to the decrypt process.
    /// Openssl reads it through -passin env:, which keeps the password off the command line.
    /// </summary>
    private const string OPENSSL_PASSWORD_VAR = "OPENSSL_CERTPWD";

    #endregion


    // Racchiude un valore tra virgolette per la riga di comando
    private static string QuoteArgument(string value)
    {
      // Removes every double quote, trims trailing backslashes and wraps the value in quotes, so
      // C:\in\ becomes "C:\in". A backslash just before the closing quote would otherwise escape
      // it under Windows command-line parsing. An empty value becomes a pair of quotes.
      return "\"" + value.Replace("\"", "").TrimEnd('\\') + "\"";
    }


    public RouteResolverResponse SendResponse(ISmartAgent agent, HttpListenerContext context)
    {
      string msg = String.Empty;
      RouteResolverResponse response = new RouteResolverResponse();

      // Aggiungo il path di openssl alle variabili di Am biente
      var openSSLPath = System.AppDomain.CurrentDomain.BaseDirectory + OPENSSL_PATH;
      string pathvar = "PATH";
      var path = Environment.GetEnvironmentVariable(pathvar);
      // The folder is added once: PATH does not grow with each request.
      if (!path.Split(';').Contains(new FileInfo(openSSLPath).DirectoryName))
        path = new FileInfo(openSSLPath).DirectoryName + ";" + path;
      // The Process target changes only this process and the children it starts, not the user or
      // machine PATH.
      EnvironmentVariableTarget target = EnvironmentVariableTarget.Process;
      Environment.SetEnvironmentVariable(pathvar, path, target);
      

      string supportPath = context.Request.QueryString.Get(PARAMETRO_SUPPORTPATH);
      string supportName = context.Request.QueryString.Get(PARAMETRO_SUPPORTNAME);
      string cryptkeyPath = context.Request.QueryString.Get(PARAMETRO_CRYPTKEYPATH); 
      string certpwd = context.Request.QueryString.Get(PARAMETRO_CERTPWD);
      string cacert = context.Request.QueryString.Get(PARAMETRO_CACERT);

      // A missing or non-numeric value gives 0. Any non-zero simulation skips both openssl steps,
      // and any non-zero excludezip skips unzipping. Noverify takes effect only when it is exactly
      // 1.
      int simulation;
      // metodo più robusto per il controllo della conversione
      if (!Int32.TryParse(context.Request.QueryString.Get(PARAMETRO_SIMULATION), out simulation))
        simulation = 0; // default 0

      int excludezip;
      if (!Int32.TryParse(context.Request.QueryString.Get(PARAMETRO_EXCLUDEZIP), out excludezip))
        excludezip = 0; // default 0

      int noverify;
      if (!Int32.TryParse(context.Request.QueryString.Get(PARAMETRO_NOVERIFY), out noverify))
        noverify = 0; // default 0


      // These values are required even when simulation skips openssl. They are checked in the
      // order supportpath, supportname, cryptkeypath, cacertpath, certpwd, so the first missing
      // one in that order is reported.
      if (String.IsNullOrEmpty(supportPath))
      {         
        response.Status = 500;
        response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_SUPPORTPATH_MANCANTE);

        return response;
      }
      else if (String.IsNullOrEmpty(supportName))
      {
        response.Status = 500;
        response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_SUPPORTNAME_MANCANTE);

        return response;
      }
      else if (String.IsNullOrEmpty(cryptkeyPath))
      {
        response.Status = 500;
        response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_CRYPTKEYPATH_MANCANTE);

        return response;
      }
      else if (String.IsNullOrEmpty(cacert))
      {
        response.Status = 500;
        response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_CACERT_MANCANTE);

        return response;
      }


      else if (String.IsNullOrEmpty(certpwd))
      {
        response.Status = 500;
        response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_CERTPWD_MANCANTE);

        return response;
      }
      
      Console.WriteLine("*** PARAMETRI ***");
      Console.WriteLine("supportPath      -> " + supportPath);
      Console.WriteLine("supportName      -> " + supportName);
      Console.WriteLine("cryptkeypath     -> " + cryptkeyPath);
      Console.WriteLine("cacert           -> " + cacert);
      // Only the password length is shown, as the same number of asterisks.
      Console.WriteLine("certpwd          -> " + new String('*', certpwd.Length));
      Console.WriteLine("simulation       -> " + simulation.ToString());
      Console.WriteLine();
      Console.WriteLine("excludeZip       -> " + excludezip.ToString());
      Console.WriteLine("noverify         -> " + noverify.ToString());
      Console.WriteLine("*****************");
       

      try
      {
          // A trailing separator is added so that supportPath and supportName can be joined by
          // plain concatenation.
          if (!supportPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
              supportPath += Path.DirectorySeparatorChar;

          string localFile = supportPath + supportName;

          if (simulation == 0)
          {
              Console.WriteLine(" *** OPENSSL DECRYPT!");
              // DECRYPT
              string decryptedFile = "";
              // The decrypted name is cut at the first ".enc", so x.zip.p7m.enc gives x.zip.p7m. A
              // name not ending in .enc leaves decryptedFile empty. Because File.Exists on an
              // empty path is false, the step then reports the decrypt error.
              if (localFile.EndsWith(".enc"))
              {
                  int first = localFile.IndexOf(".enc");
                  decryptedFile = localFile.Remove(first);
              }

              // Processo che esegue la decrittografia del file.
              ProcessStartInfo startInfo = new ProcessStartInfo();
              startInfo.CreateNoWindow = false;
              startInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
              startInfo.UseShellExecute = false;
              startInfo.FileName = OPENSSL_EXEC;
              // The variable is set only in this start info's environment, so it reaches the
              // openssl child but not this process.
              startInfo.EnvironmentVariables[OPENSSL_PASSWORD_VAR] = certpwd;

              // Esempio: smime -decrypt -in file.p7m -inform der -binary -out file -recip cert.cer -passin env:VAR
              string decryptStr = "smime -decrypt -in " + QuoteArgument(localFile) + " -inform der -binary -out " + QuoteArgument(decryptedFile) + " -recip " + QuoteArgument(cryptkeyPath) + " -passin env:" + OPENSSL_PASSWORD_VAR;

              startInfo.Arguments = decryptStr;

              var processDecrypt = Process.Start(startInfo);
              // This waits with no timeout, so the request blocks until openssl exits.
              processDecrypt.WaitForExit();


              // Success needs both exit code 0 and the output file present on disk.
              if (processDecrypt.ExitCode == 0 && File.Exists(decryptedFile))
                Console.WriteLine(" *** OPENSSL DECRYPTED!");
              else
              {
                Console.WriteLine(" *** OPENSSL ERROR!");

                response.Status = 500;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_OPENSSL_DECRYPT);

                return response;

              }

              // VERIFY
              Console.WriteLine(" *** OPENSSL VERIFY!");
              // The verified output drops .p7m, so x.zip.p7m becomes x.zip, and localFile now
              // names that output. The verify step reads the decrypted signed file and writes the
              // unwrapped content there.
              if (decryptedFile.EndsWith(".p7m"))
              {
                  int first = decryptedFile.IndexOf(".p7m");
                  localFile = decryptedFile.Remove(first);
              }
              
              // A fresh start info is built, so the password variable set for decryption is not
              // given to the verify process.
              startInfo = new ProcessStartInfo();
              startInfo.CreateNoWindow = false;
              startInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
              startInfo.UseShellExecute = false;
              startInfo.FileName = OPENSSL_EXEC;

              string verifyStr = "smime -verify -in " + QuoteArgument(decryptedFile) + " -inform der -binary -nodetach -out " + QuoteArgument(localFile) + " -CAfile " + QuoteArgument(cacert) + " ";
              // The flag is added only when noverify equals 1. The trailing space already in
              // verifyStr keeps it apart from the CA file argument.
              if (noverify == 1)
                  verifyStr += "-noverify";

              // Esempio: smime -verify -in file.p7m -inform der -binary -nodetach -out file -CAfile cert.cer -noverify
              startInfo.Arguments = verifyStr;

              var processVerify = Process.Start(startInfo);
              processVerify.WaitForExit();

              if (processVerify.ExitCode == 0 && File.Exists(localFile))
                Console.WriteLine(" *** OPENSSL VERIFIED!");
              else
              {
                Console.WriteLine(" *** OPENSSL ERROR!");
                response.Status = 500;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_OPENSSL_VERIFY);

                return response;
              }

          }
          

          // UNZIP

          string response_path = String.Empty;
          // The folder name comes from supportName, so x.zip.p7m.enc gives supportPath plus x and
          // a separator. For any other name, response_path stays empty and extraction goes
          // straight into supportPath. In simulation, the original support file itself is read as
          // the zip.
          if (excludezip == 0)
          {
              if (supportName.EndsWith(".zip.p7m.enc"))
              {
                  int first = supportName.IndexOf(".zip.p7m.enc");
                  response_path = supportName.Remove(first);
              }

              response_path = supportPath + response_path + Path.DirectorySeparatorChar;

              // DECOMPRIMO SU STESSO PATH
              string extractRoot = Path.GetFullPath(response_path);
              ZipFile zip = ZipFile.Read(localFile);
              foreach (ZipEntry e in zip)
              {
                  // Each entry's full path must start with extractRoot. Because extractRoot ends
                  // with a separator, an entry like ..\y that resolves outside is rejected, and so
                  // is a sibling folder sharing the name prefix. Entries extracted before a
                  // rejected one stay on disk, and the thrown error returns as 500 through the
                  // catch below.
                  string entryPath = Path.GetFullPath(Path.Combine(extractRoot, e.FileName));
                  if (!entryPath.StartsWith(extractRoot, StringComparison.OrdinalIgnoreCase))
                  {
                      zip.Dispose();
                      throw new InvalidDataException("Percorso non valido nell'archivio: " + e.FileName);
                  }
                  e.Extract(response_path, ExtractExistingFileAction.OverwriteSilently);
              }
              zip.Dispose();

          }// NO ZIP
          else
              response_path = localFile;

          response.Status = 200;
          response.Message = JsonConvert.SerializeObject(response_path);
      }
      catch (Exception ex)
      {
        // Se non riesco ad eseguire le operazioni ritorno uno status code 500.
          Console.WriteLine("*** ERRORE: " + ex.Message);
        response.Status = 500;
        // This also covers failures while reading the zip or starting openssl, for example when
        // the executable cannot be found on PATH.
        response.Message = JsonConvert.SerializeObject(ex.Message);
      }

      return response;
    }
  }
}
