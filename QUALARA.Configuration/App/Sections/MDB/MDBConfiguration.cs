/*
 * Holds the top-level MDB settings: scalar values for the serial link, reader, currency, receipt
 * and device identity, plus six nested sections, one of them the MDB terminal section. The
 * constructor creates the nested objects first, because SetDefault and Set call into them rather
 * than replacing them. Set copies the scalars directly and hands each nested section to its own
 * Set, so this object keeps the same nested references. FormatAmountString turns an integer amount
 * in minor units into text using DecimalPlaces and BaseCurrency.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace QUALARA.Configuration.App.Sections.MDB
{
    public class MDBConfiguration : IConfigurationSection
    {
        /// <summary>
        /// The nested objects must exist before SetDefault runs, since it calls a reset method on
        /// each of them. The network, power manager and terminal constructors already apply their
        /// defaults, so this second reset leaves the same values.
        /// </summary>
        public MDBConfiguration()
        {
            NetworkConfiguration = new NetworkConfiguration();
            HostConfiguration = new HostConfiguration();
            PowerManagerConfiguration = new PowerManagerConfiguration();
            MDBTerminalConfiguration = new MDBTerminalConfiguration();
            ModemConfiguration = new ModemConfiguration();
            CommandEditorConfiguration = new CommandEditorConfiguration();


            SetDefault();
        }


        public void SetDefault()
        {
            MDBSerialProtocol = "CcTalkMDB";
            DevicePort = 22;
            // This CashlessAddress is a separate property from
            // MDBLowLevelConfiguration.CashlessAddress inside MDBTerminalConfiguration. Both
            // default to 16, but nothing in these classes keeps them in step.
            CashlessAddress = 16;
            PollIntervalMs = 100;
            ReaderLevelType = ReaderLevelType.Level3Exp;
            BatteryOperatedMode = false;
            DecimalPlaces = 2;
            BaseCurrency = 2424;
            FTL = true;
            Refund = true;
            VendMode = VendModeType.SelectionFirst;
            IsTraceActive = false;
            ReceiptWidth = 30;
            IssueOfGoods = true;
            Encoding = "ISO-8859-1";
            DisplayEncoding = "Windows-1252";
            // Together with MaxPriceValue this spans the full uint range, 0 to 4294967295, by
            // default.
            MinPriceValue = 0x00000000;
            MaxPriceValue = 0xFFFFFFFF;
            AgeVerificationAge = 18;
            ManufacturerCode = "FEI";
            SerialNumber = "12345678";
            ModelNumber = "QUALARA";
            AmountOfRows = 2;
            AmountOfCollumns = 16;

            NetworkConfiguration.SetDefault();
            HostConfiguration.SetDefault();
            PowerManagerConfiguration.SetDefault();
            MDBTerminalConfiguration.SetDefault();
            ModemConfiguration.SetDefault();
            CommandEditorConfiguration.SetDefaultMDB();
        }

        /// <summary>
        /// Copies all 24 scalar properties, then hands each nested section to its own Set. copy
        /// must not be null.
        /// </summary>
        public void Set(MDBConfiguration copy)
        {
            MDBSerialProtocol = copy.MDBSerialProtocol;
            DevicePort = copy.DevicePort;
            CashlessAddress = copy.CashlessAddress;
            PollIntervalMs = copy.PollIntervalMs;
            ReaderLevelType = copy.ReaderLevelType;
            BatteryOperatedMode = copy.BatteryOperatedMode;
            DecimalPlaces = copy.DecimalPlaces;
            BaseCurrency = copy.BaseCurrency;
            FTL = copy.FTL;
            Refund = copy.Refund;
            VendMode = copy.VendMode;
            IsTraceActive = copy.IsTraceActive;
            ReceiptWidth = copy.ReceiptWidth;
            IssueOfGoods = copy.IssueOfGoods;
            Encoding = copy.Encoding;
            DisplayEncoding = copy.DisplayEncoding;
            MinPriceValue = copy.MinPriceValue;
            MaxPriceValue = copy.MaxPriceValue;
            AgeVerificationAge = copy.AgeVerificationAge;
            ManufacturerCode = copy.ManufacturerCode;
            SerialNumber = copy.SerialNumber;
            ModelNumber = copy.ModelNumber;
            AmountOfRows = copy.AmountOfRows;
            AmountOfCollumns = copy.AmountOfCollumns;

            NetworkConfiguration.Set(copy.NetworkConfiguration);
            HostConfiguration.Set(copy.HostConfiguration);
            PowerManagerConfiguration.Set(copy.PowerManagerConfiguration);
            MDBTerminalConfiguration.Set(copy.MDBTerminalConfiguration);
            ModemConfiguration.Set(copy.ModemConfiguration);
            CommandEditorConfiguration.Set(copy.CommandEditorConfiguration);
        }


        public string MDBSerialProtocol { get; set; }

        public int DevicePort { get; set; }

        public byte CashlessAddress { get; set; }

        public int PollIntervalMs { get; set; }

        public ReaderLevelType ReaderLevelType { get; set; }

        public bool BatteryOperatedMode { get; set; }

        public bool FTL { get; set; }

        public bool Refund { get; set; }

        public int DecimalPlaces { get; set; }

        public ushort BaseCurrency { get; set; }

        public VendModeType VendMode { get; set; }

        public bool IsTraceActive { get; set; }

        public int ReceiptWidth { get; set; }

        public bool IssueOfGoods { get; set; }

        public string Encoding { get; set; }

        public string DisplayEncoding { get; set; }

        public uint MinPriceValue { get; set; }

        public uint MaxPriceValue { get; set; }

        public byte AgeVerificationAge { get; set; }

        public string ManufacturerCode { get; set; }

        public string SerialNumber { get; set; }

        public string ModelNumber { get; set; }

        public byte AmountOfRows { get; set; }

        public byte AmountOfCollumns { get; set; }

        public NetworkConfiguration NetworkConfiguration { get; set; }

        public HostConfiguration HostConfiguration { get; set; }

        public PowerManagerConfiguration PowerManagerConfiguration { get; set; }

        public MDBTerminalConfiguration MDBTerminalConfiguration { get; set; }

        public ModemConfiguration ModemConfiguration { get; set; }

        public CommandEditorConfiguration CommandEditorConfiguration { get; set; }


        /// <summary>
        /// Returns a new list of five names on each call. It is shorter than the list in
        /// MDBApplicationConfiguration, which also offers ISO-8859-16 and HD44780.
        /// </summary>
        public List<string> GetSupportedEncodings()
        {
            List<String> suppEncodings = new List<string>();
            suppEncodings.Add("ISO-8859-1");
            suppEncodings.Add("ISO-8859-2");
            suppEncodings.Add("Windows-1252");
            suppEncodings.Add("UTF-8");
            suppEncodings.Add("CP437");
            return suppEncodings;
        }

        /// <summary>
        /// Builds divisor as 10 raised to DecimalPlaces. It then prints the whole units, a comma,
        /// and the remainder zero-padded to DecimalPlaces digits, followed by the text from
        /// Currency.GetCurrencyAsString. Example with DecimalPlaces 2: value 1205 gives divisor
        /// 100, whole part 12 and remainder 5, which d2 formats as 05, so the result is "12,05 "
        /// plus the currency text.
        /// </summary>
        public string FormatAmountString(int value)
        {
            int divisor = 1;
            string s;

            for (int i = 0; i < DecimalPlaces; i++)
                divisor *= 10;

            // When DecimalPlaces is 0 or negative the loop never runs and divisor stays 1. The
            // else branch then prints the value with no fractional part, so 1205 becomes "1205 "
            // plus the currency text.
            if (divisor > 1)
                s = string.Format("{0:g},{1:d" + DecimalPlaces.ToString() + "} {2}",
                                                (uint)(value / divisor), value % divisor,
                                                    Currency.GetCurrencyAsString(BaseCurrency));
            else
                s = string.Format("{0:g} {1}", (uint)value, Currency.GetCurrencyAsString(BaseCurrency));
            return s;
        }


    }
}
