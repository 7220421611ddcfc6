/*
 * Loads every settings/setting key and value from the settings file in Updater.BASE_PATH_CONFIG
 * into a dictionary once, at construction. The getters read only that dictionary and apply
 * fallbacks. SetUpdatePath writes the file and then the dictionary, so both hold the new value
 * afterwards.
 */
using System.Collections.Generic;
using System.Xml;

namespace SmartAgentUpdater
{
    /// <summary>
    /// Reads and writes Config/settings.xml (settings/setting@key,@value): the boot program's process name and
    /// the folder updates come from.
    /// </summary>
    public class SettingsManager
    {
        private const string SETTINGS_FILENAME = "settings.xml";
        private const string KEY_PROCESS_NAME = "smartAgentBootProcessName";
        private const string KEY_UPDATE_PATH = "updatePath";
        private const string DEFAULT_PROCESS_NAME = "SmartAgentBoot";

        private readonly Dictionary<string, string> settings = new Dictionary<string, string>();

        public SettingsManager()
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(Updater.BASE_PATH_CONFIG + "/" + SETTINGS_FILENAME);
            foreach (XmlNode node in doc.SelectNodes("settings/setting"))
            {
                // A later setting with the same key overwrites an earlier one; a setting lacking a
                // key or value attribute throws here.
                settings[node.Attributes["key"].Value] = node.Attributes["value"].Value;
            }
        }

        /// <summary>The boot program's file name without ".exe".</summary>
        public string GetSmartAgentBootProcessName()
        {
            string name;
            // A missing key and an empty value both give "SmartAgentBoot".
            return settings.TryGetValue(KEY_PROCESS_NAME, out name) && name != "" ? name : DEFAULT_PROCESS_NAME;
        }

        public string GetUpdatePath()
        {
            string path;
            // An absent key gives "", which HasUpdatePath reads as having no update folder.
            return settings.TryGetValue(KEY_UPDATE_PATH, out path) ? path : "";
        }

        public bool HasUpdatePath()
        {
            return GetUpdatePath() != "";
        }

        public void SetUpdatePath(string updatePath)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(Updater.BASE_PATH_CONFIG + "/" + SETTINGS_FILENAME);
            // Reloads the file rather than writing from the dictionary, so every other setting is
            // saved back as it stands on disk now.
            XmlElement setting = (XmlElement)doc.SelectSingleNode("settings/setting[@key='" + KEY_UPDATE_PATH + "']");
            if (setting == null)
            {
                setting = (XmlElement)doc.DocumentElement.AppendChild(doc.CreateElement("setting"));
                setting.SetAttribute("key", KEY_UPDATE_PATH);
            }
            setting.SetAttribute("value", updatePath);
            doc.Save(Updater.BASE_PATH_CONFIG + "/" + SETTINGS_FILENAME);
            // Updated after a successful save, so GetUpdatePath returns the new folder without
            // building a new SettingsManager.
            settings[KEY_UPDATE_PATH] = updatePath;
        }
    }
}
