using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using log4net;

namespace SmartAgentUpdater
{
    /// <summary>
    /// Starts, stops and updates the boot program that sits beside the updater.
    /// </summary>
    public class ActionManager
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly SettingsManager settingsManager;
        private static Process started;

        public ActionManager(SettingsManager settingsManager)
        {
            this.settingsManager = settingsManager;
        }

        private string ProcessName => settingsManager.GetSmartAgentBootProcessName();

        /// <summary>Starts the boot program unless it is running; from the command line it keeps its window.</summary>
        public void Start(bool fromCommandLine = false)
        {
            if (Process.GetProcessesByName(ProcessName).Length > 0 || (started != null && !started.HasExited))
            {
                Log.Info("Processo " + ProcessName + " gia' avviato.");
                return;
            }
            started = Process.Start(new ProcessStartInfo(Updater.BASE_PATH + "/" + ProcessName + ".exe")
            {
                WorkingDirectory = Updater.BASE_PATH,
                UseShellExecute = false,
                CreateNoWindow = !fromCommandLine
            });
            Log.Info("Processo " + ProcessName + " avviato.");
        }

        public void Stop()
        {
            foreach (Process process in Process.GetProcessesByName(ProcessName))
            {
                process.Kill();
                process.WaitForExit();
            }
            // Also the one started here, whose name the runtime may report as its host's.
            if (started != null && !started.HasExited)
            {
                started.Kill();
                started.WaitForExit();
            }
        }

        public void Restart()
        {
            Stop();
            Start();
        }

        /// <summary>
        /// Copies the build in updatePath over this folder when its boot program has a newer version, or always
        /// when forced, stopping the boot program before and starting it after.
        /// </summary>
        /// <returns>True when it updated, and so started the boot program itself.</returns>
        public bool Update(string updatePath, bool force)
        {
            string remoteVersion = GetProductVersion(updatePath + "/" + ProcessName + ".exe");
            string localVersion = GetProductVersion(Updater.BASE_PATH + "/" + ProcessName + ".exe");
            if (!force && (remoteVersion == null || (localVersion != null && new Version(remoteVersion) <= new Version(localVersion))))
            {
                Log.Info("Nessun aggiornamento: versione locale " + localVersion + ", remota " + remoteVersion);
                return false;
            }

            Stop();
            CopyFolder(updatePath, Updater.BASE_PATH);
            Log.Info("Aggiornato alla versione " + remoteVersion);
            Start();
            return true;
        }

        public string GetProductVersion(string exePath)
        {
            return File.Exists(exePath) ? FileVersionInfo.GetVersionInfo(exePath).ProductVersion : null;
        }

        private static void CopyFolder(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
            {
                try
                {
                    File.Copy(file, Path.Combine(to, Path.GetFileName(file)), true);
                }
                catch (IOException e)
                {
                    // The running updater's own files cannot be replaced on Windows.
                    Log.Error("File " + file + " non aggiornato: " + e.Message);
                }
            }
            foreach (string dir in Directory.GetDirectories(from))
            {
                // The user's Config stays: an update brings its defaults in Config.sample, merged by the boot program.
                if (Path.GetFileName(dir) != "Config")
                {
                    CopyFolder(dir, Path.Combine(to, Path.GetFileName(dir)));
                }
            }
        }
    }
}
