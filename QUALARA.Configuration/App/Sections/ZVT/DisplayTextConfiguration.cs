/*
 * Holds a text to display, a display timeout and beep tones, defaulting to timeout 5, no tones and
 * the text Hello World. The constructor applies SetDefault, and Set copies all three values from
 * another instance.
 */
namespace QUALARA.Configuration.App.Sections.ZVT
{
    public class DisplayTextConfiguration : IConfigurationSection
    {
        public DisplayTextConfiguration()
        {
            SetDefault();
        }


        public byte DisplayTimeout { get; set; }
        public byte BeepTones { get; set; }
        public string DisplayText { get; set; }


        public void SetDefault()
        {
            DisplayTimeout = 5;
            BeepTones = 0;
            DisplayText = "Hello World";
        }

        public void Set(DisplayTextConfiguration copy)
        {
            DisplayTimeout = copy.DisplayTimeout;
            BeepTones = copy.BeepTones;
            DisplayText = copy.DisplayText;
        }
    }
}
