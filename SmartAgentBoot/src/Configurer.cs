#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using log4net;
using SmartAgent;

#endregion

namespace SmartAgentBoot
{
    internal class Configurer
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static string BASE_PATH = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
        private static string CONFIG_SAMPLE_FOLDER = "Config.sample";
        private static string CONFIG_FOLDER = "Config";

        private static Dictionary<string, Action<string, string>> mergeActions = new Dictionary<string, Action<string, string>>()
        {
            { "Routes.xml", ProcessRoutesXml},
            { "Daemons.xml", ProcessDaemonsXml },
            { "Commands.xml", ProcessCommandsXml},
            { "RemoteApps.xml", ProcessRemoteAppsXml},
            { "settings.xml", ProcessSettingsXml}
        };

        public void Configure()
        {
            try
            {
                DirectoryInfo sampleRoot = new DirectoryInfo(BASE_PATH + "/" + CONFIG_SAMPLE_FOLDER);

                if (!sampleRoot.Exists)
                {
                    Log.Debug("Cartella " + CONFIG_SAMPLE_FOLDER + " non presente. Nessuna operazione da effettuare.");
                    return;
                }

                Log.Debug("Cartella " + CONFIG_SAMPLE_FOLDER + " presente. Allineamento cartella " + CONFIG_FOLDER + " in corso...");

                WalkDirectoryTree(sampleRoot);

                Log.Debug("Allineamento cartella " + CONFIG_FOLDER + " terminato.");

                // Cancella Config.sample
                sampleRoot.Delete(true);
            }
            catch (Exception ex)
            {
                Log.Fatal("*** Configure error: " + ex.Message);
            }
        }

        /// <summary>
        /// Visita ricorsivamente la struttura dei folders della directory di configurazione di esempio e processa tutti i files
        /// </summary>
        /// <param name="root"></param>
        private void WalkDirectoryTree(DirectoryInfo root)
        {
            FileInfo[] files = null;

            try
            {
                files = root.GetFiles("*.*");
            }
            catch (UnauthorizedAccessException e)
            {
                Log.Error(e.Message);
            }
            catch (DirectoryNotFoundException e)
            {
                Log.Error(e.Message);
            }

            if (files != null)
            {
                foreach (var fi in files)
                {
                    ConfigureFile(fi);
                }

                DirectoryInfo[] subDirs = root.GetDirectories();

                foreach (DirectoryInfo dirInfo in subDirs)
                {
                    // Resursive call for each subdirectory.
                    WalkDirectoryTree(dirInfo);
                }
            }
        }

        /// <summary>
        /// Elabora il file in input, che sia da copiare, allineare o spostare
        /// </summary>
        /// <param name="fi"></param>
        private void ConfigureFile(FileInfo fi)
        {
            try
            {
                FileInfo configFile = new FileInfo(fi.FullName.Replace(CONFIG_SAMPLE_FOLDER, CONFIG_FOLDER));

                if (!configFile.Exists)
                {
                    if (!configFile.Directory.Exists)
                    {
                        configFile.Directory.Create();
                    }

                    fi.CopyTo(configFile.FullName);
                    Log.Info("Creato file: " + fi.FullName);
                }
                else
                {
                    Log.Debug("File: " + fi.FullName + " esistente.");
                    if (mergeActions.ContainsKey(fi.Name))
                    {
                        mergeActions[fi.Name](fi.FullName, configFile.FullName);
                        Log.Info("File: " + fi.FullName + " allineato.");
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Fatal("*** Configure error: errore durante elaborazione file: " + fi.FullName + " (Messaggio: " + ex.Message + ")");
                throw;
            }
        }

        /// <summary>
        /// Gestisce l'allineamento e il merge del file Routes.xml
        /// </summary>
        /// <param name="samplePath"></param>
        /// <param name="path"></param>
        private static void ProcessRoutesXml(String samplePath, String path)
        {
            try
            {
                FileInfo sampleFile = new FileInfo(samplePath);

                sampleFile.CopyTo(path, true);
            }
            catch (Exception ex)
            {
                Log.Fatal("*** Configure error: errore durante elaborazione file: " + path + " (Messaggio: " + ex.Message + ")");
                throw;
            }
        }

        /// <summary>
        /// Gestisce l'allineamento e il merge del file Daemons.xml
        /// </summary>
        /// <param name="samplePath"></param>
        /// <param name="path"></param>
        private static void ProcessDaemonsXml(String samplePath, String path)
        {
            try
            {
                Dictionary<string, Daemon> sampleDic = XmlToDicDaemons(samplePath);
                Dictionary<string, Daemon> destDic = XmlToDicDaemons(path);

                foreach (string k in sampleDic.Keys)
                {
                    if (!destDic.ContainsKey(k))
                    {
                        destDic.Add(k, sampleDic[k]);
                    }
                    else
                    {
                        foreach (string p in sampleDic[k].Parameters.Keys)
                        {
                            if (!destDic[k].Parameters.ContainsKey(p))
                                destDic[k].Parameters.Add(p, sampleDic[k].Parameters[p]);
                        }
                    }
                }

                DicToXmlDaemons(destDic, path);
            }
            catch (Exception ex)
            {
                Log.Fatal("*** Configure error: errore durante elaborazione file: " + path + " (Messaggio: " + ex.Message + ")");
                throw;
            }
        }

        /// <summary>
        /// Gestisce l'allineamento e il merge del file Commands.xml
        /// </summary>
        /// <param name="samplePath"></param>
        /// <param name="path"></param>
        private static void ProcessCommandsXml(String samplePath, String path)
        {
            try
            {
                Dictionary<string, string> sampleDic = XmlToDicCommands(samplePath);
                Dictionary<string, string> destDic = XmlToDicCommands(path);

                foreach (string k in sampleDic.Keys)
                {
                    if (!destDic.ContainsKey(k))
                    {
                        destDic.Add(k, sampleDic[k]);
                    }
                }

                DicToXmlCommands(destDic, path);
            }
            catch (Exception ex)
            {
                Log.Fatal("*** Configure error: errore durante elaborazione file: " + path + " (Messaggio: " + ex.Message + ")");
                throw;
            }
        }

        /// <summary>
        /// Gestisce l'allineamento e il merge del file RemoteApps.xml
        /// </summary>
        /// <param name="samplePath"></param>
        /// <param name="path"></param>
        private static void ProcessRemoteAppsXml(String samplePath, String path)
        {
            try
            {
                Dictionary<string, string> sampleDic = XmlToDicRemoteApps(samplePath);
                Dictionary<string, string> destDic = XmlToDicRemoteApps(path);

                foreach (string k in sampleDic.Keys)
                {
                    if (!destDic.ContainsKey(k))
                    {
                        destDic.Add(k, sampleDic[k]);
                    }
                }

                DicToXmlRemoteApps(destDic, path);
            }
            catch (Exception ex)
            {
                Log.Fatal("*** Configure error: errore durante elaborazione file: " + path + " (Messaggio: " + ex.Message + ")");
                throw;
            }
        }

        /// <summary>
        /// Gestisce l'allineamento e il merge del file settings.xml
        /// </summary>
        /// <param name="samplePath"></param>
        /// <param name="path"></param>
        private static void ProcessSettingsXml(String samplePath, String path)
        {
            try
            {
                Dictionary<string, string> sampleDic = XmlToDicSettings(samplePath);
                Dictionary<string, string> destDic = XmlToDicSettings(path);

                foreach (string k in sampleDic.Keys)
                {
                    if (!destDic.ContainsKey(k))
                    {
                        destDic.Add(k, sampleDic[k]);
                    }
                }

                DicToXmlSettings(destDic, path);
            }
            catch (Exception ex)
            {
                Log.Fatal("*** Configure error: errore durante elaborazione file: " + path + " (Messaggio: " + ex.Message + ")");
                throw;
            }
        }

        private static Dictionary<string, string> XmlToDicSettings(String path)
        {
            return XmlToDicSimple(path, "settings", "setting", "key", "value");
        }

        private static Dictionary<string, string> XmlToDicCommands(String path)
        {
            return XmlToDicSimple(path, "commands", "command", "key", "path");
        }

        private static Dictionary<string, string> XmlToDicRemoteApps(String path)
        {
            return XmlToDicSimple(path, "remoteApps", "remoteApp", "key", "template");
        }

        /// <summary>
        /// Converte un Xml avente struttura semplice (tre livelli con il terzo formato da coppie key:value) in un dictionary
        /// </summary>
        /// <param name="path"></param>
        /// <param name="rootName"></param>
        /// <param name="elementName"></param>
        /// <param name="elementKeyName"></param>
        /// <param name="elementKeyValue"></param>
        /// <returns></returns>
        private static Dictionary<string, string> XmlToDicSimple(String path, String rootName, String elementName, String elementKeyName, String elementKeyValue)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(path);

                XmlNodeList parentNodes = doc.SelectNodes(rootName + "/" + elementName);

                Dictionary<string, string> dic = new Dictionary<string, string>();

                foreach (XmlNode childNode in parentNodes)
                {
                    dic.Add(childNode.Attributes[elementKeyName].Value, childNode.Attributes[elementKeyValue].Value);
                }

                return dic;
            }
            catch (Exception ex)
            {
                Log.Fatal("*** Configure error: errore durante elaborazione file: " + path + " (Messaggio: " + ex.Message + ")");
                return null;
            }
        }

        /// <summary>
        /// Converte un Xml dei Daemons in un dictionary
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private static Dictionary<string, Daemon> XmlToDicDaemons(String path)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(path);

                XmlNodeList parentNodes = doc.SelectNodes("daemons/daemon");

                Dictionary<string, Daemon> dic = new Dictionary<string, Daemon>();

                foreach (XmlNode childNode in parentNodes)
                {
                    Daemon d = new Daemon();
                    d.Clazz = childNode.Attributes["clazz"].Value;
                    bool active;
                    if (!Boolean.TryParse(childNode.Attributes["active"].Value, out active))
                    {
                        active = false;
                    }
                    d.Active = active;

                    XmlNodeList paramNodes = childNode.SelectNodes("params/param");

                    foreach (XmlNode paramNode in paramNodes)
                    {
                        d.Parameters.Add(paramNode.Attributes["name"].Value, paramNode.Attributes["value"].Value);
                    }

                    dic.Add(childNode.Attributes["clazz"].Value, d);
                }

                return dic;
            }
            catch (Exception ex)
            {
                Log.Fatal("*** Configure error: errore durante elaborazione file: " + path + " (Messaggio: " + ex.Message + ")");
                return null;
            }
        }

        /// <summary>
        /// Converte un Dictionary in un file Xml annidato di settings
        /// </summary>
        /// <param name="dic"></param>
        /// <param name="path"></param>
        private static void DicToXmlSettings(Dictionary<string, string> dic, String path)
        {
            DicToXmlSimple(dic, path, "settings", "setting", "key", "value");
        }

        /// <summary>
        /// Converte un Dictionary in un file Xml annidato di commands
        /// </summary>
        /// <param name="dic"></param>
        /// <param name="path"></param>
        private static void DicToXmlCommands(Dictionary<string, string> dic, String path)
        {
            DicToXmlSimple(dic, path, "commands", "command", "key", "path");
        }

        /// <summary>
        /// Converte un Dictionary in un file Xml annidato di remoteApps
        /// </summary>
        /// <param name="dic"></param>
        /// <param name="path"></param>
        private static void DicToXmlRemoteApps(Dictionary<string, string> dic, String path)
        {
            DicToXmlSimple(dic, path, "remoteApps", "remoteApp", "key", "template");
        }

        /// <summary>
        /// Stampa su file Xml un dictionary in formato semplificato
        /// </summary>
        /// <param name="dic"></param>
        /// <param name="path"></param>
        /// <param name="rootName"></param>
        /// <param name="elementName"></param>
        /// <param name="elementKeyName"></param>
        /// <param name="elementKeyValue"></param>
        private static void DicToXmlSimple(Dictionary<string, string> dic, String path, String rootName, String elementName, String elementKeyName, String elementKeyValue)
        {
            try
            {
                XmlDocument doc = new XmlDocument();

                XmlNode rootNode = doc.CreateElement(rootName);
                doc.AppendChild(rootNode);

                XmlDeclaration xmldecl;
                xmldecl = doc.CreateXmlDeclaration("1.0", null, null);
                xmldecl.Encoding = "UTF-8";
                doc.InsertBefore(xmldecl, rootNode);

                foreach (string k in dic.Keys)
                {
                    XmlNode childNode = doc.CreateElement(elementName);
                    XmlAttribute keyAttr = doc.CreateAttribute(elementKeyName);
                    keyAttr.Value = k;
                    childNode.Attributes.Append(keyAttr);

                    XmlAttribute valAttr = doc.CreateAttribute(elementKeyValue);
                    valAttr.Value = dic[k];
                    childNode.Attributes.Append(valAttr);

                    rootNode.AppendChild(childNode);
                }

                doc.Save(path);
            }
            catch (Exception ex)
            {
                Log.Fatal("*** Configure error: errore durante scrittura file: " + path + " (Messaggio: " + ex.Message + ")");
                throw;
            }
        }


        /// <summary>
        /// Stampa su file Xml un dictionary in formato dei Daemons
        /// </summary>
        /// <param name="dic"></param>
        /// <param name="path"></param>
        private static void DicToXmlDaemons(Dictionary<string, Daemon> dic, String path)
        {
            try
            {
                XmlDocument doc = new XmlDocument();

                XmlNode rootNode = doc.CreateElement("daemons");
                doc.AppendChild(rootNode);

                XmlDeclaration xmldecl;
                xmldecl = doc.CreateXmlDeclaration("1.0", null, null);
                xmldecl.Encoding = "UTF-8";
                doc.InsertBefore(xmldecl, rootNode);

                foreach (string k in dic.Keys)
                {
                    XmlNode childNode = doc.CreateElement("daemon");
                    XmlAttribute classAttr = doc.CreateAttribute("clazz");
                    classAttr.Value = k;
                    childNode.Attributes.Append(classAttr);

                    XmlAttribute activeAttr = doc.CreateAttribute("active");
                    activeAttr.Value = dic[k].Active ? "true" : "false";
                    childNode.Attributes.Append(activeAttr);

                    XmlNode grandChildNode = doc.CreateElement("params");
                    Dictionary<string, string> parms = dic[k].Parameters;

                    foreach (string p in parms.Keys)
                    {
                        XmlNode parNode = doc.CreateElement("param");
                        XmlAttribute parNameAttr = doc.CreateAttribute("name");
                        parNameAttr.Value = p;
                        parNode.Attributes.Append(parNameAttr);

                        XmlAttribute parValueAttr = doc.CreateAttribute("value");
                        parValueAttr.Value = parms[p];
                        parNode.Attributes.Append(parValueAttr);

                        grandChildNode.AppendChild(parNode);
                    }

                    childNode.AppendChild(grandChildNode);
                    rootNode.AppendChild(childNode);
                }

                doc.Save(path);
            }
            catch (Exception ex)
            {
                Log.Fatal("*** Configure error: errore durante scrittura file: " + path + " (Messaggio: " + ex.Message + ")");
                throw;
            }
        }
    }
}
