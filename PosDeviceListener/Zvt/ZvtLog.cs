/*
 * Logging type for ZVT; it has no members.
 */
namespace PosDeviceListener.Zvt
{
    public class ZvtLog
    {
        public ZvtLog()
        {
        }
    }
}
