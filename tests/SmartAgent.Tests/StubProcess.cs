/*
 * Starts a Python stub from stubs/ on a given port with a temporary folder of its own, and blocks
 * until the port takes connections, so callers can use Url at once. With https, the stub gets a
 * server certificate from TestCertificates and is addressed as localhost. Dispose kills the
 * process if it is still running and deletes the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace SmartAgent.Tests
{
    /// <summary>A stand-in server of stubs/ started for a test, on 127.0.0.1.</summary>
    public sealed class StubProcess : IDisposable
    {
        private readonly Process process;

        /// <summary>Starts the stand-in; with https, on a certificate of TestCertificates.</summary>
        public StubProcess(string script, int port, string args = "", bool https = false, Action<string> prepare = null)
        {
            Port = port;
            // The https address uses localhost because the certificate is named for it, while
            // plain http uses 127.0.0.1.
            Url = (https ? "https://localhost:" : "http://127.0.0.1:") + port + "/";
            Dir = Path.Combine(Path.GetTempPath(), "stub-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Dir);
            // prepare runs before the process starts, so any files it puts in Dir are there from
            // the first request.
            prepare?.Invoke(Dir);
            if (https)
            {
                args += " " + TestCertificates.ServerArguments(Dir);
            }
            // The script gets --port and --dir first, then the caller's arguments.
            process = Process.Start(new ProcessStartInfo("/usr/bin/python3",
                "\"" + Path.Combine(AgentProcess.Root, "stubs", script) + "\" --port " + port + " --dir \"" + Dir + "\" " + args)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            });
            WaitForPort(port, "stub " + script);
        }

        /// <summary>Waits until a server started for a test takes connections on its port.</summary>
        public static void WaitForPort(int port, string what)
        {
            // Up to 100 attempts 100 ms apart, about ten seconds plus connect time, before a
            // TimeoutException naming the server.
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", port))
                    {
                        return;
                    }
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            throw new TimeoutException(what + " not listening");
        }

        public int Port { get; }

        /// <summary>Where the stub keeps what it stores.</summary>
        public string Dir { get; }

        public string Url { get; }

        public void Dispose()
        {
            if (!process.HasExited)
            {
                process.Kill();
                // Waits up to five seconds for the process to end before its folder is deleted.
                process.WaitForExit(5000);
            }
            Directory.Delete(Dir, true);
        }
    }
}
