/*
 * Wraps one Windows service, named by serviceName, for status queries, start, stop and restart,
 * plus WMI lookups between service names and executable paths. Status builds a fresh
 * ServiceController on every call and stores it in serviceController. Start and Stop call Status
 * first and then use that controller, so they act on the current name and state. Log lines go
 * through SmartAgentUtils with the configured logType.
 */
using SmartAgentCommonCore;
using System;
using System.ServiceProcess;
using System.Management;

namespace SmartAgentCommon
{
    public class WindowsServiceManager
    {
        #region Members

        /// <summary>
        /// Set only by Status; it stays null until Status, or a method that calls it, has run.
        /// </summary>
        private ServiceController serviceController;
        private string serviceName = "";

        public SmartAgentCommonCore.SmartAgentUtils.LogType logType { get; set; }

        #endregion

        #region Constructors

        public WindowsServiceManager()
        {
        }

        public WindowsServiceManager(string serviceName)
        {
            this.serviceName = serviceName;
        }

        #endregion

        #region Methods

        public string ServiceNameFromProcessPathName(string processPathName)
        {
            // Queries Win32_Service for an exact PathName match, then also requires a
            // case-insensitive prefix match, and returns the first matching service's Name or an
            // empty string.
            ManagementObjectSearcher mos = new ManagementObjectSearcher("Select Name, PathName From Win32_Service where PathName = \"" + EscapeWqlValue(processPathName) + "\"");
            foreach (ManagementObject mo in mos.Get())
            {
                if (mo.GetPropertyValue("PathName").ToString().ToLower().StartsWith(processPathName.ToLower()))
                {
                    return mo.GetPropertyValue("Name").ToString();
                }
            }
            return "";
        }

        public string ServicePathNameFromName(string serviceNameToFind)
        {
            // Looks up by exact Name and returns the first match's PathName, or an empty string
            // when none matches.
            ManagementObjectSearcher mos = new ManagementObjectSearcher("Select Name, PathName From Win32_Service where Name = \"" + EscapeWqlValue(serviceNameToFind) + "\"");
            foreach (ManagementObject mo in mos.Get())
            {
                if (mo.GetPropertyValue("Name").ToString().ToLower().StartsWith(serviceNameToFind.ToLower()))
                {
                    return mo.GetPropertyValue("PathName").ToString();
                }
            }
            return "";
        }

        /// <summary>
        /// Avvia il servizio
        /// </summary>
        public bool Start()
        {
            // Acts only when the service is Stopped; any other state, including Paused or pending,
            // returns false without a start attempt. A missing service makes Status throw.
            if (this.Status().Equals("Stopped"))
            {
                // Count the timeout 
                TimeSpan timeout = TimeSpan.FromMilliseconds(100000);

                try
                {
                    // Start errors are ignored; WaitForStatus below decides the outcome and throws
                    // System.ServiceProcess.TimeoutException if Running is not reached within 100
                    // seconds.
                    this.serviceController.Start();
                }
                catch (Exception) { }

                this.serviceController.WaitForStatus(ServiceControllerStatus.Running, timeout);

                SmartAgentUtils.Instance.WriteLog("Start Service " + serviceController.DisplayName, logType);

                // Status is read again with a new controller, so the result reflects the state
                // after the wait.
                return this.Status() == "Running";
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Ferma il servizio
        /// </summary>
        public void Stop()
        {
            // Only a Running service is stopped; any other state is left alone without notice.
            if (this.Status().Equals("Running"))
            {
                // Count the timeout 
                TimeSpan timeout = TimeSpan.FromMilliseconds(100000);

                try
                {
                    this.serviceController.Stop();
                }
                catch (Exception) { }

                this.serviceController.WaitForStatus(ServiceControllerStatus.Stopped, timeout);

                SmartAgentUtils.Instance.WriteLog("Stop Service " + serviceController.DisplayName, logType);
            }
        }

        /// <summary>
        /// Riavvia il servizio
        /// </summary>
        public void Restart()
        {
            // Stop does nothing unless the service is Running, and Start returns false unless it
            // is Stopped, so a Paused service is neither stopped nor started.
            this.Stop();
            this.Start();
        }

        /// <summary>
        /// Controlla se il servizio esiste
        /// </summary>
        public bool Exist()
        {
            try
            {
                // ServiceController.Status throws InvalidOperationException for a service name
                // that does not exist, which is reported here as false.
                this.Status();
                return true;
            }
            catch (Exception) { return false; }
        }


        /// <summary>
        /// Torna lo stato del servizio
        /// </summary>
        private string Status()
        {
            this.serviceController = new ServiceController(this.serviceName);

            switch (this.serviceController.Status)
            {
                case ServiceControllerStatus.Running:
                    return "Running";
                case ServiceControllerStatus.Stopped:
                    return "Stopped";
                case ServiceControllerStatus.Paused:
                    return "Paused";
                case ServiceControllerStatus.StopPending:
                    return "Stopping";
                case ServiceControllerStatus.StartPending:
                    return "Starting";
                // ContinuePending and PausePending both map to this text.
                default:
                    return "Status Changing";
            }
        }

        /// <summary>
        /// Prepara un valore da inserire tra virgolette in una query WQL
        /// </summary>
        private static string EscapeWqlValue(string value)
        {
            if (value == null)
            {
                return "";
            }

            // Backslashes are doubled before quotes are escaped, so the backslash added for a
            // quote is not doubled again; e.g. C:\a"b becomes C:\\a\"b, and null gives an empty
            // string.
            return value.Replace("\\", "\\\\").Replace("\"", "\\\"");
        }

        #endregion

        #region Getters and Setters

        public string ServiceName
        {
            get
            {
                return this.serviceName;
            }
            set
            {
                this.serviceName = value;
            }
        }

        #endregion
    }
}
