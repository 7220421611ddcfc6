/*
 * Background loop that logs a timestamped line, then sleeps for the configured number of
 * milliseconds, until the base class's ShouldStop flag is set.
 */
using System;
using System.Threading;
using SmartAgentCommon;

namespace SmartAgent
{
    public class DummyDaemonExecutor : BaseDaemonExecutor, IDaemonExecutor
    {

        public override void Execute()
        {
            // ShouldStop is checked once per pass, so a stop request takes effect only after the
            // current sleep ends.
            while (!ShouldStop)
            {
                SmartAgentUtils.Instance.WriteLog("Executing Dummy Daemon : " + String.Format("{0:HH:mm:ss}", DateTime.Now), Agent.LogType);
                // Sleep is parsed on every pass. A null or non-numeric value throws here and ends
                // the loop.
                System.Threading.Thread.Sleep(int.Parse(Sleep));
            }
            Console.WriteLine("Dummy Daemon Stopped!");
        } 

        private string sleep;
        public string Sleep
        {
            get { return sleep; }
            set { sleep = value; }
        }
    }

}
