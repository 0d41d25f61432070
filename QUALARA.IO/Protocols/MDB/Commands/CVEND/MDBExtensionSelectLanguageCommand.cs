/*
 * Builds the frame that asks the cashless device to switch its customer language, and keeps a
 * readable trace of each field. The language arrives either as a
 * ZVTSelectLanguageCommand.ZVTLanguage value or as a raw byte. ToByteArray fills the trace while
 * it builds the frame, so GetTrace shows field lines only after ToByteArray has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using QUALARA.Configuration.App;
using QUALARA.IO.Protocols.MDB.Commands.RequestResponse;
using QUALARA.IO.Protocols.ZVT.Commands;

namespace QUALARA.IO.Protocols.MDB.Commands.CVEND
{
    public class MDBExtensionSelectLanguageCommand : IMDBCommand
    {
        /// <summary>
        /// This value is OR-ed into the configured cashless address to form the first byte; with an
        /// address of 0x10 that byte is 0x17.
        /// </summary>
        private static readonly byte Tag = (byte)0x07;
        private QUALARA.Configuration.App.Sections.MDB.MDBConfiguration _mdbConfig;
        private StringBuilder _trace;

        private ZVTSelectLanguageCommand.ZVTLanguage _language;

        public MDBExtensionSelectLanguageCommand(ZVTSelectLanguageCommand.ZVTLanguage language)
        {
            _mdbConfig = AppConfig.getInstance().MDBConfiguration;
            _trace = new StringBuilder();
            _language = language;
        }

        public MDBExtensionSelectLanguageCommand(byte language)
        {
            _mdbConfig = AppConfig.getInstance().MDBConfiguration;
            _trace = new StringBuilder();
            // The cast accepts any byte, including values with no named member; for those the
            // trace prints the number instead of a name.
            _language = (ZVTSelectLanguageCommand.ZVTLanguage)language;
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
            // Clearing first keeps repeated calls from stacking several traces.
            _trace.Clear();
            List<byte> buffer = new List<byte>();

            _trace.Append("Cashless Address: " + _mdbConfig.CashlessAddress.ToString("X2") + "\n");
            buffer.Add((byte)(_mdbConfig.CashlessAddress | GetTag()));
            _trace.Append("FF: ").Append("Diagnostics\n");
            buffer.Add((byte)0xFF);
            _trace.Append("A103: ").Append("Configure Customer Language\n");
            buffer.Add((byte)0xA1);
            buffer.Add((byte)0x03);

            _trace.Append("Language: ").Append(((byte)_language).ToString("X2")).Append(" (" + _language.ToString()).Append(")\n");
            // The frame is always five bytes: address byte, FF, A1, 03 and the language.
            buffer.Add((byte)_language);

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
