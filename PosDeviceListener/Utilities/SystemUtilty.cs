/*
 * Detects Unix-like platforms, including macOS and the older Mono Unix value, from the OS platform
 * id.
 */
using System;

namespace PosDeviceListener.Utilities
{
    public class SystemUtility
    {
        public static bool RunningOnLinux()
        {
            switch (Environment.OSVersion.Platform)
            {
                case PlatformID.Unix:
                case PlatformID.MacOSX:
                case (PlatformID)128: // legacy Mono value for Unix
                    return true;
                default:
                    return false;
            }
        }
    }
}
