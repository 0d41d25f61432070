/*
 * Decodes the state-machine section of the MDB configuration from a diagnostic reply. Parse
 * accepts frames longer than six bytes that start with FF, carry command A1 43 and have section
 * byte 1 at offset 5, and returns null for anything else. After a zero result code in bytes 3 and
 * 4, the constructor reads fixed positions into MDBStateMachineConfig: a two-byte country code,
 * four-byte optional features, six single-byte settings, a four-byte maximum revalue amount,
 * four-byte quirk flags and an age-verification byte. Fields the frame is too short for keep the
 * values set by SetDefault, and so do all fields when the result code is non-zero. Each decoded
 * value is written to the trace.
 */
using QUALARA.Configuration.App.Sections.MDB;
using System;
using System.Text;

namespace QUALARA.IO.Protocols.MDB.Commands.RequestResponse.CVEND
{
    public class MDBExtensionReadMDBStatemachineConfigResponse : MDBDiagnosticResponse
    {
        #region Parse

        private static readonly byte Tag = 0xFF;

        private StringBuilder _trace;

        public static MDBExtensionReadMDBStatemachineConfigResponse Parse(byte[] response)
        {
            // Section byte 1 at offset 5 picks this parser over the low-level (0) and application
            // (2) parsers for the same A1 43 command.
            if (response.Length > 6 && response[0] == Tag
                && response[1] == 0xA1 && response[2] == 0x43
                && response[5] == 1)
                return new MDBExtensionReadMDBStatemachineConfigResponse(response);

            return null;
        }

        #endregion

        #region Implementation of MDBDiagnosticResponse

        public override string GetTrace()
        {
            return _trace.ToString();
        }

        public override byte GetTag()
        {
            return Tag;
        }

        #endregion

        public MDBStateMachineConfiguration MDBStateMachineConfig { get; private set; }

        private MDBExtensionReadMDBStatemachineConfigResponse(byte[] response)
        {
            MDBStateMachineConfig = new MDBStateMachineConfiguration();
            MDBStateMachineConfig.SetDefault();

            _trace = new StringBuilder();
            _trace.Append(GetTag().ToString("X2")).Append(" Diagnostic Response\n");
            _trace.Append(response[1].ToString("X2")).Append(": Command Class\n");
            _trace.Append(response[2].ToString("X2")).Append(": Command Code - Read MDB Config\n");
            // Bytes 3 and 4 are taken high byte first, so 01 02 gives 0x0102; only 00 00 lets
            // decoding go on.
            ErrorCode = (ushort)((response[3] << 8) | response[4]);
            _trace.Append(ErrorCode.ToString("X2"));
            if (ErrorCode == 0)
            {
                _trace.Append(": Result Code(succesfull)\n");
            }
            else
            {
                _trace.Append(": Result Code(failed)\n");
            }

            _trace.Append("01: ").Append("Statemachine Config\n");
            if (ErrorCode != 0)
                return;

            // The country code is big-endian at offsets 6 and 7; for example, 03 D2 gives 0x03D2.
            if (response.Length > 7)
            {
                MDBStateMachineConfig.CountryCode = (ushort)((response[6] << 8) | response[7]);
                _trace.Append(MDBStateMachineConfig.CountryCode.ToString("X4")).Append(": Country Code\n");
            }

            // The layout is: features 8–11, max app timeout 12, misc options 13, max reader level
            // 14, min reader level 15, scale factor 16, decimal places 17, revalue amount 18–21,
            // quirk flags 22–25 and age verification 26. A frame of 27 bytes fills every field.
            if (response.Length > 11)
            {
                MDBStateMachineConfig.OptionalFeatures =
                    (response[8] << 24) |
                    (response[9] << 16) |
                    (response[10] << 8) |
                    (response[11]);
                _trace.Append(MDBStateMachineConfig.OptionalFeatures.ToString("X8")).Append(": Optional Features\n");
            }

            if (response.Length > 12)
            {
                MDBStateMachineConfig.MaxAppTimeout = response[12];
                _trace.Append(MDBStateMachineConfig.MaxAppTimeout.ToString("X2")).Append(": Max App Timeout\n");
            }

            if (response.Length > 13)
            {
                MDBStateMachineConfig.MiscOptions = response[13];
                _trace.Append(MDBStateMachineConfig.MiscOptions.ToString("X2")).Append(": Misc Options\n");
            }

            if (response.Length > 14)
            {
                MDBStateMachineConfig.MaxReaderLevel = response[14];
                _trace.Append(MDBStateMachineConfig.MaxReaderLevel.ToString("X2")).Append(": Max Reader Level\n");
            }

            if (response.Length > 15)
            {
                MDBStateMachineConfig.MinReaderLevel = response[15];
                _trace.Append(MDBStateMachineConfig.MinReaderLevel.ToString("X2")).Append(": Min Reader Level\n");
            }

            if (response.Length > 16)
            {
                MDBStateMachineConfig.ScaleFactor = response[16];
                _trace.Append(MDBStateMachineConfig.ScaleFactor.ToString("X2")).Append(": Scale Factor\n");
            }

            if (response.Length > 17)
            {
                MDBStateMachineConfig.DecimalPlaces = response[17];
                _trace.Append(MDBStateMachineConfig.DecimalPlaces.ToString("X2")).Append(": Decimal Places\n");
            }

            // Like the other four-byte fields, this one is big-endian, and a first byte of 0x80 or
            // more gives a negative int.
            if (response.Length > 21)
            {
                MDBStateMachineConfig.MaxRevalueAmount =
                    (response[18] << 24) |
                    (response[19] << 16) |
                    (response[20] << 8) |
                    (response[21]);
                _trace.Append(MDBStateMachineConfig.MaxRevalueAmount.ToString("X8")).Append(": Max Revalue Amount\n");
            }

            if (response.Length > 25)
            {
                MDBStateMachineConfig.QuirkFlags =
                    (response[22] << 24) |
                    (response[23] << 16) |
                    (response[24] << 8) |
                    (response[25]);
                _trace.Append(MDBStateMachineConfig.QuirkFlags.ToString("X8")).Append(": Quirk Flags\n");
            }

            if (response.Length > 26)
            {
                MDBStateMachineConfig.AgeVerificationMethods = response[26];
                _trace.Append(MDBStateMachineConfig.AgeVerificationMethods.ToString("X2")).Append(": Age Verification Methods\n");
            }
        }
    }
}
