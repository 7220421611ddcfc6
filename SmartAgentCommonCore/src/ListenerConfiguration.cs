/*
 * Keeps one lazily created shared instance that rewrites the server port in the entry executable's
 * configuration file and tells subscribers afterwards. SetPort updates both the Host URL and
 * ServerPort settings, saves them, reloads the appSettings section and then raises PropertyChanged
 * for "Port".
 */
using System;
using System.Configuration;
using System.Reflection;

namespace SmartAgentCommonCore
{
    /// <summary>
    /// Wraps and provides notifications when dirtying Server configuration
    /// </summary>
    public class ListenerConfiguration : System.ComponentModel.INotifyPropertyChanged
    {
        #region NotifyPropertyChanged Members
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Private Members

        private static ListenerConfiguration _instance;

        #endregion

        #region Public properties

        /// <summary>
        /// Gets the current configuration
        /// </summary>
        public static ListenerConfiguration Current
        {
            get
            {
                // The instance is built on first access and reused afterwards; the protected
                // constructor leaves Current as the way for other classes to get it.
                if (_instance == null)
                {
                    _instance = new ListenerConfiguration();
                }

                return _instance;
            }

        }

        #endregion

        #region Constructors

        /// <summary>
        /// Empty ctor
        /// </summary>
        protected ListenerConfiguration()
        {
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Change the CoreVL port
        /// Also fires a propertychanged event for "Port" 
        /// </summary>
        public void SetPort(int newPort)
        {
            try
            {
                // Only ConfigurationErrorsException is caught below, so other exceptions from
                // these steps reach the caller.
                Configuration config = ConfigurationManager.OpenExeConfiguration(Assembly.GetEntryAssembly().Location);
                UriBuilder uri = new UriBuilder(new Uri(config.AppSettings.Settings["Host"].Value));
                uri.Port = newPort;
                config.AppSettings.Settings["Host"].Value = uri.ToString().Substring(0, uri.ToString().Length - 1);
                config.AppSettings.Settings["ServerPort"].Value = newPort.ToString();
                config.Save();
                // Reloads the section so later ConfigurationManager.AppSettings reads see the
                // saved values instead of cached ones.
                ConfigurationManager.RefreshSection(config.AppSettings.SectionInformation.Name);
                // Raised only after the save succeeds; a logged configuration error skips it.
                OnNotifyPropertyChanged("Port");
            }
            catch (ConfigurationErrorsException ex)
            {
                SmartAgentUtils.WriteLog(ex.Message);
            }
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Convenience method for firing INotifyPropertyChanged
        /// </summary>
        protected void OnNotifyPropertyChanged(string property)
        {
            // Null when nothing has subscribed, so no event is raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(property));
            }
        }
        
        #endregion

    }
};
