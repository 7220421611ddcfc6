/*
 * Reports the state of the agent's installation: whether the updater Windows service exists and
 * what state it is in, the product versions of the boot executable in the install folder and in
 * the configured update folder, and both folder paths. Most errors come back as strings starting
 * with "*** ERRORE" instead of being thrown. GetRemoteVersion depends on that prefix to pass on a
 * failure from GetUpdatePath.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using SmartAgentUpdater;

namespace SmartAgent
{
    internal class SmartAgentInfo
    {
        public const string UPDATER_SERVICE_NAME = "SmartAgentUpdater";
        /// <summary>
        /// The field starts with its own SettingsManager, which the constructor then replaces with
        /// the one supplied.
        /// </summary>
        SettingsManager settingsManager = new SettingsManager();

        public SmartAgentInfo(SettingsManager settingsManager)
        {
            this.settingsManager = settingsManager;
        }

        public string GetUpdaterServiceStatus()
        {
            ServiceController foundSvc = ServiceController.GetServices().
                 FirstOrDefault(s => s.ServiceName == UPDATER_SERVICE_NAME);
            // Services are matched by exact, case-sensitive name. The status text is the
            // ServiceControllerStatus name, such as Running or Stopped.
            return foundSvc == null ? "Not installed" : foundSvc.Status.ToString();
        }

        public string GetLocalVersion()
        {
            try
            {
                // The executable name is the configured boot process name plus .exe, under
                // Updater.BASE_PATH.
                string currVerPath = Updater.BASE_PATH + "/" + settingsManager.GetSmartAgentBootProcessName() + ".exe";
                if(!File.Exists(currVerPath))
                    return "*** ERRORE: Nome file non trovato: " + currVerPath; 
                var versionInfo = FileVersionInfo.GetVersionInfo(currVerPath);
                return versionInfo.ProductVersion;
            }
            catch(System.Exception ex)
            {
                return "*** ERRORE: " + ex.Message;
            }
        }

        public string GetRemoteVersion()
        {
            try
            {
                string currVerPath = this.GetUpdatePath();
                if (currVerPath.Contains("*** ERRORE"))
                {
                    return currVerPath;
                }
                currVerPath = currVerPath + "/" + settingsManager.GetSmartAgentBootProcessName() + ".exe";

                if (!File.Exists(currVerPath))
                    return "*** ERRORE: Nome file non trovato: " + currVerPath;

                var versionInfo = FileVersionInfo.GetVersionInfo(currVerPath);
                return versionInfo.ProductVersion;
            }
            catch (System.Exception ex)
            {
                return "*** ERRORE: " + ex.Message;
            }
        }

        public string GetUpdatePath()
        {
            if (!Directory.Exists(settingsManager.GetUpdatePath()))
            {
                return "*** ERRORE: Percorso aggiornamenti non impostato";
            }
            return settingsManager.GetUpdatePath();
        }

        public string GetInstallPath()
        {
            return Updater.BASE_PATH;
        }

        public bool IsUpdaterServiceInstalled()
        {
            // This relies on the "Not installed" text from GetUpdaterServiceStatus. No
            // ServiceControllerStatus name matches that text after upper-casing.
            return !this.GetUpdaterServiceStatus().ToUpper().Equals("NOT INSTALLED");
        }
    }
}
