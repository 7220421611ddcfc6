/*
 * Contract for a daemon that runs against an agent and can be stopped.
 */
using SmartAgentCommon;

namespace SmartAgent
{
    public interface IDaemonExecutor
    {
        SmartAgentCommonCore.ISmartAgent Agent { get; set;  }

        bool ShouldStop { get; set;  }
        void Execute();

        void Stop();
    }
}
