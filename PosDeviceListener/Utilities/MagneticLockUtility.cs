/*
 * Waits up to about three seconds for a magnetic key and returns its code. Returns null if no key
 * arrives in that time.
 */
using System;
using System.Threading;
using WindowsNative;

namespace PosDeviceListener.Utilities
{
    public static class MagneticLockUtility
    {
        /// <summary>
        /// Shared between the polling caller and the event handler, so concurrent calls would
        /// overwrite each other's value.
        /// </summary>
        static string? toReturn;

        public static string? GetConnectedKeyValue()
        {            
            MageneticKeyWrapper wrapper = new MageneticKeyWrapper();
            wrapper.Connected += MagneticWrapper_Connected;

            // Cleared before polling so a code left over from an earlier call is not returned.
            toReturn = string.Empty;

            //schleife erstmal wenn magnet entfernt wurde
            for (int i = 0; string.IsNullOrWhiteSpace(toReturn) && i < 3; i++)
                Thread.Sleep(1000);

            // Stops the listener whether or not a key arrived.
            wrapper.StopListener();

            if (!string.IsNullOrWhiteSpace(toReturn))
                return toReturn;

            return null;
        }

        private static void MagneticWrapper_Connected(object? sender, EventArgs e)
        {
            // Runs on the wrapper's thread; the polling loop sees the new value on its next
            // one-second check.
            toReturn = ((MagneticLockEventArgs)e).KeyCode;
        }
    }
}
