/*
 * Gathers the ZVT settings: nineteen nested section objects, the active connection kind, an
 * encoding, a password, a currency, terminal bytes, four timeouts and a one-byte signalisation
 * bitmap. The constructor creates every nested section and then calls SetDefault, which resets
 * each section and then the fields of this class. Set copies another instance into the sections
 * this one already owns and gives this instance fresh copies of the password, currency and bitmap
 * arrays. IsSignalizationEnabled and SetTransactionSignalization read and write single bits of the
 * first bitmap byte, where a set bit switches that signal off.
 */
using System.Collections.Generic;
using QUALARA.Configuration.App.Sections.MDB;

namespace QUALARA.Configuration.App.Sections.ZVT
{
    public class ZVTConfiguration : IConfigurationSection
    {
        /// <summary>
        /// Every nested section must exist before the SetDefault call at the end, because
        /// SetDefault calls SetDefault on each one. A section added later needs a line here as well
        /// as in SetDefault and Set.
        /// </summary>
        public ZVTConfiguration()
        {
            TCPConfiguration = new TCPConfiguration();
            ComConfiguration = new ComConfiguration();
            ZVTLogInConfiguration = new ZVTLogInConfiguration();
            HostConfiguration = new HostConfiguration();
            NetworkConfiguration = new NetworkConfiguration();
            ZvtLogConfiguration = new LogConfiguration();
            PowerManagerConfiguration = new PowerManagerConfiguration();
            MDBTerminalConfiguration = new MDBTerminalConfiguration();
            CommandEditorConfiguration = new CommandEditorConfiguration();
            ScreensaverConfiguration = new ScreensaverConfiguration();
            DisplayTextConfiguration = new DisplayTextConfiguration();
            // A second, separate DisplayTextConfiguration instance, so the plain text settings and
            // the function-key text settings can hold different values.
            DisplayTextWithFuncKeyConfiguration = new DisplayTextConfiguration();
            DisplayImageConfiguration = new DisplayImageConfiguration();
            DisplayNumericalInputConfiguration = new DisplayNumericalInputConfiguration();
            PrinterConfiguration = new PrinterConfiguration();
            AutoReconciliationConfiguration = new AutoReconciliationConfiguration();
            GPIOConfiguration = new GPIOConfiguration();
            ModemConfiguration = new ModemConfiguration();
            ReadFileConfiguration = new ReadFileConfiguration();

            SetDefault();
        }

        public TCPConfiguration TCPConfiguration { get; set; }

        public ComConfiguration ComConfiguration { get; set; }

        public ZVTLogInConfiguration ZVTLogInConfiguration { get; set; }

        /// <summary>
        /// Its values come from AppConfig.Connection. SetDefault picks TCP, and Set copies the
        /// value as it stands.
        /// </summary>
        public AppConfig.Connection ActiveConnection { get; set; }
     
        public HostConfiguration HostConfiguration { get; set; }

        public NetworkConfiguration NetworkConfiguration { get; set; }

        public LogConfiguration ZvtLogConfiguration { get; set; }

        public PowerManagerConfiguration PowerManagerConfiguration { get; set; }

        public MDBTerminalConfiguration MDBTerminalConfiguration { get; set; }

        public CommandEditorConfiguration CommandEditorConfiguration { get; set; }

        public ScreensaverConfiguration ScreensaverConfiguration { get; set; }

        public DisplayTextConfiguration DisplayTextConfiguration { get; set; }

        public DisplayTextConfiguration DisplayTextWithFuncKeyConfiguration { get; set; }

        public DisplayImageConfiguration DisplayImageConfiguration { get; set; }

        public DisplayNumericalInputConfiguration DisplayNumericalInputConfiguration { get; set; }

        public PrinterConfiguration PrinterConfiguration { get; set; }

        public AutoReconciliationConfiguration AutoReconciliationConfiguration { get; set; }

        public GPIOConfiguration GPIOConfiguration { get; set; }

        public ModemConfiguration ModemConfiguration { get; set; }

        public ReadFileConfiguration ReadFileConfiguration { get; set; }
        // Encoding
        public string Encoding { get; set; }
      
        /// <summary>
        /// Set gives this instance its own copy of these bytes. When the source is null, Set falls
        /// back to the value SetDefault writes.
        /// </summary>
        public byte[] ZVTPassword { get; set; }

        /// <summary>
        /// Two raw bytes, not a number. Like ZVTPassword, Set copies them into a new array and uses
        /// the same two default bytes when the source is null.
        /// </summary>
        public byte[] Currency { get; set; }

        public byte PaymentType { get; set; }

        /// <summary>
        /// 25 => Operator side integrated Fiscal register print server
        /// </summary>
        public byte TerminalType { get; set; }
       
        /// <summary>
        /// issue of goods for evaluation
        /// </summary>
        public bool IssueOfGoods { get; set; }

        public bool IsTraceActive { get; set; }

        /// <summary>
        /// Response timeout in ms
        /// </summary>
        public int T1TimeoutMs { get; set; }
        /// <summary>
        /// T2 and T3 have no summary. SetDefault gives T1 2000, T2 and T3 5000 each, and T4 180000,
        /// which is three minutes.
        /// </summary>
        public int T2TimeoutMs { get; set; }
        public int T3TimeoutMs { get; set; }
        /// <summary>
        /// Timeout for user cancelation in ms
        /// </summary>
        public int T4TimeoutMs { get; set; }

        /// <summary>
        /// Criteria for the PT to use “Status-Information” (06 0F)
        /// </summary>
        public bool AskForEMVMessageControl { get; set; }

        /// <summary>
        /// ZVT-Display brightness in %
        /// </summary>
        public byte DisplayBrightness { get; set; }

        public bool IsPartialApprovalAllowed { get; set; }
        
        /// <summary>
        /// The signalisation methods only read or write element 0. SetDefault makes the bitmap a
        /// single zero byte, so every signal reports enabled.
        /// </summary>
        public byte[] TransactionSignalizationBitmap { get; set; }

        /// <summary>
        /// Each member maps to one bit of byte 0, from 0x80 for the first member down to 0x02 for
        /// the last, and no member uses 0x01. The DISABLE_ names describe what a set bit does.
        /// </summary>
        public enum TransactionSignalizationType
        {
            DISABLE_CONNECTION_SIGNALISATION = 0,
            DISABLE_RECEIVE_SIGNALISATION,
            DISABLE_COMMUNICATION_ERROR_SIGNALISATION,
            DISABLE_OTHER_ERRORS_SIGNALISATION,
            DISABLE_ERROR_BEEP,
            DISABLE_ISSUE_OF_GOODS_TEXT,
            DISABLE_MODEM_SIGNAL_STRENGTH
        }

        /// <summary>
        /// Returns true when the bit for type is clear. For example, if byte 0 is 0x88, the
        /// connection and error-beep signals return false and the other five return true.
        /// </summary>
        public bool IsSignalizationEnabled(TransactionSignalizationType type)
        {
            if (TransactionSignalizationBitmap != null && TransactionSignalizationBitmap.Length > 0)
            {
                switch (type)
                {
                    case TransactionSignalizationType.DISABLE_CONNECTION_SIGNALISATION:
                        return (TransactionSignalizationBitmap[0] & 0x80) == 0;
                    case TransactionSignalizationType.DISABLE_RECEIVE_SIGNALISATION:
                        return (TransactionSignalizationBitmap[0] & 0x40) == 0;
                    case TransactionSignalizationType.DISABLE_COMMUNICATION_ERROR_SIGNALISATION:
                        return (TransactionSignalizationBitmap[0] & 0x20) == 0;
                    case TransactionSignalizationType.DISABLE_OTHER_ERRORS_SIGNALISATION:
                        return (TransactionSignalizationBitmap[0] & 0x10) == 0;
                    case TransactionSignalizationType.DISABLE_ERROR_BEEP:
                        return (TransactionSignalizationBitmap[0] & 0x08) == 0;
                    case TransactionSignalizationType.DISABLE_ISSUE_OF_GOODS_TEXT:
                        return (TransactionSignalizationBitmap[0] & 0x04) == 0;
                    case TransactionSignalizationType.DISABLE_MODEM_SIGNAL_STRENGTH:
                        return (TransactionSignalizationBitmap[0] & 0x02) == 0;
                }
            }
            // This line is reached for a null or empty bitmap and for any type not listed in the
            // switch, such as a cast integer 7. In those cases a signal reads as disabled.
            return false;
        }

        /// <summary>
        /// Passing false for enable sets the bit, and passing true clears it with the inverted
        /// mask; for example, clearing 0x80 ANDs with 0x7F. Starting from 0x00, disabling the
        /// receive and modem-signal-strength signals gives 0x42. With a null or empty bitmap the
        /// call returns without change, whereas IsSignalizationEnabled then reports false. An
        /// unknown type leaves the byte as it was.
        /// </summary>
        public void SetTransactionSignalization(TransactionSignalizationType type, bool enable)
        {
            if (TransactionSignalizationBitmap == null || TransactionSignalizationBitmap.Length == 0)
            {
                return;
            }
            switch (type)
            {
                case TransactionSignalizationType.DISABLE_CONNECTION_SIGNALISATION:
                    if (!enable)
                    {
                        TransactionSignalizationBitmap[0] |= 0x80;
                    }
                    else
                    {
                        TransactionSignalizationBitmap[0] &= 0x7F;
                    }
                    break;
                case TransactionSignalizationType.DISABLE_RECEIVE_SIGNALISATION:
                    if (!enable)
                    {
                        TransactionSignalizationBitmap[0] |= 0x40;
                    }
                    else
                    {
                        TransactionSignalizationBitmap[0] &= 0xBF;
                    }
                    break;
                case TransactionSignalizationType.DISABLE_COMMUNICATION_ERROR_SIGNALISATION:
                    if (!enable)
                    {
                        TransactionSignalizationBitmap[0] |= 0x20;
                    }
                    else
                    {
                        TransactionSignalizationBitmap[0] &= 0xDF;
                    }
                    break;
                case TransactionSignalizationType.DISABLE_OTHER_ERRORS_SIGNALISATION:
                    if (!enable)
                    {
                        TransactionSignalizationBitmap[0] |= 0x10;
                    }
                    else
                    {
                        TransactionSignalizationBitmap[0] &= 0xEF;
                    }
                    break;
                case TransactionSignalizationType.DISABLE_ERROR_BEEP:
                    if (!enable)
                    {
                        TransactionSignalizationBitmap[0] |= 0x08;
                    }
                    else
                    {
                        TransactionSignalizationBitmap[0] &= 0xF7;
                    }
                    break;
                case TransactionSignalizationType.DISABLE_ISSUE_OF_GOODS_TEXT:
                    if (!enable)
                    {
                        TransactionSignalizationBitmap[0] |= 0x04;
                    }
                    else
                    {
                        TransactionSignalizationBitmap[0] &= 0xFB;
                    }
                    break;
                case TransactionSignalizationType.DISABLE_MODEM_SIGNAL_STRENGTH:
                    if (!enable)
                    {
                        TransactionSignalizationBitmap[0] |= 0x02;
                    }
                    else
                    {
                        TransactionSignalizationBitmap[0] &= 0xFD;
                    }
                    break;
            }
        }

        /// <summary>
        /// Builds a new list of five encoding names on each call, so a caller may change it freely.
        /// The default Encoding, ISO-8859-1, is the first entry. Encoding itself isn't checked
        /// against this list here.
        /// </summary>
        public List<string> GetSupportedEncodings()
        {
            List<string> encodings = new List<string>();
            encodings.Add("ISO-8859-1");
            encodings.Add("ISO-8859-2");
            encodings.Add("Windows-1252");
            encodings.Add("UTF-8");
            encodings.Add("CP437");

            return encodings;
        }

        /// <summary>
        /// Resets the nested sections first and then this class's own fields. Each array is a new
        /// instance, so the defaults never share a buffer with another object.
        /// </summary>
        public void SetDefault()
        {
            TCPConfiguration.SetDefault();
            ComConfiguration.SetDefault();
            ZVTLogInConfiguration.SetDefault();
            HostConfiguration.SetDefault();
            NetworkConfiguration.SetDefault();
            ZvtLogConfiguration.SetDefault();
            PowerManagerConfiguration.SetDefault();
            MDBTerminalConfiguration.SetDefault();
            // The command editor is reset through its ZVT-specific default rather than SetDefault.
            CommandEditorConfiguration.SetDefaultZVT();
            ScreensaverConfiguration.SetDefault();
            DisplayTextConfiguration.SetDefault();
            DisplayTextWithFuncKeyConfiguration.SetDefault();
            DisplayImageConfiguration.SetDefault();
            DisplayNumericalInputConfiguration.SetDefault();
            PrinterConfiguration.SetDefault();
            AutoReconciliationConfiguration.SetDefault();
            GPIOConfiguration.SetDefault();
            ModemConfiguration.SetDefault();
            ReadFileConfiguration.SetDefault();

            ActiveConnection = AppConfig.Connection.TCP;
            Encoding = "ISO-8859-1";
            ZVTPassword = new byte[] { 0, 0, 0 };
            T1TimeoutMs = 2000;
            T2TimeoutMs = 5000;
            T3TimeoutMs = 5000;
            T4TimeoutMs = 180000;
            IsTraceActive = false;
            Currency = new byte[2] { 9, 120 };
            PaymentType = 0x44;
            TerminalType = 25;
            IssueOfGoods = false;
            AskForEMVMessageControl = false;
            DisplayBrightness = 50;
            IsPartialApprovalAllowed = false;
            // A single zero byte, so no signal is disabled.
            TransactionSignalizationBitmap = new byte[1];
        }

        /// <summary>
        /// Copies into the nested objects this instance already holds instead of replacing them, so
        /// outside references to those objects stay valid. Set reads copy directly, so copy must
        /// not be null.
        /// </summary>
        public void Set(ZVTConfiguration copy)
        {
            TCPConfiguration.Set(copy.TCPConfiguration);
            ComConfiguration.Set(copy.ComConfiguration);
            ZVTLogInConfiguration.Set(copy.ZVTLogInConfiguration);
            HostConfiguration.Set(copy.HostConfiguration);
            NetworkConfiguration.Set(copy.NetworkConfiguration);
            ZvtLogConfiguration.Set(copy.ZvtLogConfiguration);
            PowerManagerConfiguration.Set(copy.PowerManagerConfiguration);
            MDBTerminalConfiguration.Set(copy.MDBTerminalConfiguration);
            CommandEditorConfiguration.Set(copy.CommandEditorConfiguration);
            ScreensaverConfiguration.Set(copy.ScreensaverConfiguration);
            DisplayTextConfiguration.Set(copy.DisplayTextConfiguration);
            DisplayTextWithFuncKeyConfiguration.Set(copy.DisplayTextWithFuncKeyConfiguration);
            DisplayImageConfiguration.Set(copy.DisplayImageConfiguration);
            DisplayNumericalInputConfiguration.Set(copy.DisplayNumericalInputConfiguration);
            PrinterConfiguration.Set(copy.PrinterConfiguration);
            AutoReconciliationConfiguration.Set(copy.AutoReconciliationConfiguration);
            GPIOConfiguration.Set(copy.GPIOConfiguration);
            ModemConfiguration.Set(copy.ModemConfiguration);
            ReadFileConfiguration.Set(copy.ReadFileConfiguration);

            ActiveConnection = copy.ActiveConnection;
            // Encoding is copied as given, even if it is not one of the names from
            // GetSupportedEncodings.
            Encoding = copy.Encoding;
            // A new buffer of the source length keeps this password separate from the one in copy.
            // A null source falls back to the value SetDefault writes.
            if ( copy.ZVTPassword != null )
            {
                ZVTPassword = new byte[copy.ZVTPassword.Length];
                System.Array.Copy(copy.ZVTPassword, ZVTPassword, ZVTPassword.Length);
            }
            else
            {
                ZVTPassword = new byte[] { 0, 0, 0 };
            }
            
            T1TimeoutMs = copy.T1TimeoutMs;
            T2TimeoutMs = copy.T2TimeoutMs;
            T3TimeoutMs = copy.T3TimeoutMs;
            T4TimeoutMs = copy.T4TimeoutMs;
            IsTraceActive = copy.IsTraceActive;
            // Follows the same pattern as the password: this instance gets its own buffer, or the
            // two default bytes when the source is null.
            if (copy.Currency != null)
            {
                Currency = new byte[copy.Currency.Length];
                System.Array.Copy(copy.Currency, Currency, Currency.Length);
            }
            else
            {
                Currency = new byte[2] { 9, 120 };
            }

            PaymentType = copy.PaymentType;
            TerminalType = copy.TerminalType;
            IssueOfGoods = copy.IssueOfGoods;
            AskForEMVMessageControl = copy.AskForEMVMessageControl;
            DisplayBrightness = copy.DisplayBrightness;
            IsPartialApprovalAllowed = copy.IsPartialApprovalAllowed;
            // The bitmap is copied the same way. A null source becomes one zero byte, but an empty
            // source stays empty; after that, IsSignalizationEnabled returns false for every type
            // and SetTransactionSignalization does nothing.
            if (copy.TransactionSignalizationBitmap != null)
            {
                TransactionSignalizationBitmap = new byte[copy.TransactionSignalizationBitmap.Length];
                System.Array.Copy(copy.TransactionSignalizationBitmap, TransactionSignalizationBitmap, TransactionSignalizationBitmap.Length);
            }
            else
            {
                TransactionSignalizationBitmap = new byte[1];
            }
        }
    }
}
