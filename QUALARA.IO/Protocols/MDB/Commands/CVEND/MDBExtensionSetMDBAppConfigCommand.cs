/*
 * Serializes an MDBApplicationConfiguration into an 18-byte set-config frame. The frame starts
 * with a five-byte header ending in section selector 02, followed by print settings, a 32-bit
 * dummy credit, a feature bitmap, a payment code page, a 16-bit vend request timeout, a booking
 * flag, a display code page and a second bitmap. The configuration object is captured at
 * construction and read only inside ToByteArray, which builds the buffer first and then writes a
 * trace of the same values. GetTrace therefore carries field lines only after a ToByteArray call.
 * Multi-byte numbers go out most significant byte first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using QUALARA.Configuration.App;
using QUALARA.Configuration.App.Sections.MDB;
using QUALARA.IO.Protocols.MDB.Commands.RequestResponse;
using QUALARA.IO.Protocols.ZVT.Commands;

namespace QUALARA.IO.Protocols.MDB.Commands.CVEND
{
    public class MDBExtensionSetMDBAppConfigCommand : IMDBCommand
    {
        private static readonly byte Tag = (byte)0x07;
        private QUALARA.Configuration.App.Sections.MDB.MDBConfiguration _mdbConfig;
        private StringBuilder _trace;

        /// <summary>
        /// This object is read on each ToByteArray call, so edits to it between calls change the
        /// next frame.
        /// </summary>
        private QUALARA.Configuration.App.Sections.MDB.MDBApplicationConfiguration _mdbAppConfig;

        public MDBExtensionSetMDBAppConfigCommand(QUALARA.Configuration.App.Sections.MDB.MDBApplicationConfiguration mdbAppConfig)
        {
            _mdbConfig = AppConfig.getInstance().MDBConfiguration;
            _mdbAppConfig = mdbAppConfig;
            _trace = new StringBuilder();
        }

        /// <summary>
        /// Returns a header line with the tag in hex, followed by whatever the last ToByteArray
        /// call recorded.
        /// </summary>
        public string GetTrace()
        {
            StringBuilder trace = new StringBuilder();
            trace.Append(GetTag().ToString("X2")).Append(" EXPANSION - Diagnostics (Extended Functions)\n");
            trace.Append(_trace);
            return trace.ToString();
        }

        public byte GetTag()
        {
            return Tag;
        }

        public byte[] ToByteArray()
        {
            // Cleared first so a second call does not append a second copy of the trace.
            _trace.Clear();
            List<byte> buffer = new List<byte>();

            _trace.Append("Cashless Address: " + _mdbConfig.CashlessAddress.ToString("X2") + "\n");
            // The cashless address comes from the application-wide configuration and is OR-ed with
            // tag 0x07; an address of 0x10 gives 0x17.
            buffer.Add((byte)(_mdbConfig.CashlessAddress | GetTag()));
            _trace.Append("FF: ").Append("Diagnostics\n");
            buffer.Add((byte)0xFF);
            _trace.Append("A144: ").Append("Set MDB Config\n");
            buffer.Add((byte)0xA1);
            buffer.Add((byte)0x44);

            _trace.Append("02: ").Append("Application Config\n");
            // Selector 02 picks the application section of Set MDB Config; the low-level and state
            // machine commands use 00 and 01 after the same A144 header.
            buffer.Add((byte)0x02);

            buffer.Add(_mdbAppConfig.PrintMode);
            buffer.Add(_mdbAppConfig.PrinterWidth);
            // DummyCredit goes out big-endian in four bytes, so 0x00001388 becomes 00 00 13 88.
            buffer.Add((byte)((_mdbAppConfig.DummyCredit >> 24) & 0xFF));
            buffer.Add((byte)((_mdbAppConfig.DummyCredit >> 16) & 0xFF));
            buffer.Add((byte)((_mdbAppConfig.DummyCredit >> 8) & 0xFF));
            buffer.Add((byte)(_mdbAppConfig.DummyCredit & 0xFF));
            // Bits 0 to 3 hold the four switches. Bits 4 and 5 encode the detect-and-authorize
            // mode (Auto 00, On bit 4, Off bit 5), and bits 6 and 7 encode the MSAM mode (on
            // demand 00, at start bit 6, none bit 7, external both). Each mode matches at most one
            // term, so adding acts as OR. Example: both beeps on, detect On and MSAM external give
            // 0x01 + 0x04 + 0x10 + 0xC0 = 0xD5. A mode value that matches none of the listed
            // members leaves its bits at 0.
            byte vAppConfigBitmap1 = (byte)(
                    (_mdbAppConfig.CardRequestBeep ? (1 << 0) : 0) +
                    (_mdbAppConfig.DisplayRequests ? (1 << 1) : 0) +
                    (_mdbAppConfig.ConfirmationBeep ? (1 << 2) : 0) +
                    (_mdbAppConfig.SendSalesItemDataInBmp60 ? (1 << 3) : 0) +
                    (_mdbAppConfig.DetectAndAuthorizeMode == DetectAndAuthorizeMode.Auto ? (0 << 4) | (0 << 5) : 0) +
                    (_mdbAppConfig.DetectAndAuthorizeMode == DetectAndAuthorizeMode.On ? (1 << 4) | (0 << 5) : 0) +
                    (_mdbAppConfig.DetectAndAuthorizeMode == DetectAndAuthorizeMode.Off ? (0 << 4) | (1 << 5) : 0) +
                    (_mdbAppConfig.MsamActivationMode == MsamActivationMode.ActivationAtStart ? (1 << 6) | (0 << 7) : 0) +
                    (_mdbAppConfig.MsamActivationMode == MsamActivationMode.NoMsamActivation ? (0 << 6) | (1 << 7) : 0) +
                    (_mdbAppConfig.MsamActivationMode == MsamActivationMode.ActivationExternal ? (1 << 6) | (1 << 7) : 0) +
                    (_mdbAppConfig.MsamActivationMode == MsamActivationMode.ActivationOnDemand ? (0 << 6) | (0 << 7) : 0)
                );
            buffer.Add(vAppConfigBitmap1);

            // Any Encoding string not listed below, including null or a different letter case,
            // falls back to 0x01, the same code as ISO-8859-1, because == on strings is an exact,
            // case-sensitive comparison.
            byte codepage = 0x01;
            if (_mdbAppConfig.Encoding == "ISO-8859-1")
            {
                codepage = 0x01;
            }
            else if (_mdbAppConfig.Encoding == "ISO-8859-2")
            {
                codepage = 0x02;
            }
            else if (_mdbAppConfig.Encoding == "ISO-8859-16")
            {
                codepage = 0x10;
            }
            else if (_mdbAppConfig.Encoding == "Windows-1252")
            {
                codepage = 0x20;
            }
            else if (_mdbAppConfig.Encoding == "UTF-8")
            {
                codepage = 0xFE;
            }
            else if (_mdbAppConfig.Encoding == "CP437")
            {
                codepage = 0xFF;
            }
            buffer.Add(codepage);

            // Only the low 16 bits of the timeout are sent, high byte first, so 300 becomes 01 2C.
            buffer.Add((byte)((_mdbAppConfig.VendRequestTimeout >> 8) & 0xFF));
            buffer.Add((byte)(_mdbAppConfig.VendRequestTimeout & 0xFF));

            // One byte: 01 for true, 00 for false.
            if (_mdbAppConfig.AlwaysBookAfterDetectAndAuthorize)
            {
                buffer.Add(0x01);
            }
            else
            {
                buffer.Add(0x00);
            }

            // Same matching as the payment code page, with HD44780 and AUTOMATIC added; an
            // unlisted DisplayEncoding also falls back to 0x01.
            byte displayCodepage = 0x01;
            if (_mdbAppConfig.DisplayEncoding == "ISO-8859-1")
            {
                displayCodepage = 0x01;
            }
            else if (_mdbAppConfig.DisplayEncoding == "ISO-8859-2")
            {
                displayCodepage = 0x02;
            }
            else if (_mdbAppConfig.DisplayEncoding == "ISO-8859-16")
            {
                displayCodepage = 0x10;
            }
            else if (_mdbAppConfig.DisplayEncoding == "Windows-1252")
            {
                displayCodepage = 0x20;
            }
            else if (_mdbAppConfig.DisplayEncoding == "HD44780")
            {
                displayCodepage = 0x30;
            }
            else if (_mdbAppConfig.DisplayEncoding == "AUTOMATIC")
            {
                displayCodepage = 0xF0;
            }
            else if (_mdbAppConfig.DisplayEncoding == "CP437")
            {
                displayCodepage = 0xFF;
            }
            buffer.Add(displayCodepage);

            // Bits 0 and 1 carry the separate select mode (Auto 00, On bit 0, Off bit 1), bit 2
            // the terminal ID switch and bit 3 the VMC info switch. Mode Off with VMC info on
            // gives 0x02 + 0x08 = 0x0A.
            byte vAppConfigBitmap2 = (byte)(
                    (_mdbAppConfig.SeparateSelectMode == SeparateSelectMode.Auto ? (0 << 0) | (0 << 1) : 0) +
                    (_mdbAppConfig.SeparateSelectMode == SeparateSelectMode.On ? (1 << 0) | (0 << 1) : 0) +
                    (_mdbAppConfig.SeparateSelectMode == SeparateSelectMode.Off ? (0 << 0) | (1 << 1) : 0) +
                    (_mdbAppConfig.SendTerminalIdInsteadOfDeviceId ? (1 << 2) : 0) +
                    (_mdbAppConfig.SendVmcInfoInBmp60 ? (1 << 3) : 0)
                );
            buffer.Add(vAppConfigBitmap2);

            // The trace is built from the same fields after the buffer is complete, so it
            // describes exactly the bytes returned. Code page lines show the hex code next to the
            // configured name.
            _trace.Append("Print Mode: ").Append(_mdbAppConfig.PrintMode.ToString("X2")).Append("\n");
            _trace.Append("Printer Width: ").Append(_mdbAppConfig.PrinterWidth.ToString("X2")).Append("\n");
            _trace.Append("Dummy Credit: ").Append(_mdbAppConfig.DummyCredit.ToString("X8")).Append("\n");
            _trace.Append("App config bitmap 1: ").Append(vAppConfigBitmap1.ToString("X2")).Append("(");
            if (_mdbAppConfig.CardRequestBeep)
            {
                _trace.Append(" [Sound at payment start]");
            }
            if (_mdbAppConfig.DisplayRequests)
            {
                _trace.Append(" [Display Requests]");
            }
            if (_mdbAppConfig.ConfirmationBeep)
            {
                _trace.Append(" [Sound at read result]");
            }
            if (_mdbAppConfig.SendSalesItemDataInBmp60)
            {
                _trace.Append(" [Send sales item data in bmp]");
            }
            if (_mdbAppConfig.DetectAndAuthorizeMode == DetectAndAuthorizeMode.Auto)
            {
                _trace.Append(" [Detect and authorize auto]");
            }
            if (_mdbAppConfig.DetectAndAuthorizeMode == DetectAndAuthorizeMode.Off)
            {
                _trace.Append(" [Detect and authorize off]");
            }
            if (_mdbAppConfig.DetectAndAuthorizeMode == DetectAndAuthorizeMode.On)
            {
                _trace.Append(" [Detect and authorize on]");
            }
            if (_mdbAppConfig.MsamActivationMode == MsamActivationMode.ActivationAtStart)
            {
                _trace.Append(" [MSAM: activation at start]");
            }
            if (_mdbAppConfig.MsamActivationMode == MsamActivationMode.NoMsamActivation)
            {
                _trace.Append(" [MSAM: no msam activation]");
            }
            if (_mdbAppConfig.MsamActivationMode == MsamActivationMode.ActivationExternal)
            {
                _trace.Append(" [MSAM: activation external]");
            }
            if (_mdbAppConfig.MsamActivationMode == MsamActivationMode.ActivationOnDemand)
            {
                _trace.Append(" [MSAM: activation on demand]");
            }
            _trace.Append(" )\n");
            // For an unlisted name, this line shows 01 next to the unmatched string.
            _trace.Append("Codepage: ").Append(codepage.ToString("X2")).Append("(").Append(_mdbAppConfig.Encoding).Append(")\n");
            _trace.Append("Vend Request Timeout: ").Append(_mdbAppConfig.VendRequestTimeout.ToString()).Append("\n");
            _trace.Append("Always Book After Detect And Authorize: ").Append(_mdbAppConfig.AlwaysBookAfterDetectAndAuthorize.ToString()).Append("\n");
            _trace.Append("Codepage Display: ").Append(displayCodepage.ToString("X2")).Append("(").Append(_mdbAppConfig.DisplayEncoding).Append(")\n");
            _trace.Append("App config bitmap 2: ").Append(vAppConfigBitmap2.ToString("X2")).Append("(");
            if (_mdbAppConfig.SeparateSelectMode == SeparateSelectMode.Auto)
            {
                _trace.Append(" [Separate select mode auto]");
            }
            if (_mdbAppConfig.SeparateSelectMode == SeparateSelectMode.Off)
            {
                _trace.Append(" [Separate select mode off]");
            }
            if (_mdbAppConfig.SeparateSelectMode == SeparateSelectMode.On)
            {
                _trace.Append(" [Separate select mode on]");
            }
            if (_mdbAppConfig.SendTerminalIdInsteadOfDeviceId)
            {
                _trace.Append(" [Send Terminal ID instead of Device ID]");
            }
            if (_mdbAppConfig.SendVmcInfoInBmp60)
            {
                _trace.Append(" [Send VMC info in bmp]");
            }

            // Nothing else is appended, so the returned array is always 18 bytes long.
            return buffer.ToArray();
        }

        public bool IsWaitForSent()
        {
            return true;
        }

        /// <summary>
        /// Names MDBDiagnosticResponse as the reply type expected for this frame.
        /// </summary>
        public Type IsWaitForResponse()
        {
            return typeof(MDBDiagnosticResponse);
        }

        /// <summary>
        /// This class never reads or sets this property.
        /// </summary>
        public IMDBRequestResponse MDBResponse { get; set; }
    }
}
