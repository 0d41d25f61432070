using System;
using System.Threading.Tasks;

namespace ExpressKasseHandelNet.Utilities
{
    public static class AsyncHelpers
    {
        /// <summary>
        /// Führt eine asynchrone Arbeit synchron aus, ohne den UI-Thread zu blockieren (kein Deadlock am SynchronizationContext)
        /// </summary>
        public static T RunSync<T>(Func<Task<T>> work)
        {
            return Task.Run(work).GetAwaiter().GetResult();
        }
    }
}
