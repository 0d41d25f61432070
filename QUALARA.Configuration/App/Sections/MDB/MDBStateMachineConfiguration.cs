/*
 * Holds MDB state machine parameters as bytes and ints with fixed defaults, which Set copies
 * across. QuirkFlags is the only property with logic: it forces bit 0x0100 on both when written
 * and when read, so a value obtained from it always has that bit set.
 */
namespace QUALARA.Configuration.App.Sections.MDB
{
    public class MDBStateMachineConfiguration : IConfigurationSection
    {
        public MDBStateMachineConfiguration()
        {
            SetDefault();
        }


        public void SetDefault()
        {
            CountryCode = 6520;
            OptionalFeatures = 0x2A;
            MaxAppTimeout = 70;
            MiscOptions = 0x01;
            MaxReaderLevel = 0x83;
            MinReaderLevel = 0x01;
            ScaleFactor = 0x01;
            DecimalPlaces = 0x02;
            MaxRevalueAmount = 0;
            QuirkFlags = 0x000382;
            AgeVerificationMethods = 128;
        }

        public void Set(MDBStateMachineConfiguration copy)
        {
            CountryCode = copy.CountryCode;
            OptionalFeatures = copy.OptionalFeatures;
            MaxAppTimeout = copy.MaxAppTimeout;
            MiscOptions = copy.MiscOptions;
            MaxReaderLevel = copy.MaxReaderLevel;
            MinReaderLevel = copy.MinReaderLevel;
            ScaleFactor = copy.ScaleFactor;
            DecimalPlaces = copy.DecimalPlaces;
            MaxRevalueAmount = copy.MaxRevalueAmount;
            QuirkFlags = copy.QuirkFlags;
            AgeVerificationMethods = copy.AgeVerificationMethods;
        }


        public ushort CountryCode { get; set; }

        public int OptionalFeatures { get; set; }

        public byte MaxAppTimeout { get; set; }

        public byte MiscOptions { get; set; }

        public byte MaxReaderLevel { get; set; }

        public byte MinReaderLevel { get; set; }

        public byte ScaleFactor { get; set; }

        public byte DecimalPlaces { get; set; }

        public int MaxRevalueAmount { get; set; }

        /// <summary>
        /// Example: setting 0 stores 0x0100 and reads back 0x0100, while the default 0x0382 already
        /// has the bit and is stored unchanged. Because the getter also ORs the bit in, a backing
        /// value that was never assigned still reads with it. Set copies through this setter, so
        /// the copied value keeps the bit as well.
        /// </summary>
        public int QuirkFlags
        {
            get { return _quirkFlags | 0x0100; }
            set { _quirkFlags = value | 0x0100; }
        }
        private int _quirkFlags { get; set; }

        public byte AgeVerificationMethods { get; set; }



    }
}
