using System.IO.Ports;
using PrisaLor.Containers;

namespace PosDeviceListener.Utilities
{
    public static class IoHelper
    {
        /// <summary>
        /// Stoppbits der Kartenterminal-Schnittstelle aus dem EcContainer ("1", "1.5", "2"; sonst 1).
        /// </summary>
        public static StopBits StopBitSetting(EcContainer container)
        {
            switch ((container.StopBits ?? string.Empty).Trim().Replace(',', '.'))
            {
                case "1.5":
                    return StopBits.OnePointFive;
                case "2":
                    return StopBits.Two;
                default:
                    return StopBits.One;
            }
        }
    }
}
