/*
 * Starts an agent whose code is loaded at run time and, when configured to, refreshes its files
 * from an update folder first. BootStrap copies the two list files from the update folder and then
 * copies or replaces each file they name. It then loads every listed assembly from bytes, creates
 * the agent class from the main one by reflection and starts it. With hot update on, a
 * FileSystemWatcher on the update folder, or any configuration property change, calls Reboot.
 * Reboot stops the agent, waits for it to end and runs BootStrap again. The internalStatus field
 * keeps a burst of watcher events from starting more than one reboot.
 */
using System;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using SmartAgentCommonCore;
using System.Configuration;
using System.Threading;
using System.ComponentModel;

namespace SmartAgentBootCore
{
    public class SmartAgentBootCore
    {

        #region CONSTANT
        /// <summary>
        /// Keys looked up in the application settings; the list file names they return are joined
        /// directly onto the config folder path.
        /// </summary>
        private const string CONFIG_KEY_ASSEMBLY_LIST_FILENAME = "AssemblyListFileName";
        private const string CONFIG_KEY_EXTERNAL_LIST_FILENAME = "ExternalListFileName";
        private const string CONFIG_KEY_PATH_CONFIG = "PathConfig";
        private const string CONFIG_KEY_HOST = "Host";
        /// <summary>
        /// Used as a settings key, not as a literal folder name: its value names the subfolder of
        /// the update path that holds the new files.
        /// </summary>
        private const string CONFIG_RELATIVE_ASSEMBLY_PATH = "Assembly";
        private const string SMART_AGENT_CLASS = "SmartAgent.SmartAgent";
        private const string SMART_AGENT_MAIN = "SmartAgent.dll";
        #endregion

        #region VARIABLE

        /// <summary>
        /// Static, so it is shared by every instance and survives reboots; the update-mode lines
        /// are logged once per process, not on each reboot.
        /// </summary>
        private static Boolean firstBootstrap = true;
        private SmartAgentUtils.LogType logType;

        private FileSystemWatcher watchFolder;
        /// <summary>
        /// Starts as UPDATED so that the first watcher event is acted on; EventRaised ignores
        /// events while an update is in progress.
        /// </summary>
        private InternalStatus internalStatus = InternalStatus.UPDATED;

        /// <summary>
        /// Replaced on every BootStrap; StopAgent and Reboot use it without a null check, so
        /// BootStrap must have run first.
        /// </summary>
        private ISmartAgent agent;
        public SmartAgentBootCore()
        {

        }
        #endregion

        #region Bootstrap

        /// <summary>
        /// winService only sets the agent's service flag; Reboot passes agent.service back in so a
        /// restarted agent keeps the same mode.
        /// </summary>
        public void BootStrap(Boolean winService = false)
        {

            //Incapsula l'avvio dell'agent iniziale verificando l'eventuale aggiornamento del core
            #region Local Parameters

            String startUpPath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);

            // Ends with a separator, so updateFiles and findMainAssembly append the list file name
            // straight to it, giving startup/PathConfig/listname.
            String currentConfigPath = startUpPath + Path.DirectorySeparatorChar + ConfigurationManager.AppSettings[CONFIG_KEY_PATH_CONFIG] + Path.DirectorySeparatorChar;
            // Not combined with startUpPath, so a relative PathUpdate value is resolved by the
            // file APIs against the current working directory, not the executable folder.
            String updatePath = ConfigurationManager.AppSettings["PathUpdate"] + Path.DirectorySeparatorChar;

            // Removing the handler before adding it keeps one subscription even though BootStrap
            // runs again on every reboot; delegates for the same method on the same instance
            // compare equal.
            ListenerConfiguration.Current.PropertyChanged -= new PropertyChangedEventHandler(ListenerConfiguration_PropertyChanged);
            ListenerConfiguration.Current.PropertyChanged += new PropertyChangedEventHandler(ListenerConfiguration_PropertyChanged);

            Assembly agentAssembly = null;
            SmartAgentUtils.WriteLog("BootStrap start", logType);

            if (firstBootstrap)
            {
                firstBootstrap = false;
                SmartAgentUtils.WriteLog("Update mode " + (Convert.ToBoolean(ConfigurationManager.AppSettings["UpdateAssemblies"]) ? "ON" : "OFF"), logType);
                SmartAgentUtils.WriteLog("Hot update mode " + (Convert.ToBoolean(ConfigurationManager.AppSettings["HotUpdateAssemblies"]) ? "ON" : "OFF"), logType);
            }
            #endregion

            #region Update Bootstrap

            try
            {

                // Convert.ToBoolean returns false for a missing (null) setting, so updating is off
                // unless the key is present and set to true.
                if (Convert.ToBoolean(ConfigurationManager.AppSettings["UpdateAssemblies"]))
                {
                    // The list files must be refreshed before updateFiles reads them, so a new
                    // list can add files that are then copied in the same pass.
                    updateAssemblyList(startUpPath, updatePath);
                    updateExternalList(startUpPath, updatePath);

                    updateFiles(ConfigurationManager.AppSettings[CONFIG_KEY_ASSEMBLY_LIST_FILENAME],
                                     currentConfigPath,
                                     startUpPath,
                                     updatePath);

                    updateFiles(ConfigurationManager.AppSettings[CONFIG_KEY_EXTERNAL_LIST_FILENAME],
                                     currentConfigPath,
                                     startUpPath,
                                     updatePath);
       

                    // Assemblies are loaded only after the copies, so the agent runs the files
                    // just brought in.
                    agentAssembly = findMainAssembly(ConfigurationManager.AppSettings[CONFIG_KEY_ASSEMBLY_LIST_FILENAME],
                                                      currentConfigPath,
                                                      startUpPath);
                    internalStatus = InternalStatus.UPDATED;
                }
                else
                {
                    agentAssembly = findMainAssembly(ConfigurationManager.AppSettings[CONFIG_KEY_ASSEMBLY_LIST_FILENAME],
                                                      currentConfigPath,
                                                      startUpPath);
                }
                #region Startup Agent
                // The watcher is set up on a thread-pool thread and runs alongside the agent
                // started below.
                if (Convert.ToBoolean(ConfigurationManager.AppSettings["HotUpdateAssemblies"]))
                {
                    ThreadPool.QueueUserWorkItem(new WaitCallback(ListenForUpdatePath));
                }
                try
                {
                    // If findMainAssembly returned null, this throws a NullReferenceException. If
                    // the class is not found, GetType returns null and CreateInstance throws.
                    // Either way the catch below logs the error and ends the process with code 1.
                    Type agentType = agentAssembly.GetType(SMART_AGENT_CLASS);
                    agent = (ISmartAgent)Activator.CreateInstance(agentType);
                    // Set before Start so that the agent logs with the same log type from its
                    // first message.
                    agent.LogType = LogType;


                    if (winService)
                    {
                        agent.service = true;
                        SmartAgentUtils.WriteLog("Start as service", LogType);
                    }
                    else
                    {
                        SmartAgentUtils.WriteLog("Start as process", LogType);
                    }
                    agent.Start();

                    #endregion
                }
                catch (Exception inner_e)
                {
                    SmartAgentUtils.WriteLog( "Eccezione. BootStrap - Start: " + inner_e.Message, LogType);
                    Environment.Exit(1);
                }
            }
            catch (Exception e)
            {
                SmartAgentUtils.WriteLog("Eccezione. Bootstrap - updateFiles: " + e.Message, LogType);
                Environment.Exit(1);
            }
            // Blocks the calling thread on console input unless the agent is already shutting
            // down. When BootStrap runs from Reboot, the code after the call in Reboot waits for
            // this as well.
            if (!agent.IsShuttingDown())
                Console.ReadLine();
            #endregion
        }


        /// <summary>
        /// Only asks the agent to stop and does not wait; Reboot is where IsAlive is polled.
        /// </summary>
        public void StopAgent()
        {
            agent.RequestStop();
        }



        /// <summary>
        /// Runs as a thread-pool work item. The watcher is kept in a field so EventRaised can
        /// switch it off.
        /// </summary>
        private void ListenForUpdatePath(object state)
        {
            SmartAgentUtils.WriteLog("ListenForUpdatePath", LogType);
            watchFolder = new FileSystemWatcher();
            watchFolder.Path = ConfigurationManager.AppSettings["PathUpdate"];
         
            // LastWrite is not in the filter, so Changed fires only for attribute changes.
            // Overwriting an existing file's content alone does not trigger an update.
            watchFolder.NotifyFilter = NotifyFilters.DirectoryName;
            watchFolder.NotifyFilter = watchFolder.NotifyFilter | NotifyFilters.FileName |
                                       NotifyFilters.Attributes;
            watchFolder.Changed += new FileSystemEventHandler(EventRaised);
            watchFolder.Created += new FileSystemEventHandler(EventRaised);
            watchFolder.Deleted += new FileSystemEventHandler(EventRaised);

            try
            {
                // If enabling fails with an ArgumentException, the error is logged and hot update
                // stays inactive until the next BootStrap.
                watchFolder.EnableRaisingEvents = true;
            }
            catch (ArgumentException ae)
            {
                SmartAgentUtils.WriteLog(ae.Message, LogType);
            }
           
        }

        /// <summary>
        /// Called when any change is done in Update path
        /// </summary>
        private void EventRaised(object sender, FileSystemEventArgs e)
        {
            // Only the first event of a burst gets through: the status flips to UPDATING and the
            // watcher is disabled and dropped at once. The BootStrap inside Reboot queues a new
            // watcher if hot update is still on.
            if (internalStatus.Equals(InternalStatus.UPDATED))
            {
                SmartAgentUtils.WriteLog("Prepare for updating.", LogType);
                internalStatus = InternalStatus.UPDATING;
                watchFolder.EnableRaisingEvents = false;
                watchFolder = null;

                Reboot();
            }
        }

        /// <summary>
        /// Makes the agent reboot
        /// </summary>
        private void Reboot()
        {
            // Proceeds only when a caller has set UPDATING. It polls IsAlive every 500 ms until
            // the agent ends, pauses another second and then boots again in the same service mode.
            if (internalStatus.Equals(InternalStatus.UPDATING))
            {
                agent.RequestStop();
                while (agent.IsAlive()) { Thread.Sleep(500); }
                Thread.Sleep(1000);
                BootStrap(agent.service);
                SmartAgentUtils.WriteLog( "Update Completed.", LogType);
                // BootStrap already sets UPDATED on the update path. This line also covers the
                // case where updating is off.
                internalStatus = InternalStatus.UPDATED;
            }
        }

        /// <summary>
        /// Copies the assembly list from updatePath/&lt;Assembly setting&gt;/&lt;PathConfig&gt;/
        /// over the local one in startup/&lt;PathConfig&gt;/. If no remote list exists, the local
        /// list is kept. Errors are only logged, so bootstrap goes on with whatever list is
        /// present.
        /// </summary>
        private void updateAssemblyList(String startUpPath, String updatePath)
        {
            try
            {
                String localFileName = startUpPath + Path.DirectorySeparatorChar +
                                       ConfigurationManager.AppSettings[CONFIG_KEY_PATH_CONFIG] +
                                       Path.DirectorySeparatorChar +
                                       ConfigurationManager.AppSettings[CONFIG_KEY_ASSEMBLY_LIST_FILENAME];

                String remoteFileName = updatePath +
                                        ConfigurationManager.AppSettings[CONFIG_RELATIVE_ASSEMBLY_PATH] +
                                        Path.DirectorySeparatorChar +
                                        ConfigurationManager.AppSettings[CONFIG_KEY_PATH_CONFIG] +
                                        Path.DirectorySeparatorChar +
                                        ConfigurationManager.AppSettings[CONFIG_KEY_ASSEMBLY_LIST_FILENAME];

                if (File.Exists(remoteFileName))
                {
                    File.Copy(remoteFileName, localFileName, true);
                }
            }
            catch (Exception ex)
            {
                SmartAgentUtils.WriteLog("Eccezione updateAssemblyList. startupPath: " + startUpPath + 
                                            ".updatePath: " + updatePath + ". " + ex.Message, LogType);
            }


        }

        /// <summary>
        /// Same as updateAssemblyList, but for the external file list named by the
        /// ExternalListFileName setting.
        /// </summary>
        private void updateExternalList(String startUpPath, String updatePath)
        {
            try
            {
                String localFileName = startUpPath + Path.DirectorySeparatorChar +
                                       ConfigurationManager.AppSettings[CONFIG_KEY_PATH_CONFIG] +
                                       Path.DirectorySeparatorChar +
                                       ConfigurationManager.AppSettings[CONFIG_KEY_EXTERNAL_LIST_FILENAME];

                String remoteFileName = updatePath +
                                        ConfigurationManager.AppSettings[CONFIG_RELATIVE_ASSEMBLY_PATH] +
                                        Path.DirectorySeparatorChar +
                                        ConfigurationManager.AppSettings[CONFIG_KEY_PATH_CONFIG] +
                                        Path.DirectorySeparatorChar +
                                        ConfigurationManager.AppSettings[CONFIG_KEY_EXTERNAL_LIST_FILENAME];

                if (File.Exists(remoteFileName))
                {
                    File.Copy(remoteFileName, localFileName, true);
                }
            }
            catch (Exception ex)
            {
                SmartAgentUtils.WriteLog("Eccezione updateExternalList. startupPath: " + startUpPath +
                                            ".updatePath: " + updatePath + ". " + ex.Message, LogType);
            }
        }

        /// <summary>
        /// Reads the list one file name per line, each relative to the startup folder. A missing
        /// local file is copied from the update subfolder. An existing one is replaced when its
        /// ProductVersion differs from the remote one, or, if either version is null, when the
        /// last-write times differ.
        /// </summary>
        private void updateFiles(String configKey, String configPath, String startUpPath, String updatePath)
        {
            String fileName = String.Empty;

            try
            {
                using (StreamReader sr = new StreamReader(configPath + configKey))
                {
                    // Stops at end of file or at the first empty line. For a list "A.dll", "",
                    // "B.dll" only A.dll is processed.
                    while ((fileName = sr.ReadLine()) != null && !fileName.Equals(""))
                    {
                        String localFileName = startUpPath + Path.DirectorySeparatorChar + fileName;
                        String remoteFileName = updatePath +
                                                ConfigurationManager.AppSettings[CONFIG_RELATIVE_ASSEMBLY_PATH] +
                                                Path.DirectorySeparatorChar +
                                                fileName;

                        // If the remote file is missing too, File.Copy throws. The catch below
                        // ends the whole loop, so later entries in the list are not processed.
                        if (!File.Exists(localFileName))
                        {
                            File.Copy(remoteFileName, localFileName);
                            SmartAgentUtils.WriteLog("File " + fileName + " copied.", logType);
                        }
                        else
                        {
                            
                            

                            FileVersionInfo localFileVersion = System.Diagnostics.FileVersionInfo.GetVersionInfo(localFileName);
                            FileVersionInfo remoteFileVersion = System.Diagnostics.FileVersionInfo.GetVersionInfo(remoteFileName);
                            if (localFileVersion.ProductVersion != null && remoteFileVersion.ProductVersion != null)
                            {
                                // Any difference counts, so a remote file with a lower version
                                // still replaces the local one.
                                if (!localFileVersion.ProductVersion.Equals(remoteFileVersion.ProductVersion))
                                {
                                    File.Delete(localFileName);
                                    File.Copy(remoteFileName, localFileName, true);
                                    SmartAgentUtils.WriteLog("File " + fileName + " updated.", logType);
                                }
                            }
                            else
                            {
                                DateTime localWriteDate = System.IO.File.GetLastWriteTime(localFileName);
                                DateTime remoteWriteDate = System.IO.File.GetLastWriteTime(remoteFileName);
                                if (!localWriteDate.Equals(remoteWriteDate))
                                {
                                    File.Delete(localFileName);
                                    File.Copy(remoteFileName, localFileName, true);
                                    SmartAgentUtils.WriteLog("File " + fileName + " updated.", logType);

                                }
                            }
                        }
                    }
                    sr.Close();
                }
            }
            catch (Exception e)
            {
                // fileName holds the line being processed when the error occurred, so the log
                // names the entry that failed.
                SmartAgentUtils.WriteLog("Eccezione updateFiles: File " + fileName + ": " + e.Message, LogType);
            }
        }

        /// <summary>
        /// Loads every listed file that exists in the startup folder and returns the assembly whose
        /// trimmed name equals SmartAgent.dll exactly, case included. Unlike updateFiles, it reads
        /// past empty lines. An empty line gives a directory path, which File.Exists rejects.
        /// Returns null if no entry matches or if any step throws.
        /// </summary>
        private System.Reflection.Assembly findMainAssembly(String configKey, String configPath, String startUpPath)
        {
            // Holds a text for the step in progress, so the exception log can name the last one
            // reached.
            String instruction = "";
            try
            {
                System.Reflection.Assembly mainAssembly = null;

                using (StreamReader sr = new StreamReader(configPath + configKey))
                {
                    instruction = "using (StreamReader sr = new StreamReader(configPath + configKey)). (configPath: " + configPath + " - configKey: " + configKey;

                    String filePath = startUpPath + Path.DirectorySeparatorChar;
                    instruction = "string filePath = startUpPath + Path.DirectorySeparatorChar; (filePath: " + filePath + ")";
                    String fileName = String.Empty;
                    while ((fileName = sr.ReadLine()) != null)
                    {
                        instruction = "while (null != (fileName = sr.ReadLine()))";
                        String localFileName = startUpPath + Path.DirectorySeparatorChar + fileName;
                        instruction = "string localFileName = startUpPath + Path.DirectorySeparatorChar + fileName;(localFileName: " + localFileName + ")";
                        if (File.Exists(localFileName))
                        {
                            instruction = "if (File.Exists(localFileName)) (localFileName: " + localFileName + ")";
                            // filePath + fileName is the same path as localFileName. Loading from
                            // a byte array leaves the file on disk unlocked, so a later
                            // updateFiles can overwrite it.
                            byte[] buffer = File.ReadAllBytes(filePath + fileName);
                            instruction = "byte[] buffer = File.ReadAllBytes(filePath + fileName);";
                            // Only the name is trimmed here. The path above uses the untrimmed
                            // line, so a name with trailing spaces is matched here but looked up
                            // with the spaces on disk.
                            if (SMART_AGENT_MAIN.Equals(fileName.Trim()))
                            {
                                instruction = "mainAssembly = System.Reflection.Assembly.Load(buffer); buffer size: " + buffer.Length.ToString();
                                mainAssembly = Assembly.Load(buffer);
                                instruction = "FileVersionInfo localFileVersion = System.Diagnostics.FileVersionInfo.GetVersionInfo(filePath+fileName);";
                                FileVersionInfo localFileVersion = System.Diagnostics.FileVersionInfo.GetVersionInfo(filePath + fileName);
                            }
                            else
                            {
                                instruction = "System.Reflection.Assembly.Load(buffer); buffer size: " + buffer.Length.ToString();
                                // The other listed assemblies are loaded into the domain but not
                                // kept. The agent type can then resolve against them.
                                Assembly.Load(buffer);
                            }
                        }
                    }
                    instruction = "sr.Close();";
                    sr.Close();
                }
                return mainAssembly;
            }
            catch (Exception e)
            {
                SmartAgentUtils.WriteLog("Eccezione findMainAssembly: configKey: " + configKey + ".\nconfigPath: " + configPath + ".\nstartUpPath: " + startUpPath + ".\n. " + e.StackTrace + "\nLast istruction: " + instruction, LogType);
            }

            return null;
        }


        /// <summary>
        /// Any configuration property change forces a reboot whatever the current status. The
        /// reboot runs synchronously on whichever thread raises the event.
        /// </summary>
        private void ListenerConfiguration_PropertyChanged(object s, PropertyChangedEventArgs args)
        {            
            internalStatus = InternalStatus.UPDATING;
            Reboot();
        }

        #endregion

        #region PROPERTIES

        /// <summary>
        /// Should be set before BootStrap, because the early log calls use it and BootStrap passes
        /// it on to the agent.
        /// </summary>
        public SmartAgentUtils.LogType LogType
        {
            get { return logType; }
            set { logType = value; }
        }
        #endregion
    }

    /// <summary>
    /// UPDATED means idle and ready to react to changes; UPDATING means a reboot is under way.
    /// </summary>
    enum InternalStatus
    {
        UPDATED,
        UPDATING
    };
}
