/*
 * Entry point: creates an Updater and calls its Start with true.
 */
namespace SmartAgentUpdater
{
    internal static class Program
    {
        private static void Main()
        {
            new Updater().Start(true);
        }
    }
}
