/*
 * Holds BER-TLV elements in order, parses them from a byte buffer and encodes them back by joining
 * each element's own encoding. TLVTag's Value setter calls Parse again for constructed tags, which
 * yields a nested tree that ToString prints with growing indentation. Each lookup returns the
 * first tag whose bytes match exactly.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace QUALARA.Configuration
{
    public class TLVList : List<TLVTag>
    {
        public TLVList()
        {
        }

        public TLVList(IEnumerable<TLVTag> tags) : base(tags)
        {
        }

        public TLVList(byte[] inBuf)
        {
            Parse(inBuf);
        }

        public TLVList AddTag(TLVTag tag)
        {
            base.Add(tag);
            return this;
        }

        public TLVTag GetTag(byte[] tag)
        {
            foreach (TLVTag tlvTag in this)
            {
                if (tlvTag.TagEquals(tag))
                {
                    return tlvTag;
                }
            }
            return null;
        }

        public TLVTag GetTag(byte tag)
        {
            foreach (TLVTag tlvTag in this)
            {
                if (tlvTag.TagEquals(tag))
                {
                    return tlvTag;
                }
            }
            return null;
        }

        public byte[] ToBERTLV()
        {
            List<byte> baos = new List<byte>();

            foreach(TLVTag tag in this)
            {
                baos.AddRange(tag.ToBERTLV());
            }

            return baos.ToArray();
        }

        /// <summary>
        /// Clears first, so a reparse replaces the contents rather than appending, and a null
        /// buffer leaves the list empty. Any error, such as a zero tag byte or a length running
        /// past the buffer, ends parsing with the tags read so far kept.
        /// </summary>
        public void Parse(byte[] inBuf)
        {
            Clear();
            if (inBuf == null)
            {
                return;
            }
            List<byte> buf = new List<byte>();
            int tagLen = 0;

            try
            {
                for (int i = 0; i < inBuf.Length;)
                {
                    buf.Clear();
                    byte bb = inBuf[i++];

                    // Low five bits all set mean the tag continues. For example, 9F 02 gives the
                    // tag {9F,02}, because 02 is below 0x80 and stops the loop.
                    if ((bb & 0x1F) < 0x1F)
                    {
                        if (bb == 0x00)
                        {
                            throw new Exception("wrong tlv tag");
                        }
                        buf.Add(bb);
                    }
                    else
                    {
                        buf.Add(bb);
                        do
                        {
                            bb = inBuf[i++];
                            buf.Add(bb);
                        } while (bb >= 0x80);
                    }
                    bb = inBuf[i++];

                    // The short form holds the length directly. The long form gives the count of
                    // length bytes that follow, read big-endian: 81 C8 gives 200, and 82 01 2C
                    // gives 300.
                    if (bb < 0x80)
                    {
                        tagLen = bb;
                    }
                    else
                    {
                        bb -= 0x80;
                        for (tagLen = 0; bb != 0; bb--)
                        {
                            tagLen <<= 8;
                            tagLen += inBuf[i++];
                        }
                    }

                    byte[] value = new byte[tagLen];
                    if (tagLen > 0)
                    {
                        Array.Copy(inBuf, i, value, 0, tagLen);
                    }

                    TLVTag tlvTag = new TLVTag(buf.ToArray(), value);
                    AddTag(tlvTag);
                    i += tagLen;
                }
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Indents each child three spaces beyond padding. TLVTag.ToString adds three more before
        /// recursing, so each nesting level sits six spaces deeper.
        /// </summary>
        public string ToString(string padding = "")
        {
            
            StringBuilder strBuf = new StringBuilder();
            foreach(TLVTag tlvTag in this)
            {
                strBuf.Append(tlvTag.ToString(padding + "   "));
            }
            return strBuf.ToString();
        }
    }
}
