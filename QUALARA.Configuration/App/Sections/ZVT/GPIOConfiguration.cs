using System;

namespace QUALARA.Configuration.App.Sections.ZVT
{
    /// <summary>
    /// Holds the GPIO input and output role for each pin, the two fixed amounts, and the pulse
    /// timing.
    /// </summary>
    public class GPIOConfiguration : IConfigurationSection
    {
        public GPIOConfiguration()
        {
            SetDefault();
        }

        /// <summary>
        /// The total amount for the 1st issue of goods (1st input toggles with impulse, 3rd input to high/low change)
        /// </summary>
        public string Amount1 { get; set; }

        /// <summary>
        /// The total amount for the 2nd issue of goods (2nd input toggles with impulse, 3rd input to low/high change)
        /// </summary>
        public string Amount2 { get; set; }

        /// <summary>
        /// The timeout in seconds, how to long wait for input impulse (approve or reconciliation) afterwards
        /// A value of zero deactivates this feature!! Value will be compared regularly!
        /// If the timeout occurs, an error signal will be shown/set to output
        /// </summary>
        public UInt16 IssueOfGoodsTimeoutSec { get; set; }

        /// <summary>
        /// Values are explicit. Renumbering would change what stored settings mean.
        /// </summary>
        public enum InputType
        {
            /// <summary>
            /// is not used
            /// </summary>
            NOT_USED = 0,
            /// <summary>
            /// activates the shot clock and issues the beverage (optional: pulse on pin 1.4 then pin 2.4)
            /// </summary>
            ISSUE_OF_GOODS_SUCCESS = 1,
            /// <summary>
            /// refund (optional: pulse on Pin 1.5 then Pin 2.5)
            /// </summary>
            ISSUE_OF_GOODS_FAILED = 2,
            /// <summary>
            /// initiates the payment procedure
            /// </summary>
            RECONCILIATION = 3,
            /// <summary>
            /// define issue of goods amount 1
            /// </summary>
            ENABLE_PAYMENT_AMOUNT1 = 4,
            /// <summary>
            /// define issue of goods amount 2
            /// </summary>
            ENABLE_PAYMENT_AMOUNT2 = 5,
            /// <summary>
            /// shows MDB device information
            /// </summary>
            DISPLAY_SHORT_MDB_INFO = 6
        }

        /// <summary>
        /// The GPIO input pin 1.2
        /// </summary>
        public InputType InputType1 { get; set; }

        /// <summary>
        /// The GPIO input pin 1.3
        /// </summary>
        public InputType InputType2 { get; set; }

        /// <summary>
        /// The GPIO input pin 1.3
        /// Also toggles between the 2nd issue of goods ammount and the start for reconciliation
        /// </summary>
        public InputType InputType3 { get; set; }

        /// <summary>
        /// Values are explicit, as in InputType.
        /// </summary>
        public enum OutputType
        {
            /// <summary>
            /// is not used
            /// </summary>
            NOT_USED = 0,
            /// <summary>
            /// shows the approvement status of card. Pin 1.6 is the result for the 1st or the 3rd input and pin 2.6 for the 2nd input
            /// </summary>
            APPROVEMENT_STATUS = 1,
            /// <summary>
            /// shows busy or error occurred until next payment
            /// </summary>
            BUSY_ERROR = 2
        }

        public OutputType OutputType1 { get; set; }
        public OutputType OutputType2 { get; set; }

        /// <summary>
        /// Doesn't need to be user configurable (PC can simulate different durations in both directions)
        /// </summary>
        public UInt32 LowLevelDuration10Ms { get; set; }
        /// <summary>
        /// Doesn't need to be user configurable (PC can simulate different durations in both directions)
        /// </summary>
        public UInt32 HighLevelDuration10Ms { get; set; }
        /// <summary>
        /// Doesn't need to be user configurable (PC can simulate different durations in both directions)
        /// </summary>
        public UInt16 CountOfImpulses { get; set; }

        /// <summary>
        /// Currency (ISO 4217, numeric)
        /// </summary>
        public UInt16 Currency { get; set; }
        /// <summary>
        /// Number of decimals in local currency.
        /// </summary>
        public byte CurrencyExponent { get; set; }

        /// <summary>
        /// The constructor calls this, so a new instance is already populated.
        /// </summary>
        public void SetDefault()
        {
            // Amounts are stored as text with a comma decimal separator. With CurrencyExponent 2,
            // "5,00" has the expected two decimals. Any code that parses these must accept the
            // comma.
            Amount1 = "5,00";
            Amount2 = "7,00";
            InputType1 = InputType.ENABLE_PAYMENT_AMOUNT1;
            InputType2 = InputType.ENABLE_PAYMENT_AMOUNT2;
            InputType3 = InputType.RECONCILIATION;
            OutputType1 = OutputType.APPROVEMENT_STATUS;
            OutputType2 = OutputType.BUSY_ERROR;
            // 200 s. Zero turns the timeout off, as the summary says.
            IssueOfGoodsTimeoutSec = 200;
            // In 10 ms units: 300 means 3 s low, and 0 means no high phase.
            LowLevelDuration10Ms = 300;
            HighLevelDuration10Ms = 0;
            CountOfImpulses = 1;
            Currency = 2424;
            CurrencyExponent = 2;
        }

        /// <summary>
        /// Strings are immutable, so copying their references keeps the instances independent.
        /// </summary>
        public void Set(GPIOConfiguration copy)
        {
            Amount1 = copy.Amount1;
            Amount2 = copy.Amount2;
            InputType1 = copy.InputType1;
            InputType2 = copy.InputType2;
            InputType3 = copy.InputType3;
            OutputType1 = copy.OutputType1;
            OutputType2 = copy.OutputType2;
            IssueOfGoodsTimeoutSec = copy.IssueOfGoodsTimeoutSec;
            LowLevelDuration10Ms = copy.LowLevelDuration10Ms;
            HighLevelDuration10Ms = copy.HighLevelDuration10Ms;
            CountOfImpulses = copy.CountOfImpulses;
            Currency = copy.Currency;
            CurrencyExponent = copy.CurrencyExponent;
        }
    }
}
