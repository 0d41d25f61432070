using System;
using System.Collections.Generic;
using System.Linq;
using QUALARA.Configuration;
using QUALARA.Configuration.App;
using QUALARA.Error;
using QUALARA.IO.Connections;
using QUALARA.IO.Protocols.OPI;
using QUALARA.IO.Protocols.ZVT;
using QUALARA.IO.Protocols.ZVT.Commands;
using Xunit;

namespace Qualara.Tests
{
    /// <summary>
    /// Regeln, auf denen die Zahlung ruht: ZVT- und OPI-Rahmen, BCD-Beträge, TLV, Fehlerzuordnung.
    /// </summary>
    public class ZvtRuleTests
    {
        // liefert vorgegebene Bytes wie eine Verbindung
        private class BytesStream : IDataStream
        {
            private readonly Queue<byte> _bytes;

            public BytesStream(byte[] bytes)
            {
                _bytes = new Queue<byte>(bytes);
            }

            public AppError Send(byte[] data, int offset, int length) { return AppError.APP_OK; }

            public AppError Receive(byte[] data, int offset, ref int length, int timeoutMs = 0)
            {
                int read = 0;
                while (read < length && _bytes.Count > 0)
                {
                    data[offset + read++] = _bytes.Dequeue();
                }
                bool complete = read == length;
                length = read;
                return complete ? AppError.APP_OK : AppError.RECEIVE_TIMEOUT_ERROR;
            }

            public AppError ClearInputBuffer() { return AppError.APP_OK; }

            public string ConnectionName { get { return "bytes"; } }
        }

        private static int IndexOf(byte[] data, byte[] pattern)
        {
            for (int i = 0; i + pattern.Length <= data.Length; i++)
            {
                if (data.Skip(i).Take(pattern.Length).SequenceEqual(pattern))
                {
                    return i;
                }
            }
            return -1;
        }

        [Fact]
        public void PayCommand_FramesTheAmountAsSixByteBcd()
        {
            AppConfig.getInstance().SetDefault();

            byte[] apdu = new ZVTPayCommand("1234").ToByteArray();

            Assert.Equal(new byte[] { 0x06, 0x01 }, apdu.Take(2));
            Assert.Equal(apdu.Length - 3, apdu[2]);
            Assert.True(IndexOf(apdu, new byte[] { 0x04, 0x00, 0x00, 0x00, 0x00, 0x12, 0x34 }) > 2);
            // Dezimaltrenner werden entfernt: "12,34" und "12.34" sind derselbe Betrag
            Assert.Equal(apdu, new ZVTPayCommand("12,34").ToByteArray());
            Assert.Equal(apdu, new ZVTPayCommand("12.34").ToByteArray());
        }

        [Fact]
        public void SocketProtocol_ReadsApdusWithShortAndThreeByteLength()
        {
            AppConfig.getInstance().SetDefault();
            QUALARA.Configuration.Log.LogConfig.getInstance().LogErrors = false;   // wie die Aufrufer: kein ILogWriter gesetzt
            string text = new string('x', 300);
            var longLine = new List<byte> { 0x06, 0xD1, 0xFF, 0x2D, 0x01, 0x00 };   // Länge 0x012D = 301, little endian
            longLine.AddRange(System.Text.Encoding.ASCII.GetBytes(text));
            var statusInfo = new byte[] { 0x04, 0x0F, 0x09, 0x27, 0x00, 0x04, 0x00, 0x00, 0x00, 0x01, 0x99, 0x95 };
            var protocol = new ZVTSocketProtocol(new BytesStream(longLine.Concat(statusInfo).ToArray()));

            IZVTCommand command;
            Assert.Same(AppError.APP_OK, protocol.ReadCommand(out command));
            Assert.Equal(text + "\n", ((ZVTPrintLineCommand)command).Text);

            Assert.Same(AppError.APP_OK, protocol.ReadCommand(out command));
            var status = (ZVTStatusInfoCommand)command;
            Assert.Equal(0x00, status.ResultCode);
            Assert.Equal(199.95m, decimal.Parse(status.Amount, System.Globalization.CultureInfo.InvariantCulture));

            // abgerissene Nachricht
            Assert.Same(AppError.RECEIVE_TIMEOUT_ERROR, protocol.ReadCommand(out command));
        }

        [Fact]
        public void TlvList_ParsesNestedMultiByteTagsAndLongLengths()
        {
            byte[] data = Enumerable.Range(0, 200).Select(i => (byte)i).ToArray();
            var inner = new TLVList();
            inner.AddTag(new TLVTag(new byte[] { 0x1D }, new byte[] { 0x05 }))
                 .AddTag(new TLVTag(new byte[] { 0x1C }, data));
            var outer = new TLVList();
            outer.AddTag(new TLVTag(new byte[] { 0x2D }, inner.ToBERTLV()))
                 .AddTag(new TLVTag(new byte[] { 0x1F, 0x26 }, new byte[] { 0x02 }));
            byte[] ber = outer.ToBERTLV();

            Assert.Equal(new byte[] { 0x2D, 0x81, 0xCE }, ber.Take(3));         // 3 + 203 Byte Inhalt
            Assert.Equal(new byte[] { 0x1C, 0x81, 0xC8 }, ber.Skip(6).Take(3));

            var parsed = new TLVList(ber);
            Assert.Equal(new byte[] { 0x05 }, parsed.GetTag(0x2D).TLVList.GetTag(0x1D).Value);
            Assert.Equal(data, parsed.GetTag(0x2D).TLVList.GetTag(0x1C).Value);
            Assert.Equal(new byte[] { 0x02 }, parsed.GetTag(new byte[] { 0x1F, 0x26 }).Value);
            Assert.Equal(ber, parsed.ToBERTLV());

            var big = new TLVTag(new byte[] { 0x1C }, new byte[300]).ToBERTLV();
            Assert.Equal(new byte[] { 0x1C, 0x82, 0x01, 0x2C }, big.Take(4));
            Assert.Equal(300, new TLVList(big).GetTag(0x1C).Value.Length);
        }

        [Fact]
        public void OpiReadCommand_ALengthHeaderWithTheTopBitSet_IsAWrongCommand()
        {
            AppConfig.getInstance().SetDefault();

            var protocol = new OPIProtocol(new BytesStream(new byte[] { 0xFF, 0xFF, 0xFF, 0xFE }));

            Assert.Same(AppError.OPI_WRONG_COMMAND, protocol.ReadCommand(out var command));
            Assert.Null(command);
        }

        [Fact]
        public void ErrorCodes_MapToTheirZvtAndOpiErrors()
        {
            Assert.Same(ZVTError.ZVT_NO_ERROR, ZVTError.ResolveError(0x00));
            Assert.Same(ZVTError.ZVT_ABORTED, ZVTError.ResolveError(0x6C));
            Assert.Same(ZVTError.ZVT_SYSTEM_ERROR, ZVTError.ResolveError(0x05));   // Host-Codes 01..63 sind nicht einzeln bekannt
            Assert.Same(AppError.ZVT_ERROR, ZVTError.ZVT_ABORTED.BaseError);

            Assert.Same(OPIError.OPI_NO_ERROR, OPIError.ResolveError("Success"));
            Assert.Same(OPIError.OPI_ABORTED, OPIError.ResolveError("Aborted"));
            Assert.Same(OPIError.OPI_NOT_LOGGED_IN, OPIError.ResolveError("Logout"));
            Assert.Same(OPIError.OPI_FAILURE, OPIError.ResolveError("PrintLastTransaction"));  // unbekannt: Fehler
            Assert.Same(AppError.OPI_ERROR, OPIError.OPI_ABORTED.BaseError);
        }
    }
}
