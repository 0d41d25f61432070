/*
 * Holds the settings for a numeric input prompt: timeout, beep tones, two text lines, minimum and
 * maximum input length, auto-confirm and echo mode. The constructor applies SetDefault, and Set
 * copies all eight values. MinLength and MaxLength are independent bytes with no check between
 * them here.
 */
namespace QUALARA.Configuration.App.Sections.ZVT
{
    public class DisplayNumericalInputConfiguration : IConfigurationSection
    {
        public DisplayNumericalInputConfiguration()
        {
            SetDefault();
        }

        public byte DisplayTimeout { get; set; }
        public byte BeepTones { get; set; }
        public string DisplayText1 { get; set; }
        public string DisplayText2 { get; set; }
        public byte MinLength { get; set; }
        public byte MaxLength { get; set; }
        public bool AutoConfirm { get; set; }
        public EchoConfig EchoFlag { get; set; }

        /// <summary>
        /// The members have explicit values, so HIDDEN is 0x00, MASKED 0x01 and VISIBLE 0xff rather
        /// than following declaration order.
        /// </summary>
        public enum EchoConfig
        {
            HIDDEN = 0x00,
            MASKED = 0x01,
            VISIBLE = 0xff
        }


        public void SetDefault()
        {
            DisplayTimeout = 5;
            BeepTones = 0;
            DisplayText1 = "Hello World";
            DisplayText2 = "";
            MinLength = 1;
            MaxLength = 10;
            AutoConfirm = false;
            EchoFlag = EchoConfig.VISIBLE;
        }

        public void Set(DisplayNumericalInputConfiguration copy)
        {
            DisplayTimeout = copy.DisplayTimeout;
            BeepTones = copy.BeepTones;
            DisplayText1 = copy.DisplayText1;
            DisplayText2 = copy.DisplayText2;
            MinLength = copy.MinLength;
            MaxLength = copy.MaxLength;
            AutoConfirm = copy.AutoConfirm;
            EchoFlag = copy.EchoFlag;
        }
    }
}
