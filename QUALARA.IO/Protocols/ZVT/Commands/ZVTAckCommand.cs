/*
 * Represents the acknowledgement frame, tag 80 or 84 followed by an error code, both for sending
 * and for parsing. The constructors choose the tag variant and an optional extra payload: either
 * raw bytes appended after the error code, or a TLV tag stored as the TLV container. ToByteArray
 * writes the tag, the error code, any raw bytes and then the base fields. ParseStatic recognizes
 * either tag from the first byte and hands the rest to the base parser.
 */
using QUALARA.Configuration;
using QUALARA.Error;
using System.Collections.Generic;
using System.Text;

namespace QUALARA.IO.Protocols.ZVT.Commands
{
    class ZVTAckCommand : ZVTBaseCommand
    {
        public byte ErrorCode { get; private set; }

        public readonly static byte[] Tag1 = new byte[] { 0x80 };
        public readonly static byte[] Tag2 = new byte[] { 0x84 };

        /// <summary>
        /// Makes GetTag, and so ToByteArray, use 84 instead of 80.
        /// </summary>
        private bool _use84Tag;

        private byte[] _addData;

        public ZVTAckCommand(byte errorCode, bool use84Tag = false)
        {

            ErrorCode = errorCode;
            _use84Tag = use84Tag;
        }

        public ZVTAckCommand(byte errorCode, byte[] addData, bool use84Tag = false)
        {
            ErrorCode = errorCode;
            _use84Tag = use84Tag;
            _addData = addData;
        }

        public ZVTAckCommand(byte errorCode, TLVTag tlv06, bool use84Tag = false)
        {
            ErrorCode = errorCode;
            _use84Tag = use84Tag;
            tlvConatainer = tlv06.ToBERTLV();
        }

        /// <summary>
        /// Needs at least the tag byte and the error-code byte; shorter input or any other first
        /// byte yields null. Base parsing starts at offset 2, just after the error code.
        /// </summary>
        public static IZVTCommand ParseStatic(byte[] command)
        {
            if (command.Length >= 2)
            {
                if (command[0] == Tag1[0] || command[0] == Tag2[0])
                {
                    var ack = new ZVTAckCommand(command[1]);
                    ack.Parse(command, 2);

                    return ack;
                }
            }

            return null;
        }

        public override string GetTrace()
        {
            var sb = new StringBuilder();

            // Zero is treated as success; any other code is looked up in ZVTError for a readable
            // message.
            if (ErrorCode == 0)
            {
                sb.Append("ACK. OK\n");
                sb.Append("Error Code: ").Append(ErrorCode.ToString("X2") + "\n");

            }
            else
                sb.Append("NEG. ACK.\n")
                  .Append("Error Code: ").Append(ErrorCode.ToString("X2") + " ")
                  .Append(ZVTError.ResolveError(ErrorCode).Msg).Append("\n");

            sb.Append(base.GetTrace());

            return sb.ToString();
        }

        public override byte[] GetTag()
        {
            if (_use84Tag)
                return Tag2;
            else
                return Tag1;
        }

        public override byte[] ToByteArray()
        {
            var dataFields = new List<byte>();
            dataFields.AddRange(GetTag());
            dataFields.Add(ErrorCode);

            if (_addData != null)
                dataFields.AddRange(_addData);

            dataFields.AddRange(base.ToByteArray());

            AddZVTLength(dataFields);

            return dataFields.ToArray();
        }
    }
}
