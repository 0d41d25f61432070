/*
 * Holds two screensaver bytes, DisplayTimeout and Mode. The constructor sets them to 5 and 1
 * through SetDefault, and Set copies both one to one.
 */
namespace QUALARA.Configuration.App.Sections.ZVT
{
    public class ScreensaverConfiguration : IConfigurationSection
    {
        public ScreensaverConfiguration()
        {
            SetDefault();
        }

        public byte DisplayTimeout { get; set; }

        public byte Mode { get; set; }

        public void SetDefault()
        {
            DisplayTimeout = 5;
            Mode = 1;
        }

        public void Set(ScreensaverConfiguration copy)
        {
            DisplayTimeout = copy.DisplayTimeout;
            Mode = copy.Mode;
        }
    }
}
