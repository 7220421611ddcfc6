namespace SmartAgentCommon
{
    /// <summary>
    /// Logger shared by route resolvers, daemons and forms: writes through SmartAgentCommonCore.SmartAgentUtils,
    /// one message at a time.
    /// </summary>
    public class SmartAgentUtils
    {
        private static readonly object logLock = new object();

        public static SmartAgentUtils Instance { get; } = new SmartAgentUtils();

        public void WriteLog(string message, SmartAgentCommonCore.SmartAgentUtils.LogType logType)
        {
            lock (logLock)
            {
                SmartAgentCommonCore.SmartAgentUtils.WriteLog(message, logType);
            }
        }

        public void WriteLog(string message)
        {
            lock (logLock)
            {
                SmartAgentCommonCore.SmartAgentUtils.WriteLog(message);
            }
        }
    }
}
