using System;
using System.Threading.Tasks;

namespace PrisaLor.Utility
{
    public static class AsyncHelpers
    {
        /// <summary>
        /// Startet eine längere Arbeit (z. B. Druckaufträge an :8005) im Hintergrund, ohne auf sie zu warten.
        /// </summary>
        public static Task RunBgLong(Func<Task> work)
        {
            return Task.Factory.StartNew(work, TaskCreationOptions.LongRunning).Unwrap();
        }
    }
}
