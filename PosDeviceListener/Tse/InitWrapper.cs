/*
 * Holds the time and the admin PINs used to initialise a TSE.
 */
namespace PosDeviceListener.Tse
{
    public class InitWrapper
    {
        /// <summary>
        /// Stored in whatever unit the caller chooses.
        /// </summary>
        public long Time { get; set; }

        public byte[] TimeAdminPin { get; set; }
        public byte[] AdminPin { get; set; }
    }
}
