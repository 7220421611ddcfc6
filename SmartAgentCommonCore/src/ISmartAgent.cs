/*
 * Contract for a startable, stoppable agent exposing liveness, shutdown state, log target, owner
 * and service flag.
 */
using System;

namespace SmartAgentCommonCore
{
    public interface ISmartAgent
    {
        SmartAgentUtils.LogType LogType { get; set; }
        String owner { get; set; }
        void Start();
        void RequestStop();
        void RequestShutdown();
        bool IsAlive();
        bool IsShuttingDown();
        Boolean service { get; set; }
    }
}
