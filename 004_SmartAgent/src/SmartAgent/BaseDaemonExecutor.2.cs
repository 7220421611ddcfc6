using System;
using System.Runtime.CompilerServices;

namespace SmartAgent
{
    public abstract class BaseDaemonExecutor
    {
        public abstract void Execute();

        public Boolean ShouldStop { get; set; }

    }
}
