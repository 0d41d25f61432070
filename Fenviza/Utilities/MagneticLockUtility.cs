/*
 * Listens for a magnetic key for about three seconds and returns its key code, or null if none
 * arrives. The code is delivered through a Connected event handler that writes to a shared static
 * field, which the polling loop checks.
 */
using System;
using System.Threading;
using WindowsNative;

namespace Fenviza.Utilities;

public static class MagneticLockUtility
{
    /// <summary>
    /// Written by the event handler and read by the polling loop. It is cleared at the start of
    /// each call.
    /// </summary>
    private static string toReturn;

    public static string GetConnectedKeyValue()
    {
        var wrapper = new MageneticKeyWrapper();
        wrapper.Connected += MagneticWrapper_Connected;
        toReturn = string.Empty;

        // Wait 3 Sec for some connected Magnetic key
        for (var i = 0; string.IsNullOrWhiteSpace(toReturn) && i < 3; ++i)
        {
            // Polls once per second, up to three times, and stops early as soon as a non-blank
            // code has arrived.
            Thread.Sleep(1000);
        }

        wrapper.StopListener();

        // A blank or whitespace-only code counts as no key, so the caller gets null rather than an
        // empty string.
        if (string.IsNullOrWhiteSpace(toReturn))
        {
            return null;
        }

        return toReturn;
    }

    private static void MagneticWrapper_Connected(object sender, EventArgs e)
    {
        toReturn = ((MagneticLockEventArgs)e).KeyCode;
    }
}
