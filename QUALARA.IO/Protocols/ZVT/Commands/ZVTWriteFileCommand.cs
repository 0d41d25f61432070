using System;
using System.Collections.Generic;
using System.Text;
using QUALARA.Configuration;
using QUALARA.Configuration.App;
using QUALARA.Error;

namespace QUALARA.IO.Protocols.ZVT.Commands
{
    /// <summary>
    /// Write File (08 14): die Kasse überträgt eine Datei an das Terminal. Das Terminal fordert die Blöcke
    /// mit Request File (04 0C) an (TLV 2D: 1D Datei-ID, 1E Offset, 1F01 gewünschte Länge);
    /// jeder Block geht im ACK zurück (TLV 2D: 1D Datei-ID, 1E Offset, 1C Daten).
    /// </summary>
    public class ZVTWriteFileCommand : ZVTBaseCommand
    {
        public static readonly byte[] Tag = { 0x08, 0x14 };

        private const int DefaultBlockSize = 1024;

        private readonly byte _fileId;
        private readonly byte[] _fileData;
        private int _sentBytes;

        public ZVTWriteFileCommand(byte fileId, byte[] fileData)
        {
            _fileId = fileId;
            _fileData = fileData ?? new byte[0];
            password = AppConfig.getInstance().ZVTConfiguration.ZVTPassword;

            TLVList list = new TLVList();
            list.AddTag(new TLVTag(new byte[] { 0x1D }, new byte[] { fileId }))
                .AddTag(new TLVTag(new byte[] { 0x1F, 0x00 }, ToBytes((uint)_fileData.Length)));
            tlvConatainer = new TLVTag(new byte[] { 0x2D }, list.ToBERTLV()).ToBERTLV();
        }

        /// <summary>
        /// Statusinformation während der Übertragung: einfach bestätigen.
        /// </summary>
        public AppError BuildAckCommand(ZVTStatusInfoCommand statusInfo, out IZVTCommand ackCommand)
        {
            ackCommand = new ZVTAckCommand(0, false);
            return AppError.APP_OK;
        }

        /// <summary>
        /// Request File: den angeforderten Block der Datei im ACK zurückgeben.
        /// </summary>
        public AppError BuildAckCommand(ZVTRequestFileCommand requestFile, out IZVTCommand ackCommand)
        {
            ackCommand = null;
            TLVTag fileTag = new TLVList(requestFile?.TlvContainer).GetTag(0x2D);
            TLVTag offsetTag = fileTag?.TLVList?.GetTag(0x1E);
            TLVTag lengthTag = fileTag?.TLVList?.GetTag(new byte[] { 0x1F, 0x01 });
            if (fileTag == null || offsetTag == null)
            {
                return AppError.ZVT_FORMAT_ERROR;
            }

            int offset = (int)ToUInt(offsetTag.Value);
            int length = lengthTag != null ? (int)ToUInt(lengthTag.Value) : DefaultBlockSize;
            if (offset > _fileData.Length)
            {
                return AppError.ZVT_FORMAT_ERROR;
            }
            length = Math.Min(length, _fileData.Length - offset);

            byte[] block = new byte[length];
            Array.Copy(_fileData, offset, block, 0, length);
            _sentBytes = offset + length;

            TLVList list = new TLVList();
            list.AddTag(new TLVTag(new byte[] { 0x1D }, new byte[] { _fileId }))
                .AddTag(new TLVTag(new byte[] { 0x1E }, ToBytes((uint)offset)))
                .AddTag(new TLVTag(new byte[] { 0x1C }, block));
            ackCommand = new ZVTAckCommand(0, new TLVTag(new byte[] { 0x2D }, list.ToBERTLV()), false);

            return AppError.APP_OK;
        }

        public int GetProcessingPercentage()
        {
            return _fileData.Length == 0 ? 100 : (int)(_sentBytes * 100L / _fileData.Length);
        }

        public override string GetTrace()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(Util.ConvertToHexString(GetTag()));
            builder.Append(" Write File\n");
            builder.Append(base.GetTrace());

            return builder.ToString();
        }

        public override byte[] GetTag()
        {
            return Tag;
        }

        public override byte[] ToByteArray()
        {
            List<byte> apdu = new List<byte>();
            apdu.AddRange(Tag);
            apdu.AddRange(base.ToByteArray());
            AddZVTLength(apdu);

            return apdu.ToArray();
        }

        private static byte[] ToBytes(uint value)
        {
            return new byte[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
        }

        private static uint ToUInt(byte[] value)
        {
            uint result = 0;
            foreach (byte b in value)
            {
                result = (result << 8) | b;
            }
            return result;
        }
    }
}
