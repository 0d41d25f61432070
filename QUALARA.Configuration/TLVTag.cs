/*
 * Represents one BER-TLV element: its tag bytes, its value bytes and, for constructed tags, the
 * elements parsed out of the value. Setting Value triggers that parse, so Tag must be set first,
 * as the constructor does. ToBERTLV writes the element back with the shortest length form, and
 * ToString renders the tree in hex, adding readable text when the value decodes cleanly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using QUALARA.Configuration.App;
using QUALARA.Configuration.Log;

namespace QUALARA.Configuration
{
    public class TLVTag
    {
        public byte[] Tag { get; set; }

        private byte[] _value;

        /// <summary>
        /// Bit 0x20 of the first tag byte marks a constructed element, whose value is parsed into
        /// TLVList while the raw bytes are kept as well. A null Tag throws inside the try, and the
        /// value is then stored without parsing. An empty Tag counts as primitive, since
        /// FirstOrDefault returns 0.
        /// </summary>
        public byte[] Value
        {
            get { return _value; }
            set
            {
                try
                {
                    if ((Tag.FirstOrDefault() & 0x20) != 0)
                    {
                        var l = new TLVList();
                        l.Parse(value);
                        TLVList = l;
                        _value = value;
                    }
                    else
                    {
                        _value = value;
                    }
                }
                catch (Exception e)
                {
                    _value = value;
                }
            }

        }

        public TLVList TLVList { get; set; }

        public TLVTag(byte[] tag, byte[] value)
        {
            Tag = tag;
            Value = value;
        }

        public byte[] ToBERTLV()
        {
            List<byte> baos = new List<byte>();
            baos.AddRange(Tag);

            // A null Value encodes as a zero length with no value bytes.
            byte[] valu = Value;
            if (Value == null)
            {
                valu = new byte[0];
            }

            // A length up to 127 takes one byte, up to 255 takes 0x81 plus one byte, and up to
            // 65535 takes 0x82 plus two big-endian bytes, so 300 becomes 82 01 2C.
            if (valu.Length <= 127)
            {
                baos.Add((byte)valu.Length);
            }
            else if (valu.Length <= 255)
            {
                baos.Add(0x81);
                baos.Add((byte)valu.Length);
            }
            else if (valu.Length <= 65535)
            {
                baos.Add(0x82);
                baos.Add((byte)((valu.Length >> 8) & 0xff));
                baos.Add((byte)(valu.Length & 0xff));
            }
            baos.AddRange(valu);

            return baos.ToArray();
        }


        /// <summary>
        /// True only for a one-byte tag equal to the argument; a multi-byte tag that starts with
        /// that byte does not match.
        /// </summary>
        public bool TagEquals(byte tag)
        {
            if (Tag.SequenceEqual(new byte[] {tag}))
            {
                return true;
            }

            return false;
        }

        public bool TagEquals(byte[] tag)
        {
            if (Tag.SequenceEqual(tag))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Prints Tag(hex): and then either the children on the following lines or the value in
        /// hex.
        /// </summary>
        public string ToString(string padding = "")
        {
            StringBuilder strBuf = new StringBuilder();
            try
            {
                strBuf.Append(padding).Append("Tag(").Append(Util.ConvertToHexString(Tag)).Append("):");
                if (TLVList != null && TLVList.Count != 0)
                {
                    strBuf.Append("\n");
                    strBuf.Append(TLVList.ToString(padding + "   "));
                }
                else
                {
                    strBuf.Append(ValueToString());
                }
            }
            catch(Exception e)
            {
                strBuf.Append(ValueToString());
            }
            return strBuf.ToString();
        }

        /// <summary>
        /// Decodes with the encoding named in the shared AppConfig's ZVT section. Returns that text
        /// only when it has at least two characters and no control characters, and an empty string
        /// otherwise.
        /// </summary>
        public string ValueInAscii()
        {
            if (Value == null || Value.Length == 0)
            {
                return "";
            }
            string str = System.Text.Encoding.GetEncoding(AppConfig.getInstance().ZVTConfiguration.Encoding)
                .GetString(Value, 0, Value.Length);
            bool isAscii = false;
            if (str.Length > 1)
            {
                isAscii = true;
                foreach(char c in str)
                {
                    if (char.IsControl(c))
                    {
                        isAscii = false;
                        break;
                    }
                }
            }
            if (isAscii)
            {
                return str;
            }

            return "";
        }

        /// <summary>
        /// Hex output is capped at Util.MAX_TRACE_BUFFER_SIZE bytes, so a 200-byte value under a
        /// cap of 128 prints 256 hex digits and then "...". Decodable text is added in parentheses,
        /// and each result ends with a newline.
        /// </summary>
        private string ValueToString()
        {
            StringBuilder strBuf = new StringBuilder(Value.Length * 2);
            int limit = Value.Length > Util.MAX_TRACE_BUFFER_SIZE ? Util.MAX_TRACE_BUFFER_SIZE : Value.Length;
            if (Value.Length > limit)
            {
                for(int i=0; i < limit; i++)
                {
                    strBuf.Append(Value[i].ToString("X2"));
                }
                strBuf.Append("...");
            }
            else
            {
                strBuf.Append(Util.ConvertToHexString(Value));
            }

            string valStr = ValueInAscii();
            if(valStr != null && !valStr.Equals(""))
            {
                strBuf.Append(" (").Append(valStr).Append(")");
            }
            strBuf.Append("\n");
            return strBuf.ToString();
        }
    }
}
