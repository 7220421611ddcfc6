using log4net;
using System;
using System.Diagnostics;
using SmartAgentBootCore;
using SmartAgentCommonCore;

namespace SmartAgentBoot
{
    class SmartAgentBoot
    {

        private bool debug = false;
        private Configurer configurer = new Configurer();
        private SmartAgentBootCore.SmartAgentBootCore core = new SmartAgentBootCore.SmartAgentBootCore();


        static void Main(string[] args)
        {
            if (ParseCommandLine(args))
            {
                SmartAgentBoot boot = new SmartAgentBoot();
                boot.Boot();
            }
            
            // Reached once Boot returns or in test mode; both paths end with exit code 1.
            Environment.Exit(1);
        }

        public void Boot()
        {
            // debugMode must run first because it sets the flag executionMode reads. In non-DEBUG
            // builds the call is compiled out, so the window is hidden and logs go to file.
            debugMode();
            executionMode();
            configurer.Configure();
            core.BootStrap(false);
        }

        ///
        /// Determina se l'esecuzione deve avvenire in modo normale (se no debug) nascondendo la window o tramite window console
        ///
        private void executionMode()
        {
            if (debug)
            {
                core.LogType = SmartAgentCommonCore.SmartAgentUtils.LogType.CONSOLE;
            }
            else
            {
                Win32Api.HideConsoleWindow();
                core.LogType = SmartAgentCommonCore.SmartAgentUtils.LogType.FILE;
            }
        }

        ///
        /// Setta parametri esecuzione in mdod debug
        ///
        [Conditional("DEBUG")]
        void debugMode()
        {
            debug = true;
        }

        ///
        /// Gestisce la command line in input
        ///
        private static bool ParseCommandLine(string[] args)
        {
            // Only args[0] is read. A positive integer sets the port before BootStrap subscribes
            // to listener changes, so it triggers no reboot.
            bool boot = true;

            if (args != null && args.Length > 0)
            {
                if (args[0] == "test")
                {
                    boot = false;
                }

                int port;
                if (Int32.TryParse(args[0], out port))
                {
                    if (port > 0)
                        ListenerConfiguration.Current.SetPort(port);
                }
            }

            return boot;
        }
    }
}
