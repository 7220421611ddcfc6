/*
 * Runs an agent process on commands written as text into a file in the Config folder. Start builds
 * the settings and action managers and tries an update. It starts the agent only when that check
 * returns false, then sets up a watcher on the action file from a pool thread and blocks on
 * console input. SetAction writes a command into the file, and the watcher's Changed event makes
 * DoAction read it and dispatch start, stop, restart, update or forced update. CheckForUpdate
 * replaces both shared managers on every call, so later actions use the instances it created.
 */
using log4net;
using System;
using System.IO;
using System.Reflection;
using System.Threading;

namespace SmartAgentUpdater
{
    public class Updater
    {
        /// <summary>
        /// Directory of the entry executable; the Config folder and the agent's .exe path are both
        /// built from it.
        /// </summary>
        public static string BASE_PATH = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
        public static string BASE_PATH_CONFIG = BASE_PATH + "/Config";
        private static string ACTION_FILE_NAME = "action.txt";
        private static string ACTION_PATH_FILENAME = BASE_PATH_CONFIG + "/" + ACTION_FILE_NAME;
        /// <summary>
        /// Number of reads DoAction attempts, 500 ms apart, so roughly five seconds before it gives
        /// up.
        /// </summary>
        private static int MAX_RETRIES = 10;
        /// <summary>
        /// Tells CheckForUpdate who asked: only EXTERNAL requests log an error when no update path
        /// is set, so the startup check stays silent.
        /// </summary>
        private enum CheckForUpdateSender
        {
            INTERNAL,
            EXTERNAL
        }
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private SettingsManager settingsManager;
        private ActionManager actionManager;
        /// <summary>
        /// Assigned on the pool thread by ListenForUpdatePath; EventRaised turns its events off and
        /// on around each action.
        /// </summary>
        private FileSystemWatcher watchFile;

        public Updater() { }

        public void Start(bool fromCommandLine = false)
        {
            try
            {
                settingsManager = new SettingsManager();
                actionManager = new ActionManager(settingsManager);

                if (!CheckForUpdate(CheckForUpdateSender.INTERNAL))
                {
                    actionManager.Start(fromCommandLine);
                }

                // Listen only queues the watcher setup, so the file may not yet be watched when
                // the lines below run.
                Listen();

                Log.Info("SmartAgentUpdater Started.");
                Log.Info("Versione SmartAgent: " + actionManager.GetProductVersion(BASE_PATH + "/" + settingsManager.GetSmartAgentBootProcessName() + ".exe"));
                Console.Out.WriteLine("SmartAgentUpdater Started.");                                                                                                   
                // Blocks this thread until a console line arrives, keeping the process alive while
                // the watcher works.
                Console.ReadLine();
            }
            catch (Exception e)
            {
                // When setup throws, the agent is still started if the action manager was built.
                Log.Fatal("*** Start Error: " + e.Message);
                if (actionManager != null)
                    actionManager.Start();
            }
        }

        public void Stop()
        {
            // Requires Start to have created both managers first.
            Log.Info("Processo " + settingsManager.GetSmartAgentBootProcessName() + " stoppato.");

            actionManager.Stop();
        }

        public void ForceUpdate()
        {
            CheckForUpdate(CheckForUpdateSender.EXTERNAL, true);
        }

        /// <summary>
        /// Builds fresh managers before checking, so settings read now apply to every later action;
        /// returns false when no update path is configured.
        /// </summary>
        private bool CheckForUpdate(CheckForUpdateSender sender, bool force = false)
        {
            settingsManager = new SettingsManager();
            actionManager = new ActionManager(settingsManager);

            if(settingsManager.HasUpdatePath())          
                return actionManager.Update(settingsManager.GetUpdatePath(), force);
            
            if (sender.Equals(CheckForUpdateSender.EXTERNAL))
                Log.Error("Parametro updatePath in settings.xml non valorizzato. Controllare la chiamata alla route /updateSmartAgent");

            return false;

        }      

        private void Listen()
        {                  
            try
            {
                ThreadPool.QueueUserWorkItem(new WaitCallback(ListenForUpdatePath));
            }
            catch (Exception e)
            {
                Log.Fatal("*** Listen Error: " + e.Message);
            }
        }

        /// <summary>
        /// Creates the Config folder and an empty action file when missing so the watcher has a
        /// target; if that fails, no watcher is started.
        /// </summary>
        private void ListenForUpdatePath(Object state)
        {             
            //controllo se esiste cartella Config
            FileInfo infoFile = new FileInfo(ACTION_PATH_FILENAME);

            if (!infoFile.Exists)
            {
                try
                {
                    if (!infoFile.Directory.Exists)
                    {
                        infoFile.Directory.Create();
                    }

                    // Create returns an open stream; disposing it releases the new file at once.
                    infoFile.Create().Dispose();

                }
                catch(Exception e)
                {
                    Log.Fatal("*** Listen Error: " + e.Message);
                    return;
                }
                
            }

            watchFile = new FileSystemWatcher();
            watchFile.Path = BASE_PATH_CONFIG;

            /* Watch for changes in LastWrite times. */
            watchFile.NotifyFilter = NotifyFilters.LastWrite; 
                                  

            // Only watch the action file.
            watchFile.Filter = ACTION_FILE_NAME;

            // Add event handlers.
            watchFile.Changed += new FileSystemEventHandler(EventRaised);
                       

            // Begin watching.
            try
            {
                watchFile.EnableRaisingEvents = true;
            }
            catch (ArgumentException e)
            {
                Log.Fatal("*** Listen Error: " + e.Message);
            }
        }

        private void EventRaised(System.Object sender, System.IO.FileSystemEventArgs eventArgs)
        {
            try
            {
                // Stops further Changed events from starting a second DoAction while this one
                // runs.
                watchFile.EnableRaisingEvents = false;
                DoAction();
                watchFile.EnableRaisingEvents = true;
            }
            catch(Exception e)
            {
                Log.Fatal("*** Listen Error: " + e.Message);
                // Re-enabled on failure too, so later commands are still picked up.
                watchFile.EnableRaisingEvents = true;
            }                        
        }
        private void DoAction()
        {
            bool isCompleted = false;    
            
            int count = 0;
            string action = "";
            while(!isCompleted && count < MAX_RETRIES)
            {
                try
                {
                    action = File.ReadAllText(ACTION_PATH_FILENAME);
                    // Set before the switch: if the action itself throws, the catch logs it and
                    // the loop still ends, so only failed reads are retried and only they lead to
                    // the fallback start.
                    isCompleted = true;

                    // Matches the whole file text exactly and case-sensitively; "start\n" or
                    // "Start" does nothing.
                    switch (action)
                    {
                        case "update":
                            CheckForUpdate(CheckForUpdateSender.EXTERNAL);
                            break;

                        case "start":
                            actionManager.Start();
                            break;

                        case "stop":
                            actionManager.Stop();
                            break;

                        case "restart":
                            actionManager.Restart();
                            break;
                        case "forceupdate":
                            CheckForUpdate(CheckForUpdateSender.EXTERNAL, true);
                            break;
                    }
                }
                catch (Exception e)
                {
                    Log.Error("Action " + action + " - Error: " + e.Message + ". Tentativo nr." + (count + 1).ToString() + " di " + MAX_RETRIES.ToString());
                    count++;
                    Thread.Sleep(500);
                }
            }

            // Reached only when all ten reads threw; the agent is then started as a fallback.
            if(!isCompleted) 
            {
                Log.Error("Action " + action + ". Raggiunto numero massimo di tentativi (" + MAX_RETRIES.ToString() + ")");                

                actionManager.Start();
            }                                        
        }

        public void SetAction(string action)
        {
            try
            {
                // Replaces the file's content; the write raises the watcher's Changed event, so
                // repeating the same command still triggers DoAction.
                File.WriteAllText(ACTION_PATH_FILENAME, action);
            }
            catch (Exception e)
            {
                Log.Error("Impossibile scrivere il file " + ACTION_PATH_FILENAME + ". Action: " + action + ". Errore: " + e.Message);
            }
        }


    }
}
