/*
 * Builds the MDB diagnostic frames that step through a cellular configuration session, one frame
 * per step. A ConfigType value picks the step, and an optional data payload carries the setting.
 * ToByteArray writes the cashless address ORed with tag 0x07, the FF diagnostics marker, the
 * two-byte command A1 47, the ConfigType's numeric value and then the raw data bytes. Unlike the
 * power-off frame, this frame has no length byte. GetTrace returns the trace filled during that
 * build, under its tag header. Replies are expected as MDBDiagnosticResponse.
 */
using System;
using System.Collections.Generic;
using System.Text;
using QUALARA.Configuration;
using QUALARA.Configuration.App;
using QUALARA.Log;
using QUALARA.IO.Protocols.MDB.Commands.RequestResponse;

namespace QUALARA.IO.Protocols.MDB.Commands.CVEND
{
    public class MDBExtensionChangeCellularConfigCommand : IMDBCommand
    {
        /// <summary>
        /// The order of declaration sets the value sent on the wire: START_CONFIGURATION is 0x00
        /// and SET_CELLULAR_SIM_PIN is 0x08. Reordering the members or inserting new ones changes
        /// the bytes that are sent.
        /// </summary>
        public enum ConfigType
        {
            START_CONFIGURATION,
            END_CONFIGURATION,
            SET_CELLULAR_NUMBER,
            SET_CELLULAR_APN,
            SET_CELLULAR_USER_NAME,
            SET_CELLULAR_PASSWORD,
            SET_CELLULAR_PROVIDER_MODE,
            SET_CELLULAR_PROVIDER_NAME,
            SET_CELLULAR_SIM_PIN
        };

        private Configuration.App.Sections.MDB.MDBConfiguration _mdbConfig;
        private StringBuilder _trace;
        private ConfigType _type;
        private byte[] _data;

        /// <summary>
        /// The data may be null or empty; either way the frame ends right after the type byte.
        /// </summary>
        public MDBExtensionChangeCellularConfigCommand(ConfigType type, byte[] data = null)
        {
            _mdbConfig = AppConfig.getInstance().MDBConfiguration;
            _trace = new StringBuilder();
            _type = type;
            _data = data;
        }

        #region Implementation of IMDBCommand

        public string GetTrace()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(GetTag().ToString("X2")).Append(" EXPANSION - Diagnostics (Extended Functions)\n");
            sb.Append(_trace);
            return sb.ToString();
        }

        private static readonly byte Tag = 0x07;

        public byte GetTag()
        {
            return Tag;
        }

        public byte[] ToByteArray()
        {
            _trace.Clear();
            List<byte> bytes = new List<byte>();

            _trace.Append("Cashless Address: " + _mdbConfig.CashlessAddress.ToString("X2") + "\n");
            bytes.Add((byte)(_mdbConfig.CashlessAddress | GetTag()));

            _trace.Append("FF: ").Append("Diagnostics\n");
            bytes.Add(0xFF);

            _trace.Append("A147: ").Append("Change Cellular Config\n");
            bytes.Add(0xA1);
            bytes.Add(0x47);

            // The type byte is written before the switch. A ConfigType cast from an integer
            // outside the named members is still sent, but it adds no trace line.
            bytes.Add((byte)_type);
            switch (_type)
            {
                case ConfigType.START_CONFIGURATION:
                    _trace.Append(((byte)_type).ToString("X2")).Append(": START_CONFIGURATION\n");
                    break;
                case ConfigType.END_CONFIGURATION:
                    _trace.Append(((byte)_type).ToString("X2")).Append(": END_CONFIGURATION\n");
                    break;
                case ConfigType.SET_CELLULAR_NUMBER:
                    _trace.Append(((byte)_type).ToString("X2")).Append(": SET_CELLULAR_NUMBER\n");
                    break;
                case ConfigType.SET_CELLULAR_APN:
                    _trace.Append(((byte)_type).ToString("X2")).Append(": SET_CELLULAR_APN\n");
                    break;
                case ConfigType.SET_CELLULAR_USER_NAME:
                    _trace.Append(((byte)_type).ToString("X2")).Append(": SET_CELLULAR_USER_NAME\n");
                    break;
                case ConfigType.SET_CELLULAR_PASSWORD:
                    _trace.Append(((byte)_type).ToString("X2")).Append(": SET_CELLULAR_PASSWORD\n");
                    break;
                case ConfigType.SET_CELLULAR_PROVIDER_MODE:
                    _trace.Append(((byte)_type).ToString("X2")).Append(": SET_CELLULAR_PROVIDER_MODE\n");
                    break;
                case ConfigType.SET_CELLULAR_PROVIDER_NAME:
                    _trace.Append(((byte)_type).ToString("X2")).Append(": SET_CELLULAR_PROVIDER_NAME\n");
                    break;
                case ConfigType.SET_CELLULAR_SIM_PIN:
                    _trace.Append(((byte)_type).ToString("X2")).Append(": SET_CELLULAR_SIM_PIN\n");
                    break;
            }
            // The Data trace line appears only for a non-empty payload. Null is checked on its own
            // because List.AddRange throws on a null collection. For example, SET_CELLULAR_APN
            // (value 3) with data 41 42 at address 0x10 yields 17 FF A1 47 03 41 42.
            if (_data != null && _data.Length > 0)
            {
                _trace.Append(Util.ConvertToHexString(_data)).Append(": Data\n");
            }

            if (_data != null)
            {
                bytes.AddRange(_data);
            }

            return bytes.ToArray();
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

        #endregion
    }
}
