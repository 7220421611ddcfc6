/*
 * Base for background tasks: it holds the agent reference and a stop flag, and leaves the work
 * itself to Execute in each subclass.
 */
using System;
using SmartAgentCommonCore;

namespace SmartAgent
{
    public abstract class BaseDaemonExecutor : IDaemonExecutor
    {
        #region Variabili private

        private SmartAgentCommonCore.ISmartAgent agent;

        private bool shouldStop = false;

        #endregion

        #region Proprietà

        public SmartAgentCommonCore.ISmartAgent Agent
        {
            get { return agent; }
            set { agent = value; }
        }

        public Boolean ShouldStop
        {
            get { return shouldStop; }
            set { shouldStop = value; }
        }

        #endregion

        #region Costruttori

        protected BaseDaemonExecutor()
        {

        }

        #endregion

        #region IDaemonExecutor Members

        /// <summary>
        /// Stop only sets ShouldStop; it does not interrupt Execute, and nothing here resets the
        /// flag.
        /// </summary>
        public void Stop()
        {
            this.ShouldStop = true;
        }

        public abstract void Execute();

        #endregion
    }
}
