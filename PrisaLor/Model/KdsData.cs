/*
 * Carries two integer warning settings, one in seconds, one in minutes.
 */
namespace PrisaLor.Model
{
    public class KdsConfig
    {
        public int WarningSeconds { get; set; }
        public int WarningMinutes { get; set; }
    }
}
