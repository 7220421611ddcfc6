using System.Collections.Generic;

namespace SmartAgent
{
    /// <summary>
    /// A daemon of Daemons.xml: the class to run, whether it is active, and the parameters set on it.
    /// </summary>
    public class Daemon
    {
        public string Clazz { get; set; }

        public bool Active { get; set; }

        public Dictionary<string, string> Parameters { get; } = new Dictionary<string, string>();
    }
}
