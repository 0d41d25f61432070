/*
 * Mirrors most InitTse inputs as strings instead of byte arrays and a long date. The credentials
 * and device path default to empty strings, while ClientId and ActivationDate stay null unless
 * assigned. AllowChanges is an extra flag with no InitTse counterpart.
 */
namespace PrisaLor.Containers
{
    public class InitTseWrapper
    {
        public string AdminPin { get; set; } = string.Empty;
        public string AdminPuk { get; set; } = string.Empty;
        public string TimeAdminPin { get; set; } = string.Empty;
        public string TimeAdminPuk { get; set; } = string.Empty;
        public string DevicePath { get; set; } = string.Empty;
        public bool AllowChanges { get; set; }
        public string ClientId { get; set; }
        public bool SwissbitTse { get; set; }
        public string ActivationDate { get; set; }
    }
}
