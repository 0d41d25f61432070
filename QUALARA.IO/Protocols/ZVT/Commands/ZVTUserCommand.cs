/*
 * Turns a text written by a user into a raw message for the terminal. Parse strips // comments,
 * expands bracket helpers such as ZVT[...] or TXT[...] into hex with length prefixes, and converts
 * the final string into _commandArray. ToByteArray returns that array unchanged, and GetTag reads
 * its first two bytes, so Parse must succeed first. Whether the caller waits for a conclusion is
 * fixed in the constructor.
 */
using QUALARA.Configuration;
using QUALARA.Configuration.App;
using QUALARA.Error;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace QUALARA.IO.Protocols.ZVT.Commands
{
    public class ZVTUserCommand : ZVTBaseCommand
    {
        /// <summary>
        /// Fixed at construction and returned as is by IsWaitForConclusion.
        /// </summary>
        private bool _isWaitForConclusion;
        /// <summary>
        /// Null until Parse succeeds, and then the complete message exactly as it will be sent.
        /// </summary>
        private byte[] _commandArray;

        public ZVTUserCommand(bool waitForConclusion)
        {
            this._isWaitForConclusion = waitForConclusion;
        }

        /// <summary>
        /// Any exception from the three steps, such as an unknown helper tag, becomes
        /// ZVT_FORMAT_ERROR. On failure _commandArray keeps its previous value.
        /// </summary>
        public AppError Parse(string command)
        {
            try
            {
                command = RemoveComments(command);
                command = ParseTlvZvt(command);
                this._commandArray = Util.ConvertHexStringToByteArray(command);
            }
            catch (Exception)
            {
                return AppError.ZVT_FORMAT_ERROR;
            }

            return AppError.APP_OK;
        }

        public override string GetTrace()
        {
            // The trace does not include the message bytes.
            return "User Command\n";
        }

        /// <summary>
        /// Requires a successful Parse that produced at least two bytes; otherwise the array access
        /// throws.
        /// </summary>
        public override byte[] GetTag()
        {
            return new byte[] { this._commandArray[0], this._commandArray[1] };
        }

        /// <summary>
        /// Returned without change and without any added length, so the text must already contain
        /// tag and length bytes.
        /// </summary>
        public override byte[] ToByteArray()
        {
            return this._commandArray;
        }

        public override bool IsWaitForConclusion
        {
            get
            {
                return this._isWaitForConclusion;
            }
        }

        /// <summary>
        /// Cuts each line at its first "//" and joins the lines with no separator, so hex split
        /// over several lines is rejoined. A "//" inside a TXT value also cuts the line.
        /// </summary>
        private string RemoveComments(string command)
        {
            StringBuilder lines = new StringBuilder();
            StringReader reader = new StringReader(command);
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                if (line.Contains("//")) {
                    line = line.Remove(line.IndexOf("//"));
                }
                lines.Append(line);
            }

            return lines.ToString();
        }

        /// <summary>
        /// Repeatedly expands one helper group of the form TAG[value] into hex and rewrites the
        /// string, until no expandable group is left. Nested groups are expanded inside out.
        /// </summary>
        private string ParseTlvZvt(string command)
        {
            // format
            // TAG[value]
            // valid tags:
            // TXT = text as it is
            // ZVT = BER length + value
            // TLV = EMV length + value
            // xLV = length + value where the length is in human readable format

            string goodTagStart = "[";
            string goodTagEnd = "]";
            // Every tag is taken as exactly three characters, so the 1LV, 2LV and 3LV tags fit as
            // well.
            int longestGoodTag = 3; // length of "TXT" and "ZVT"

            // Every space and newline is removed, including those inside TXT values, so TXT text
            // cannot contain a space.
            command = command.Trim(new char[] { ' ', '\n' }).Replace(" ", "").Replace("\n", "");

            // Each pass expands one group and rescans the string. The loop ends when there is no
            // "[" with three characters before it and a later "]".
            while (true)
            {
                // search for a "good" tag 
                // tags: such as TXT or ZVT
                // quotes: [ ]
                string goodTag = "";
                int goodTagStartIndex = -1;
                int goodTagEndIndex = -1;

                // Finds the last "[", so the innermost or rightmost group is expanded first. In
                // "ZVT[01TXT[AB]]" the TXT group is replaced first, and the ZVT group then
                // contains only hex.
                while (true)
                {
                    int index = command.IndexOf(goodTagStart, goodTagStartIndex + 1);
                    if (index < 0)
                    {
                        break;
                    }

                    goodTagStartIndex = index;
                }

                // First "]" after the chosen "[", which closes the innermost group.
                goodTagEndIndex = command.IndexOf(goodTagEnd, goodTagStartIndex + 1);

                // The three characters before "[" are taken as the tag. A "[" at index 0 to 2, or
                // one with no closing "]", stops expansion and leaves the string as it is.
                if (goodTagStartIndex >= longestGoodTag && goodTagEndIndex > goodTagStartIndex)
                {
                    goodTag = command.Substring(goodTagStartIndex - longestGoodTag, longestGoodTag);
                }
                else
                {
                    break;
                }

                // Covers the tag, both brackets and the value. For "AAZVT[0102]", "[" is at 5 and
                // "]" at 10, giving a start of 2 and a length of 10-5+3+1=9, which is "ZVT[0102]".
                string completeGoodTag = command.Substring(goodTagStartIndex - longestGoodTag, goodTagEndIndex - goodTagStartIndex + longestGoodTag + goodTagEnd.Length);
                // For the same example this is Substring(6, 4), which is "0102".
                string containedValue = command.Substring(goodTagStartIndex + goodTagStart.Length, goodTagEndIndex - goodTagStartIndex - goodTagStart.Length);

                if (goodTag == "TXT")
                {
                    Encoding encoding = System.Text.Encoding.GetEncoding(AppConfig.getInstance().ZVTConfiguration.Encoding);
                    // The text is encoded with the configured encoding and written as hex, with no
                    // length prefix. Replace swaps every identical group at once.
                    command = command.Replace(completeGoodTag, Util.ConvertToHexString(encoding.GetBytes(containedValue)));
                }
                else
                {
                    // get bytes from containedValue
                    byte[] cvByteArray = Util.ConvertHexStringToByteArray(containedValue);

                    // build length information encoding according to tag           
                    int length = cvByteArray.Length;
                    // Filled by the branch that matches the tag; each known tag adds at least one
                    // byte. 1LV writes one byte with F in the high nibble: length 5 gives "F5",
                    // and only the low four bits of the length are kept.
                    string lengthInformationAsString = "";
                    if (goodTag == "ZVT")
                    {
                        // BER-TLV
                        if (length < 255)
                        {
                            // Lengths below 255 take a single byte: two bytes of value give "02".
                            lengthInformationAsString += ((byte)(length)).ToString("X2");
                        }
                        else
                        {
                            // From 255 bytes on, the prefix is FF followed by the low byte, then
                            // the high byte. A length of 300 (0x012C) gives "FF2C01".
                            lengthInformationAsString += ((byte)(0xff)).ToString("X2");
                            lengthInformationAsString += ((byte)(length)).ToString("X2");
                            lengthInformationAsString += ((byte)(length >> 8)).ToString("X2");
                        }
                    }
                    else if (goodTag == "TLV")
                    {
                        // EMV-TLV
                        if (length < 128)
                        {
                            // Lengths under 128 take one byte. Lengths 128 to 255 take "81" plus
                            // one byte, so 200 gives "81C8". Larger lengths take "82" plus two
                            // bytes, high byte first, so 300 gives "82012C".
                            lengthInformationAsString += ((byte)(length)).ToString("X2");
                        }
                        else if (length <= 255)
                        {
                            lengthInformationAsString += ((byte)(0x81)).ToString("X2");
                            lengthInformationAsString += ((byte)(length)).ToString("X2");
                        }
                        else
                        {
                            lengthInformationAsString += ((byte)(0x82)).ToString("X2");
                            lengthInformationAsString += ((byte)(length >> 8)).ToString("X2");
                            lengthInformationAsString += ((byte)(length)).ToString("X2");
                        }
                    }
                    else if (goodTag == "1LV")
                    {
                        // LV as in len and value, each nibble of the byte gets converted
                        // to human readable format
                        lengthInformationAsString += ((byte)((length & 0x0f) | 0xf0)).ToString("X2");
                    }
                    else if (goodTag == "2LV")
                    {
                        // LV as in len and value, each nibble of the byte gets converted
                        // to human readable format
                        byte onesDigit = (byte)(length % 10);
                        // Length 25 splits into tens 2 and ones 5, written as "F2F5". Lengths from
                        // 100 on leave more than one digit in the tens value, and only its low
                        // four bits are written.
                        byte tensDigit = (byte)(length / 10);
                        lengthInformationAsString += ((byte)((tensDigit & 0x0f) | 0xf0)).ToString("X2");
                        lengthInformationAsString += ((byte)((onesDigit & 0x0f) | 0xf0)).ToString("X2");
                    }
                    else if (goodTag == "3LV")
                    {
                        // LV as in len and value, each nibble of the byte gets converted
                        // to human readable format
                        byte onesDigit = (byte)(length % 10);
                        // Length 123 splits into 1, 2 and 3, giving "F1F2F3".
                        length = length / 10;
                        byte tensDigit = (byte)(length % 10);
                        byte hundredsDigit = (byte)(length / 10);
                        lengthInformationAsString += ((byte)((hundredsDigit & 0x0f) | 0xf0)).ToString("X2");
                        lengthInformationAsString += ((byte)((tensDigit & 0x0f) | 0xf0)).ToString("X2");
                        lengthInformationAsString += ((byte)((onesDigit & 0x0f) | 0xf0)).ToString("X2");
                    }
                    else
                    {
                        // An unrecognised three-character tag aborts the whole conversion, and
                        // Parse reports it as ZVT_FORMAT_ERROR.
                        throw new Exception("unknown tag " + goodTag);
                    }

                    if (lengthInformationAsString != "")
                    {
                        // The prefix and the value replace the group in the string, and the outer
                        // loop then rescans from the start.
                        string replacement = lengthInformationAsString + Util.ConvertToHexString(cvByteArray);
                        command = command.Replace(completeGoodTag, replacement);
                    }
                }
            }

            // Reached when no expandable group remains; Parse converts the result into bytes.
            return command;

        }
    }
}
