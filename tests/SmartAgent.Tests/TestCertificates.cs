using System.Diagnostics;
using System.IO;

namespace SmartAgent.Tests
{
    /// <summary>
    /// A certificate authority made for the tests and trusted by Mono (cert-sync into its machine store, as root),
    /// and the server certificates it issues for the https stand-ins, named localhost: Mono does not match an IP
    /// address against a certificate.
    /// </summary>
    public static class TestCertificates
    {
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "smartagent-test-ca");
        private static readonly object Lock = new object();

        /// <summary>Writes server.crt and server.key into the folder and gives their paths as stand-in arguments.</summary>
        public static string ServerArguments(string folder)
        {
            lock (Lock)
            {
                if (!File.Exists(Path.Combine(Folder, "ca.crt")))
                {
                    Directory.CreateDirectory(Folder);
                    OpenSsl(Folder, "req -x509 -newkey rsa:2048 -nodes -days 30 -subj /CN=SmartAgentTestCA -keyout ca.key -out ca.crt");
                    Run("cert-sync", "--quiet " + Path.Combine(Folder, "ca.crt"), Folder);
                }
            }
            File.WriteAllText(Path.Combine(folder, "san.cnf"), "subjectAltName=DNS:localhost,IP:127.0.0.1\n");
            OpenSsl(folder, "req -newkey rsa:2048 -nodes -subj /CN=localhost -keyout server.key -out server.csr");
            OpenSsl(folder, "x509 -req -in server.csr -CA " + Path.Combine(Folder, "ca.crt") + " -CAkey " + Path.Combine(Folder, "ca.key") +
                            " -CAcreateserial -days 30 -extfile san.cnf -out server.crt");
            return "--cert " + Path.Combine(folder, "server.crt") + " --key " + Path.Combine(folder, "server.key");
        }

        public static void OpenSsl(string folder, string args)
        {
            Run("openssl", args, folder);
        }

        private static void Run(string program, string args, string folder)
        {
            Process p = Process.Start(new ProcessStartInfo(program, args) { WorkingDirectory = folder, UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true });
            p.StandardOutput.ReadToEnd();
            p.StandardError.ReadToEnd();
            p.WaitForExit();
        }
    }
}
