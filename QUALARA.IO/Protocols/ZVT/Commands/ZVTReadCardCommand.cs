/*
 * Builds the read-card request: tag 06 C0, a timeout byte, then the base fields. The constructor
 * fixes payment type 10 and dialog control 01. It also stores a container of tag 1F15 = C0 and tag
 * 1F60 holding the technologies byte, which is 07 unless the caller passes another.
 */
using QUALARA.Configuration;
using System;
using System.Collections.Generic;
using System.Text;

namespace QUALARA.IO.Protocols.ZVT.Commands
{
    public class ZVTReadCardCommand : ZVTBaseCommand
    {
        public static readonly byte[] Tag = { 0x06, 0xC0 };

        private byte _timeout;

        public ZVTReadCardCommand(byte timeout, byte technologies = 0x07)
        {
            _timeout = timeout;

            paymentType = new byte[] { 0x10 }; //10 Sales Data object

            dialogControl = new byte[] { 0x01 };

            var tempList = new List<byte>();

            var tlvTag21 = new TLVTag(new byte[] { 0x1F, 0x15 }, new byte[] { 0xC0 });
            tempList.AddRange(tlvTag21.ToBERTLV());

            var tlvTag60 = new TLVTag(new byte[] { 0x1F, 0x60 }, new[] { technologies });
            tempList.AddRange(tlvTag60.ToBERTLV());

            tlvConatainer = tempList.ToArray();
        }

        public override string GetTrace()
        {
            var sb = new StringBuilder();

            sb.Append(BitConverter.ToString(GetTag()).Replace("-", String.Empty));
            sb.Append(" Read Card\n");

            // The timeout is shown both as hex and as decimal seconds: a value of 30 prints as "1E
            // (30 sec.)".
            sb.Append("Timeout: " + _timeout.ToString("X2") + " (" + _timeout.ToString() + " sec.)\n");

            sb.Append(base.GetTrace());

            return sb.ToString();
        }

        public override byte[] GetTag()
        {
            return Tag;
        }

        public override byte[] ToByteArray()
        {
            var dataFields = new List<byte>();
            dataFields.AddRange(Tag);
            // The timeout sits directly after the tag, ahead of every base field.
            dataFields.Add(_timeout);

            dataFields.AddRange(base.ToByteArray());

            AddZVTLength(dataFields);

            return dataFields.ToArray();
        }
    }
}
