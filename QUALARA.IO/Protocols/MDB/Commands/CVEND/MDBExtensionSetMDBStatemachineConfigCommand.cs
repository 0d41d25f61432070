/*
 * Serializes an MDBStateMachineConfiguration into a 26-byte set-config frame. After the five-byte
 * header ending in section selector 01 come a 16-bit country code, 32-bit optional features, six
 * single-byte settings, a 32-bit maximum revalue amount, 32-bit quirk flags and one age
 * verification byte. Multi-byte values go out most significant byte first. ToByteArray builds the
 * buffer and then a trace of the same values, which GetTrace returns after a header line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using QUALARA.Configuration.App;
using QUALARA.Configuration.App.Sections.MDB;
using QUALARA.IO.Protocols.MDB.Commands.RequestResponse;

namespace QUALARA.IO.Protocols.MDB.Commands.CVEND
{
    public class MDBExtensionSetMDBStatemachineConfigCommand : IMDBCommand
    {
        private static readonly byte Tag = (byte)0x07;
        private QUALARA.Configuration.App.Sections.MDB.MDBConfiguration _mdbConfig;
        private MDBStateMachineConfiguration _mdbSMConfig;
        private StringBuilder _trace;

        public MDBExtensionSetMDBStatemachineConfigCommand(MDBStateMachineConfiguration mdbSMConfig)
        {
            // The address in the first byte comes from this application-wide configuration, not
            // from the passed state machine configuration.
            _mdbConfig = AppConfig.getInstance().MDBConfiguration;
            _mdbSMConfig = mdbSMConfig;
            _trace = new StringBuilder();
        }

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
            // Cleared first so repeated calls do not pile up trace text.
            _trace.Clear();
            List<byte> buffer = new List<byte>();

            _trace.Append("Cashless Address: " + _mdbConfig.CashlessAddress.ToString("X2") + "\n");
            buffer.Add((byte)(_mdbConfig.CashlessAddress | GetTag()));
            _trace.Append("FF: ").Append("Diagnostics\n");
            buffer.Add((byte)0xFF);
            _trace.Append("A144: ").Append("Set MDB Config\n");
            buffer.Add((byte)0xA1);
            buffer.Add((byte)0x44);

            _trace.Append("01: ").Append("Statemachine Config\n");
            // Selector 01 picks the state machine section of Set MDB Config.
            buffer.Add((byte)0x01);

            // Shift binds tighter than &, so this is (CountryCode >> 8) & 0xFF; 0x1234 goes out as
            // 12 34.
            buffer.Add((byte)(_mdbSMConfig.CountryCode >> 8 & 0xFF));
            buffer.Add((byte)(_mdbSMConfig.CountryCode & 0xFF));
            // Four bytes, high byte first, so 0x00010203 becomes 00 01 02 03.
            buffer.Add((byte)((_mdbSMConfig.OptionalFeatures >> 24) & 0xFF));
            buffer.Add((byte)((_mdbSMConfig.OptionalFeatures >> 16) & 0xFF));
            buffer.Add((byte)((_mdbSMConfig.OptionalFeatures >> 8) & 0xFF));
            buffer.Add((byte)(_mdbSMConfig.OptionalFeatures & 0xFF));
            // These six settings are copied as single bytes in a fixed order: app timeout, misc
            // options, max level, min level, scale factor and decimal places.
            buffer.Add(_mdbSMConfig.MaxAppTimeout);
            buffer.Add(_mdbSMConfig.MiscOptions);
            buffer.Add(_mdbSMConfig.MaxReaderLevel);
            buffer.Add(_mdbSMConfig.MinReaderLevel);
            buffer.Add(_mdbSMConfig.ScaleFactor);
            buffer.Add(_mdbSMConfig.DecimalPlaces);
            buffer.Add((byte)((_mdbSMConfig.MaxRevalueAmount >> 24) & 0xFF));
            buffer.Add((byte)((_mdbSMConfig.MaxRevalueAmount >> 16) & 0xFF));
            buffer.Add((byte)((_mdbSMConfig.MaxRevalueAmount >> 8) & 0xFF));
            buffer.Add((byte)(_mdbSMConfig.MaxRevalueAmount & 0xFF));
            // The order of these blocks defines the byte positions, so moving one shifts every
            // later field.
            buffer.Add((byte)((_mdbSMConfig.QuirkFlags >> 24) & 0xFF));
            buffer.Add((byte)((_mdbSMConfig.QuirkFlags >> 16) & 0xFF));
            buffer.Add((byte)((_mdbSMConfig.QuirkFlags >> 8) & 0xFF));
            buffer.Add((byte)(_mdbSMConfig.QuirkFlags & 0xFF));
            buffer.Add(_mdbSMConfig.AgeVerificationMethods);

            // Trace widths match wire widths: four hex digits for the two-byte code and eight for
            // the four-byte values.
            _trace.Append("Country Code: ").Append(_mdbSMConfig.CountryCode.ToString("X4")).Append("\n");
            _trace.Append("Optional Features: ").Append(_mdbSMConfig.OptionalFeatures.ToString("X8")).Append("\n");
            _trace.Append("Max App Timeout: ").Append(_mdbSMConfig.MaxAppTimeout.ToString("X2")).Append("\n");
            _trace.Append("Misc Options: ").Append(_mdbSMConfig.MiscOptions.ToString("X2")).Append("\n");
            _trace.Append("Max Reader Level: ").Append(_mdbSMConfig.MaxReaderLevel.ToString("X2")).Append("\n");
            _trace.Append("Min Reader Level: ").Append(_mdbSMConfig.MinReaderLevel.ToString("X2")).Append("\n");
            _trace.Append("Scale Factor: ").Append(_mdbSMConfig.ScaleFactor.ToString("X2")).Append("\n");
            _trace.Append("Decimal Places: ").Append(_mdbSMConfig.DecimalPlaces.ToString("X2")).Append("\n");
            _trace.Append("Max Revalue Amount: ").Append(_mdbSMConfig.MaxRevalueAmount.ToString("X8")).Append("\n");
            _trace.Append("Quirk Flags: ").Append(_mdbSMConfig.QuirkFlags.ToString("X8")).Append("\n");
            _trace.Append("Age Verification Methods: ").Append(_mdbSMConfig.AgeVerificationMethods.ToString("X2")).Append("\n");

            // Header 5, country code 2, features 4, six single bytes, revalue 4, quirks 4 and age
            // byte 1 make the frame always 26 bytes.
            return buffer.ToArray();
        }

        public bool IsWaitForSent()
        {
            return true;
        }

        public Type IsWaitForResponse()
        {
            return typeof(MDBDiagnosticResponse);
        }

        public IMDBRequestResponse MDBResponse { get; set; }
    }
}
