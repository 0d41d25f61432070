/*
 * Holds a display timeout, a byte from 0 to 255, and an image path that is empty by default. The
 * constructor applies SetDefault, and Set copies both values from another instance.
 */
namespace QUALARA.Configuration.App.Sections.ZVT
{
    public class DisplayImageConfiguration : IConfigurationSection
    {
        public DisplayImageConfiguration()
        {
            SetDefault();
        }


        public byte DisplayTimeout { get; set; }
        public string ImagePath { get; set; }


        public void SetDefault()
        {
            DisplayTimeout = 15;
            ImagePath = "";
        }

        public void Set(DisplayImageConfiguration copy)
        {
            DisplayTimeout = copy.DisplayTimeout;
            ImagePath = copy.ImagePath;
        }
    }
}
