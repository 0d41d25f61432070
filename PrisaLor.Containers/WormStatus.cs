/*
 * Describes storage state with a size, a TAR export size, a public key, lifecycle and self-test
 * flags, and an error text.
 */
namespace PrisaLor.Containers
{
    public class WormStatus
    {
        public uint Size { get; set; }
        public ulong TarExportSize { get; set; }
        public string PublicKey { get; set; } = string.Empty;
        public bool IsInitialized { get; set; }
        public bool IsDecommissioned { get; set; }
        public bool HasValidTime { get; set; }
        public bool PassedSelfTest { get; set; }
        public bool ErsActive { get; set; }
        public string Exception { get; set; }

        /// <summary>
        /// The constructor sets Exception to empty, so, like PublicKey, it is never null on a new
        /// instance; the flags start false and the sizes start at zero.
        /// </summary>
        public WormStatus()
        {
            Exception = string.Empty;
        }
    }
}
