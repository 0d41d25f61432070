/*
 * Holds the fields of a ZVT command as raw byte arrays and converts them to a message body and
 * back. ToByteArray walks the fields that are set (non-null) in a fixed order and writes each one
 * with its tag and, where the format needs it, a length prefix. Parse(byte[], int) reads a
 * received body tag by tag into the same fields. Both rebuild the shared text trace that GetTrace
 * returns. Subclasses fill the protected fields and can frame their output with AddZVTLength and
 * AddLLVLength, while the Amount and ReceiptNumber properties convert between packed digit bytes
 * and readable values.
 */
using QUALARA.Configuration;
using QUALARA.Configuration.App;
using QUALARA.Error;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace QUALARA.IO.Protocols.ZVT.Commands
{
    /// <summary>
    /// Each instance keeps one set of field values and one trace. ToByteArray and Parse both write
    /// to that shared state, so overlapping calls on the same object would mix their fields and
    /// trace text.
    /// </summary>
    public class ZVTBaseCommand : IZVTCommand
    {
        #region private member

        /// <summary>
        /// tag 05 (password)
        /// </summary>
        protected byte[] password;

        /// <summary>
        /// tag 0A (config byte)
        /// </summary>
        protected byte[] configByte;

        /// <summary>
        /// tag 01 (timeout)
        /// </summary>
        protected byte[] timeout;

        /// <summary>
        /// tag 02 (max statusinfo counter)
        /// </summary>
        protected byte[] maxStatusinfoCounter;

        /// <summary>
        /// tag 03 (service byte)
        /// </summary>
        protected byte[] serviceByte;

        /// <summary>
        /// tag 04 (amount)
        /// </summary>
        protected byte[] amount;

        /// <summary>
        /// tag 06 (TLV-container)
        /// </summary>
        protected byte[] tlvConatainer;

        /// <summary>
        /// tag 0B (trace-number = receiptNumber)
        /// </summary>
        protected byte[] traceNumber;

        /// <summary>
        /// tag 0C (time)
        /// </summary>
        protected byte[] time;

        /// <summary>
        /// tag 0D (date MMDD)
        /// </summary>
        protected byte[] date;

        /// <summary>
        /// tag 0E (expiry-date of the card MMyy)
        /// </summary>
        protected byte[] expiryDate;

        /// <summary>
        /// tag 17 (card-sequence-number)
        /// </summary>
        protected byte[] cardSequenceNum;

        /// <summary>
        /// tag 19 (payment-type)
        /// </summary>
        protected byte[] paymentType;

        /// <summary>
        /// tag 22 (PAN)
        /// </summary>
        protected byte[] pan;

        /// <summary>
        /// tag 23 (track2)
        /// </summary>
        protected byte[] track2;

        /// <summary>
        /// tag 27 (result code)
        /// </summary>
        protected byte[] resultCode;

        /// <summary>
        /// tag 29 (Terminal ID)
        /// </summary>
        protected byte[] tid;

        /// <summary>
        /// tag 2A (Vendor Unit Number)
        /// </summary>
        protected byte[] vuNumber;

        /// <summary>
        /// tag 37 (Original trace number for reversal)
        /// </summary>
        protected byte[] originalTraceNum;

        /// <summary>
        /// tag 3B (AID authorisation-attribute)
        /// </summary>
        protected byte[] aidAuthAttr;

        /// <summary>
        /// tag 3C (Additional data / additional text)
        /// </summary>
        protected byte[] additionalData;

        /// <summary>
        /// tag 49 (currency code ISO 4217)
        /// </summary>
        protected byte[] cc;

        /// <summary>
        /// tag 60 (Preselection of entry of individual totals)
        /// </summary>
        protected byte[] individualTotals;

        /// <summary>
        /// tag 70 (imageId)
        /// </summary>
        protected byte[] imageId;

        /// <summary>
        /// tag 71 (imageSize)
        /// </summary>
        protected byte[] imageSize;
        
        /// <summary>
        /// tag 72 IMAGE_MIME
        /// </summary>
        protected byte[] imageMime;

        /// <summary>
        /// tag 73 IMAGE_ENCODING
        /// </summary>
        protected byte[] imageEncoding;

        /// <summary>
        /// tag 74 IMAGE_CHUNK_COUNT
        /// </summary>
        protected byte[] chunkCount;

        /// <summary>
        /// tag 75 IMAGE_CHUNK_CHUNK_INDEX
        /// </summary>
        protected byte[] chunkIndex;

        /// <summary>
        /// tag 87 printer receipt number
        /// </summary>
        protected byte[] receiptNum;

        /// <summary>
        /// tag 8A card type
        /// </summary>
        protected byte[] cardType;

        /// <summary>
        /// tag 8C card type ID
        /// </summary>
        protected byte[] cardTypeID;

        /// <summary>
        /// tag 8B card name
        /// </summary>
        protected byte[] cardName;

        /// <summary>
        /// tag AA Date
        /// </summary>
        protected byte[] extDate;

        /// <summary>
        /// tag E0 min Length
        /// </summary>
        protected byte[] minLength;

        /// <summary>
        /// tag E1 text 2 line 1
        /// </summary>
        protected byte[] text2Line1;

        /// <summary>
        /// tag E2 text 2 line 2
        /// </summary>
        protected byte[] text2Line2;

        /// <summary>
        /// tag E3 text 2 line 3
        /// </summary>
        protected byte[] text2Line3;

        /// <summary>
        /// tag E4 text 2 line 4
        /// </summary>
        protected byte[] text2Line4;

        /// <summary>
        /// tage E5 text 2 line 5
        /// </summary>
        protected byte[] text2Line5;

        /// <summary>
        /// tag E6 text 2 line 6
        /// </summary>
        protected byte[] text2Line6;

        /// <summary>
        /// tag E7 text 2 line 7
        /// </summary>
        protected byte[] text2Line7;

        /// <summary>
        /// tag E8 text 2 line 8
        /// </summary>
        protected byte[] text2Line8;

        /// <summary>
        /// tag E9 max length
        /// </summary>
        protected byte[] maxLength;

        /// <summary>
        /// tag EA Echo (1 if user inputs are to be echoed on the PT's display)
        /// </summary>
        protected byte[] echo;

        /// <summary>
        /// tag F0 Display Duration (duration = n * 100 milliseconds)
        /// </summary>
        protected byte[] displayDuration;

        /// <summary>
        /// tag F1 text 1 line 1
        /// </summary>
        protected byte[] text1Line1;

        /// <summary>
        /// tag F2 text 1 line 2
        /// </summary>
        protected byte[] text1Line2;

        /// <summary>
        /// tag F3 text 1 line 3
        /// </summary>
        protected byte[] text1Line3;

        /// <summary>
        /// tag F4 text 1 line 4
        /// </summary>
        protected byte[] text1Line4;

        /// <summary>
        /// tage F5 text 1 line 5
        /// </summary>
        protected byte[] text1Line5;

        /// <summary>
        /// tag F6 text 1 line 6
        /// </summary>
        protected byte[] text1Line6;

        /// <summary>
        /// tag F7 text 1 line 7
        /// </summary>
        protected byte[] text1Line7;

        /// <summary>
        /// tag F8 text 1 line 8
        /// </summary>
        protected byte[] text1Line8;

        /// <summary>
        /// tag F9 beepTones
        /// </summary>
        protected byte[] beepTones;

        /// <summary>
        /// tag FB Confirmation
        /// </summary>
        protected byte[] confirmation;

        /// <summary>
        /// tag FC Dialog Control
        /// </summary>
        protected byte[] dialogControl;

        /// <summary>
        /// raw data of the parsed command
        /// </summary>
        protected byte[] commandData;
        #endregion

        /// <summary>
        /// command trace
        /// </summary>
        private StringBuilder _trace;

        /// <summary>
        /// Returns the text built by the latest ToByteArray or Parse(byte[], int) call. Both clear
        /// it first, so the trace never covers more than one call.
        /// </summary>
        public virtual String GetTrace()
        {
            return _trace.ToString();
        }

        /// <summary>
        /// Returns null unless overridden.
        /// </summary>
        public virtual byte[] GetTag()
        {
            return null;
        }

        /// <summary>
        /// Virtual overload that returns null here. A call with a single argument, Parse(bytes),
        /// binds to this method rather than to Parse(byte[], int), because C# prefers the candidate
        /// that needs no default argument. The field-reading parser runs only when an offset is
        /// passed explicitly or an override calls it.
        /// </summary>
        public virtual IZVTCommand Parse(byte[] command)
        {
            return null;
        }

        /// <summary>
        /// Serialises the set fields into a body with no header or overall length bytes of its own.
        /// Fields go out in a fixed order, not in tag order: the untagged password and config byte
        /// first, then 01–04, 0C–0E, 19, 22, 27, 29, 49, 70–75, 87, AA, F0, F1–F8, E1–E8, E0, E9,
        /// EA, F9, FB, FC, and the TLV container 06 last. Fields filled only by Parse, such as the
        /// trace number, track 2 or VU number, are not written.
        /// </summary>
        public virtual byte[] ToByteArray()
        {
            // The trace is cleared so it describes only this serialisation. The byte list is built
            // fresh each time, so repeated calls give the same bytes, except where cc was consumed
            // by the service byte block below.
            _trace.Clear();
            List<byte> command = new List<byte>();

            // Password and config byte are written without a tag byte, as the leading
            // fixed-position fields of the body.
            if (password != null)
            {
                _trace.Append("Password: ");
                _trace.Append(Util.ConvertToHexString(password)).Append("\n");
                command.AddRange(password);
            }

            if (configByte != null)
            {
                _trace.Append("Config Byte: ");
                _trace.Append(Util.ConvertToHexString(configByte)).Append("\n");
                command.AddRange(configByte);
            }

            // Fixed-length fields get only their tag byte; the array is then appended at whatever
            // length it has, so it must already hold exactly the bytes to be sent.
            if (timeout != null)
            {
                _trace.Append("01 (Timeout): ");
                _trace.Append(Util.ConvertToHexString(timeout)).Append("\n");
                command.Add(0x01);
                command.AddRange(timeout);
            }

            if (maxStatusinfoCounter != null)
            {
                _trace.Append("02 (Maximal number of status informations): ");
                _trace.Append(Util.ConvertToHexString(maxStatusinfoCounter)).Append("\n");
                command.Add(0x02);
                command.AddRange(maxStatusinfoCounter);
            }

            // When a service byte is set, a currency code is written untagged just before tag 03
            // and then set to null, so the tag 49 block below skips it. This clearing persists on
            // the object: a second ToByteArray call, or the CC property, then sees null.
            if (serviceByte != null)
            {
                if (cc != null)
                {
                    _trace.Append("CC: ");
                    _trace.Append(Util.ConvertToHexString(cc)).Append("\n");
                    command.AddRange(cc);
                    cc = null;
                }

                _trace.Append("03 (Service Byte): ");
                _trace.Append(Util.ConvertToHexString(serviceByte)).Append("\n");
                command.Add(0x03);
                command.AddRange(serviceByte);
            }

            if (amount != null)
            {
                _trace.Append("04 (Amount): ");
                _trace.Append(Util.ConvertToHexString(amount)).Append("\n");
                command.Add(0x04);
                command.AddRange(amount);
            }

            // Time and date are written from whatever arrays are set; Parse reads them back as
            // three and two bytes respectively.
            if (time != null)
            {
                _trace.Append("0C (Time): ");
                _trace.Append(Util.ConvertToHexString(time)).Append("\n");
                command.Add(0x0C);
                command.AddRange(time);
            }

            if (date != null)
            {
                _trace.Append("0D (Date): ");
                _trace.Append(Util.ConvertToHexString(date)).Append("\n");
                command.Add(0x0D);
                command.AddRange(date);
            }

            if (expiryDate != null)
            {
                _trace.Append("0E (Expiry Date): ");
                _trace.Append(Util.ConvertToHexString(expiryDate)).Append("\n");
                command.Add(0x0E);
                command.AddRange(expiryDate);
            }

            // Only the first payment type byte appears in the trace, but every byte of the array
            // is written.
            if (paymentType != null)
            {
                _trace.Append("19 (Payment Type): ");
                _trace.Append(paymentType[0].ToString("X2")).Append("\n");
                command.Add(0x19);
                command.AddRange(paymentType);
            }

            // The PAN uses the two-digit length form that Parse reads back by masking the low
            // nibble of each prefix byte.
            if (pan != null)
            {
                _trace.Append("22 (PAN): ");
                _trace.Append(Util.ConvertToHexString(pan)).Append("\n");
                command.Add(0x22);
                // Tens and ones digits of the byte count, each ORed with F0. A 10-byte PAN gives
                // F1 F0 and a 9-byte PAN gives F0 F9; the form covers lengths 0 to 99.
                command.Add((byte)((pan.Length / 10) | 0xF0));
                command.Add((byte)((pan.Length % 10) | 0xF0));
                command.AddRange(pan);
            }

            // As with the payment type, only the first byte is traced, while the whole array is
            // written.
            if (resultCode != null)
            {
                _trace.Append("27 (Result Code): ");
                _trace.Append(resultCode[0].ToString("X2")).Append("\n");
                command.Add(0x27);
                command.AddRange(resultCode);
            }

            // Parse reads the TID back as exactly four bytes.
            if (tid != null)
            {
                _trace.Append("29 (TID): ");
                _trace.Append(Util.ConvertToHexString(tid)).Append("\n");
                command.Add(0x29);
                command.AddRange(tid);
            }

            // Reached with a value only when serviceByte is null, because otherwise cc was already
            // written untagged and cleared above. Here it gets tag 49.
            if (cc != null)
            {
                _trace.Append("49 (CC): ");
                _trace.Append(Util.ConvertToHexString(cc)).Append("\n");
                command.Add(0x49);
                command.AddRange(cc);
            }

            // Image fields 70 to 75 follow in ascending tag order, each as its tag plus raw bytes
            // with no length prefix.
            if (imageId != null)
            {
                _trace.Append("70 (Image Id): ");
                _trace.Append(Util.ConvertToHexString(imageId)).Append("\n");
                command.Add(0x70);
                command.AddRange(imageId);
            }

            if (imageSize != null)
            {
                _trace.Append("71 (Image Size): ");
                _trace.Append(Util.ConvertToHexString(imageSize)).Append("\n");
                command.Add(0x71);
                command.AddRange(imageSize);
            }

            if (imageMime != null)
            {
                _trace.Append("72 (Image MIME): ");
                _trace.Append(Util.ConvertToHexString(imageMime)).Append("\n");
                command.Add(0x72);
                command.AddRange(imageMime);
            }

            if (imageEncoding != null)
            {
                _trace.Append("73 (Image Encoding): ");
                _trace.Append(Util.ConvertToHexString(imageEncoding)).Append("\n");
                command.Add(0x73);
                command.AddRange(imageEncoding);
            }

            if (chunkCount != null)
            {
                _trace.Append("74 (Chunk Count): ");
                _trace.Append(Util.ConvertToHexString(chunkCount)).Append("\n");
                command.Add(0x74);
                command.AddRange(chunkCount);
            }

            if (chunkIndex != null)
            {
                _trace.Append("75 (Chunk Index): ");
                _trace.Append(Util.ConvertToHexString(chunkIndex)).Append("\n");
                command.Add(0x75);
                command.AddRange(chunkIndex);
            }

            // Parse reads tag 87 back as exactly two bytes, which is the length ReceiptNumber
            // requires.
            if (receiptNum != null)
            {
                _trace.Append("87 (Receipt Number): ");
                _trace.Append(Util.ConvertToHexString(receiptNum)).Append("\n");
                command.Add(0x87);
                command.AddRange(receiptNum);
            }

            if (extDate != null)
            {
                _trace.Append("AA (Date): ");
                _trace.Append(Util.ConvertToHexString(extDate)).Append("\n");
                command.Add(0xAA);
                command.AddRange(extDate);
            }

            // Written as tag F0 plus every byte of the field, whereas Parse reads only one byte
            // for this tag.
            if (displayDuration != null)
            {
                _trace.Append("F0 (Display Duration): ");
                _trace.Append(Util.ConvertToHexString(displayDuration)).Append("\n");
                command.Add(0xF0);
                command.AddRange(displayDuration);
            }

            // Text lines F1–F8 and then E1–E8 each go out as tag, an AddLLVLength prefix and the
            // text bytes. A 16-byte first line gives F1 F1 F6 followed by the text.
            if (text1Line1 != null)
            {
                _trace.Append("F1 (Text 1 Line 1): ");
                _trace.Append(Util.ConvertToHexString(text1Line1)).Append("\n");
                command.Add(0xF1);
                AddLLVLength(command, text1Line1.Length);
                command.AddRange(text1Line1);
            }

            if (text1Line2 != null)
            {
                _trace.Append("F2 (Text 1 Line 2): ");
                _trace.Append(Util.ConvertToHexString(text1Line2)).Append("\n");
                command.Add(0xF2);
                AddLLVLength(command, text1Line2.Length);
                command.AddRange(text1Line2);
            }

            if (text1Line3 != null)
            {
                _trace.Append("F3 (Text 1 Line 3): ");
                _trace.Append(Util.ConvertToHexString(text1Line3)).Append("\n");
                command.Add(0xF3);
                AddLLVLength(command, text1Line3.Length);
                command.AddRange(text1Line3);
            }

            if (text1Line4 != null)
            {
                _trace.Append("F4 (Text 1 Line 4): ");
                _trace.Append(Util.ConvertToHexString(text1Line4)).Append("\n");
                command.Add(0xF4);
                AddLLVLength(command, text1Line4.Length);
                command.AddRange(text1Line4);
            }

            if (text1Line5 != null)
            {
                _trace.Append("F5 (Text 1 Line 5): ");
                _trace.Append(Util.ConvertToHexString(text1Line5)).Append("\n");
                command.Add(0xF5);
                AddLLVLength(command, text1Line5.Length);
                command.AddRange(text1Line5);
            }

            if (text1Line6 != null)
            {
                _trace.Append("F6 (Text 1 Line 6): ");
                _trace.Append(Util.ConvertToHexString(text1Line6)).Append("\n");
                command.Add(0xF6);
                AddLLVLength(command, text1Line6.Length);
                command.AddRange(text1Line6);
            }

            if (text1Line7 != null)
            {
                _trace.Append("F7 (Text 1 Line 7): ");
                _trace.Append(Util.ConvertToHexString(text1Line7)).Append("\n");
                command.Add(0xF7);
                AddLLVLength(command, text1Line7.Length);
                command.AddRange(text1Line7);
            }

            if (text1Line8 != null)
            {
                _trace.Append("F8 (Text 1 Line 8): ");
                _trace.Append(Util.ConvertToHexString(text1Line8)).Append("\n");
                command.Add(0xF8);
                AddLLVLength(command, text1Line8.Length);
                command.AddRange(text1Line8);
            }

            // The second text block follows the whole first block, so an E line never comes before
            // an F line in the output.
            if (text2Line1 != null)
            {
                _trace.Append("E1 (Text 2 Line 1): ");
                _trace.Append(Util.ConvertToHexString(text2Line1)).Append("\n");
                command.Add(0xE1);
                AddLLVLength(command, text2Line1.Length);
                command.AddRange(text2Line1);
            }

            if (text2Line2 != null)
            {
                _trace.Append("E2 (Text 2 Line 2): ");
                _trace.Append(Util.ConvertToHexString(text2Line2)).Append("\n");
                command.Add(0xE2);
                AddLLVLength(command, text2Line2.Length);
                command.AddRange(text2Line2);
            }

            if (text2Line3 != null)
            {
                _trace.Append("E3 (Text 2 Line 3): ");
                _trace.Append(Util.ConvertToHexString(text2Line3)).Append("\n");
                command.Add(0xE3);
                AddLLVLength(command, text2Line3.Length);
                command.AddRange(text2Line3);
            }

            if (text2Line4 != null)
            {
                _trace.Append("E4 (Text 2 Line 4): ");
                _trace.Append(Util.ConvertToHexString(text2Line4)).Append("\n");
                command.Add(0xE4);
                AddLLVLength(command, text2Line4.Length);
                command.AddRange(text2Line4);
            }

            if (text2Line5 != null)
            {
                _trace.Append("E5 (Text 2 Line 5): ");
                _trace.Append(Util.ConvertToHexString(text2Line5)).Append("\n");
                command.Add(0xE5);
                AddLLVLength(command, text2Line5.Length);
                command.AddRange(text2Line5);
            }

            if (text2Line6 != null)
            {
                _trace.Append("E6 (Text 2 Line 6): ");
                _trace.Append(Util.ConvertToHexString(text2Line6)).Append("\n");
                command.Add(0xE6);
                AddLLVLength(command, text2Line6.Length);
                command.AddRange(text2Line6);
            }

            if (text2Line7 != null)
            {
                _trace.Append("E7 (Text 2 Line 7): ");
                _trace.Append(Util.ConvertToHexString(text2Line7)).Append("\n");
                command.Add(0xE7);
                AddLLVLength(command, text2Line7.Length);
                command.AddRange(text2Line7);
            }

            if (text2Line8 != null)
            {
                _trace.Append("E8 (Text 2 Line 8): ");
                _trace.Append(Util.ConvertToHexString(text2Line8)).Append("\n");
                command.Add(0xE8);
                AddLLVLength(command, text2Line8.Length);
                command.AddRange(text2Line8);
            }

            // Length limits, echo, beep tones, confirmation and dialog control follow the text
            // lines with no length prefix, in the order E0, E9, EA, F9, FB, FC.
            if (minLength != null)
            {
                _trace.Append("E0 (Min Length): ");
                _trace.Append(Util.ConvertToHexString(minLength)).Append("\n");
                command.Add(0xE0);
                command.AddRange(minLength);
            }

            if (maxLength != null)
            {
                _trace.Append("E9 (Max Length): ");
                _trace.Append(Util.ConvertToHexString(maxLength)).Append("\n");
                command.Add(0xE9);
                command.AddRange(maxLength);
            }

            if (echo != null)
            {
                _trace.Append("EA (Echo): ");
                _trace.Append(Util.ConvertToHexString(echo)).Append("\n");
                command.Add(0xEA);
                command.AddRange(echo);
            }

            if (beepTones != null)
            {
                _trace.Append("F9 (Beep Tones): ");
                _trace.Append(Util.ConvertToHexString(beepTones)).Append("\n");
                command.Add(0xF9);
                command.AddRange(beepTones);
            }

            if (confirmation != null)
            {
                _trace.Append("FB (Confirmation): ");
                _trace.Append(Util.ConvertToHexString(confirmation)).Append("\n");
                command.Add(0xFB);
                command.AddRange(confirmation);
            }

            if (dialogControl != null)
            {
                _trace.Append("FC (Dialog Control): ");
                _trace.Append(Util.ConvertToHexString(dialogControl)).Append("\n");
                command.Add(0xFC);
                command.AddRange(dialogControl);
            }

            // The TLV container always comes last. The trace shows its contents as read by
            // TLVList. The bytes sent come from wrapping the raw container in a TLVTag with tag 06
            // and encoding it with ToBERTLV, so TLVTag decides the length form.
            if (tlvConatainer != null)
            {
                _trace.Append("06 (TLV Container):\n");
                TLVList tlvList = new TLVList(tlvConatainer);
                _trace.Append(tlvList.ToString(""));

                TLVTag con = new TLVTag(new byte[] { 0x06 }, tlvConatainer);
                command.AddRange(con.ToBERTLV());
            }

            return command.ToArray();
        }

        /// <summary>
        /// Virtual; true unless overridden.
        /// </summary>
        public virtual bool IsWaitForConclusion
        {
            get { return true; }
        }

        /// <summary>
        /// Reads a body starting at offset, one tag at a time, into the matching fields and the
        /// trace. Field sizes follow from the tag: a fixed size for most tags, a two-digit prefix
        /// for 22, 23 and 8B, a three-digit prefix for 3C and 60, and a BER length for 06. Fields
        /// missing from the message keep their earlier values. Returns APP_OK when the loop reaches
        /// the end, and ZVT_PARSE_ERROR on an unknown tag or on any exception.
        /// </summary>
        public AppError Parse(byte[] command, int offset = 0)
        {
            try
            {
                // The whole array is kept in commandData, including any bytes before offset, not
                // only the part that is parsed.
                commandData = new byte[command.Length];
                Array.Copy(command, commandData, commandData.Length);
                _trace.Clear();
                // Encoding named in the app's ZVT configuration. It is used only to render the 2A,
                // 3C and 8B values as text in the trace; the stored bytes stay raw. An unknown
                // encoding name makes GetEncoding throw, and the catch turns that into
                // ZVT_PARSE_ERROR, after commandData is already set and the trace cleared.
                var enc = Encoding.GetEncoding(AppConfig.getInstance().ZVTConfiguration.Encoding);
                // Each case moves offset past its data, so a well-formed body ends exactly at
                // command.Length. A field cut short makes Array.Copy or an index read throw
                // instead.
                while (offset < command.Length)
                {
                    // The tag byte is consumed here, so every case starts with offset on its first
                    // data byte.
                    byte tag = command[offset++];

                    int length;
                    switch (tag)
                    {
                        // The amount is always six bytes with no length prefix, the same size the
                        // Amount setter builds from twelve digits.
                        case 0x04: // amount
                            amount = new byte[6];
                            Array.Copy(command, offset, amount, 0, 6);
                            offset += 6;
                            _trace.Append("04 (Amount): ");
                            _trace.Append(Util.ConvertToHexString(amount)).Append("\n");
                            break;

                        // BER length: a first byte below 80 is the length itself, 81 means one
                        // length byte follows, and 82 means two follow, high byte first. For
                        // example, 82 01 2C gives 0x012C = 300. Each branch leaves offset on the
                        // last length byte.
                        case 0x06: // TLVContainer 06
                            length = 0;
                            if (command[offset] < 0x80)
                            {
                                length = command[offset];
                            }
                            else if (command[offset] == 0x81)
                            {
                                length = command[++offset];
                            }
                            else if (command[offset] == 0x82)
                            {
                                length = command[++offset] << 8;
                                length += command[++offset];
                            }
                            // Moves from the last length byte to the first value byte, for all
                            // three length forms.
                            ++offset;

                            // Only the value bytes are stored; ToByteArray adds tag 06 and a
                            // length again through TLVTag.
                            tlvConatainer = new byte[length];
                            Array.Copy(command, offset, tlvConatainer, 0, length);
                            _trace.Append("06 (TLV Container): \n");
                            TLVList tlvList = new TLVList(tlvConatainer);
                            _trace.Append(tlvList.ToString(""));

                            offset += length;
                            break;

                        // Fixed sizes read here: trace number, time, original trace number and AA
                        // date take three bytes; date, expiry and card sequence number take two;
                        // TID takes four; VU number fifteen; AID attribute eight.
                        case 0x0B: //Trace number
                            traceNumber = new byte[3];
                            Array.Copy(command, offset, traceNumber, 0, 3);
                            offset += 3;
                            _trace.Append("0B (Trace Number): ");
                            _trace.Append(Util.ConvertToHexString(traceNumber)).Append("\n");
                            break;

                        case 0x0C: //Time
                            time = new byte[3];
                            Array.Copy(command, offset, time, 0, 3);
                            offset += 3;
                            _trace.Append("0C (Time): ");
                            _trace.Append(Util.ConvertToHexString(time)).Append("\n");
                            break;

                        case 0x0D: //Date
                            date = new byte[2];
                            Array.Copy(command, offset, date, 0, 2);
                            offset += 2;
                            _trace.Append("0D (Date): ");
                            _trace.Append(Util.ConvertToHexString(date)).Append("\n");
                            break;

                        case 0x0E: //Expiry
                            expiryDate = new byte[2];
                            Array.Copy(command, offset, expiryDate, 0, 2);
                            offset += 2;
                            _trace.Append("0E (Expiry Date): ");
                            _trace.Append(Util.ConvertToHexString(expiryDate)).Append("\n");
                            break;

                        case 0x17: //Card Sequence Number
                            cardSequenceNum = new byte[2];
                            Array.Copy(command, offset, cardSequenceNum, 0, 2);
                            offset += 2;
                            _trace.Append("17 (Card sequence-number): ");
                            _trace.Append(Util.ConvertToHexString(cardSequenceNum)).Append("\n");
                            break;

                        // Single-byte fields (19, 27, 8A, 8C, F0) are read with offset++ instead
                        // of Array.Copy.
                        case 0x19: // Payment Type
                            paymentType = new byte[1];
                            paymentType[0] = command[offset++];
                            _trace.Append("19 (Payment Type): ").Append(paymentType[0].ToString("X2")).Append("\n");
                            break;

                        case 0x22: // PAN
                            // Only the low nibble of each prefix byte counts, so F1 F6 gives
                            // 1*10+6 = 16 bytes. C# evaluates the left operand of + first, so the
                            // tens byte is always read before the ones byte.
                            length = ((command[offset++] & 0x0F) * 10) + (command[offset++] & 0x0F);
                            pan = new byte[length];
                            Array.Copy(command, offset, pan, 0, length);
                            offset += length;
                            _trace.Append("22 (PAN): ");
                            _trace.Append(Util.ConvertToHexString(pan)).Append("\n");
                            break;

                        case 0x23: // Track 2
                            length = ((command[offset++] & 0x0F) * 10) + (command[offset++] & 0x0F);
                            track2 = new byte[length];
                            Array.Copy(command, offset, track2, 0, length);
                            offset += length;
                            _trace.Append("23 (Track 2): ");
                            _trace.Append(Util.ConvertToHexString(track2)).Append("\n");
                            break;

                        case 0x27: // Result Code
                            resultCode = new byte[1];
                            resultCode[0] = command[offset++];
                            _trace.Append("27 (Result Code): ");
                            _trace.Append(Util.ConvertToHexString(resultCode)).Append("\n");
                            break;

                        case 0x29: // Terminal ID
                            tid = new byte[4];
                            Array.Copy(command, offset, tid, 0, 4);
                            offset += 4;
                            _trace.Append("29 (TID): ");
                            _trace.Append(Util.ConvertToHexString(tid)).Append("\n");
                            break;

                        // Traced twice: as hex and as text in the configured encoding.
                        case 0x2A: // VU-Number
                            vuNumber = new byte[15];
                            Array.Copy(command, offset, vuNumber, 0, 15);
                            offset += 15;
                            _trace.Append("2A (VU-number): ");
                            _trace.Append(Util.ConvertToHexString(vuNumber)).Append(" ");
                            _trace.Append(enc.GetString(vuNumber, 0, vuNumber.Length)).Append("\n");
                            break;

                        case 0x37: // Original trace number for reversal
                            originalTraceNum = new byte[3];
                            Array.Copy(command, offset, originalTraceNum, 0, 3);
                            offset += 3;
                            _trace.Append("37 (Trace-number of the original transaction for reversal): ");
                            _trace.Append(Util.ConvertToHexString(originalTraceNum)).Append("\n");
                            break;

                        case 0x3B: // AID authorisation-attribute
                            aidAuthAttr = new byte[8];
                            Array.Copy(command, offset, aidAuthAttr, 0, 8);
                            offset += 8;
                            _trace.Append("3B (AID authorisation-attribute): ");
                            _trace.Append(Util.ConvertToHexString(aidAuthAttr)).Append("\n");
                            break;

                        case 0x3C: // Additional data / additional text
                            // Three-digit length from the low nibbles: F1 F2 F5 gives 100+20+5 =
                            // 125 bytes of additional data.
                            length = ((command[offset++] & 0x0F) * 100) + ((command[offset++] & 0x0F) * 10) + (command[offset++] & 0x0F);
                            additionalData = new byte[length];
                            Array.Copy(command, offset, additionalData, 0, length);
                            offset += length;
                            _trace.Append("3C (Additional-data/additional-text): ");
                            _trace.Append(Util.ConvertToHexString(additionalData)).Append(" ");
                            _trace.Append(enc.GetString(additionalData, 0, additionalData.Length)).Append("\n");
                            break;

                        // The currency code is read as two bytes. If the same object is later
                        // serialised with a service byte set, ToByteArray writes it untagged and
                        // clears it.
                        case 0x49: // currency code ISO 4217
                            cc = new byte[2];
                            cc[0] = command[offset++];
                            cc[1] = command[offset++];
                            _trace.Append("49 (CC): ");
                            _trace.Append(Util.ConvertToHexString(cc)).Append("\n");
                            break;

                        case 0x60: //Individual totals
                            // Same three-digit length form as tag 3C.
                            length = ((command[offset++] & 0x0F) * 100) + ((command[offset++] & 0x0F) * 10) + (command[offset++] & 0x0F);
                            individualTotals = new byte[length];
                            Array.Copy(command, offset, individualTotals, 0, length);
                            offset += length;
                            _trace.Append("60 (Individual totals): ");
                            _trace.Append(Util.ConvertToHexString(individualTotals)).Append("\n");
                            break;

                        // Exactly two bytes, which is the form ReceiptNumber reads.
                        case 0x87: //Receipt-Number
                            receiptNum = new byte[2];
                            receiptNum[0] = command[offset++];
                            receiptNum[1] = command[offset++];
                            _trace.Append("87 (Receipt Number): ");
                            _trace.Append(Util.ConvertToHexString(receiptNum)).Append("\n");
                            break;

                        case 0x8A: //Card Type
                            cardType = new byte[1];
                            cardType[0] = command[offset++];
                            _trace.Append("8A (Card Type): ");
                            _trace.Append(Util.ConvertToHexString(cardType)).Append("\n");
                            break;

                        case 0x8B: //Card Name
                            // Two-digit length as for the PAN. The text rendering in the trace
                            // leaves out the last byte of the name, and Math.Max keeps the count
                            // at zero for an empty name, so GetString is never given -1.
                            length = ((command[offset++] & 0x0F) * 10) + (command[offset++] & 0x0F);
                            cardName = new byte[length];
                            Array.Copy(command, offset, cardName, 0, length);
                            offset += length;
                            _trace.Append("8B (Card Name): ");
                            _trace.Append(Util.ConvertToHexString(cardName)).Append(" ");
                            _trace.Append(enc.GetString(cardName, 0, Math.Max(0, cardName.Length - 1))).Append("\n");
                            break;

                        case 0x8C: //Card Type ID
                            cardTypeID = new byte[1];
                            cardTypeID[0] = command[offset++];
                            _trace.Append("8C (Card Type ID): ");
                            _trace.Append(Util.ConvertToHexString(cardTypeID)).Append("\n");
                            break;

                        // Read as one byte, although ToByteArray writes however many bytes the
                        // field holds.
                        case 0xF0: // Display Duration
                            displayDuration = new byte[1];
                            displayDuration[0] = command[offset++];
                            _trace.Append("F0 (Display Duration): ");
                            _trace.Append(Util.ConvertToHexString(displayDuration)).Append("\n");
                            break;

                        case 0xAA: //Date
                            extDate = new byte[3];
                            Array.Copy(command, offset, extDate, 0, 3);
                            offset += 3;
                            _trace.Append("AA (Date): ");
                            _trace.Append(Util.ConvertToHexString(extDate)).Append("\n");
                            break;

                        // An unknown tag stops parsing at once. Fields read before it stay set,
                        // and the trace keeps their entries.
                        default:
                            return AppError.ZVT_PARSE_ERROR;
                    }
                }
            }
            catch (Exception)
            {
                // Reads past the end, bad lengths and encoding lookup failures are all reported
                // like an unknown tag, with the fields filled so far left in place.
                return AppError.ZVT_PARSE_ERROR;
            }
            return AppError.APP_OK;
        }

        /// <summary>
        /// Text view of the six amount bytes with two implied decimal places.
        /// </summary>
        public string Amount
        {
            get
            {
                // A null or empty amount reads as "0.00".
                if (amount == null || amount.Length == 0)
                    return "0.00";

                var s = Util.ConvertToHexString(amount);
                
                // The point goes before the last two characters of the helper's text, and leading
                // zeros are kept. If the helper writes two digits per byte, bytes 00 00 00 00 12
                // 50 read as 0000000012.50.
                return s.Insert(s.Length - 2, ".");
            }
            set
            {
                // Both separators are removed, not converted, so the text is taken to carry two
                // decimals. "12.50" becomes 1250, but "12.5" becomes 125, which reads back as
                // 1.25.
                value = value.Replace(",",""); 
                value = value.Replace(".","");
                // Left-pads with zeros to twelve digits, which ConvertHexStringToByteArray packs
                // into six bytes: "1250" becomes 000000001250.
                while (value.Length != 12)
                {
                    value = value.Insert(0, "0");
                }
                amount = Util.ConvertHexStringToByteArray(value);
            }
        }

        /// <summary>
        /// Interprets the two receipt bytes as four decimal digits, one per nibble.
        /// </summary>
        public UInt16 ReceiptNumber
        { 
            get 
            {
                if (receiptNum != null && receiptNum.Length == 2)
                {
                    // Bytes 12 34 combine to 0x1234, whose X4 text "1234" is then parsed as
                    // decimal 1234. If any nibble is A–F, TryParse fails and sets i to 0, so 0 is
                    // returned.
                    UInt16 i = (UInt16)(receiptNum[0] << 8 | receiptNum[1]);
                    UInt16.TryParse(i.ToString("X4"), out i);
                    return i;
                }
                else
                {
                    // A missing receipt number, or one whose length is not two, also gives 0, so 0
                    // cannot be told apart from a failed read.
                    return 0;
                }
            }
        }

        /// <summary>
        /// These getters return the field arrays themselves, not copies. Writing into a returned
        /// array changes what ToByteArray sends next.
        /// </summary>
        public byte[] CommandData { get { return commandData; } }

        public byte[] TlvContainer { get { return tlvConatainer; } }

        public byte[] Password { get { return password;} }

        public byte[] ConfigByte { get { return configByte; } }

        public byte[] Timeout { get { return timeout; } }

        public byte[] MaxStatusinfoCounter { get { return maxStatusinfoCounter; } }

        public byte[] ServiceByte { get { return serviceByte; } }

        public byte[] TraceNumber { get { return traceNumber; } }

        public byte[] Time { get { return time; } }

        public byte[] Date { get { return date; } }

        public byte[] ExpiryDate { get { return expiryDate; } }

        public byte[] CardSequenceNum { get { return cardSequenceNum; } }

        public byte[] PaymentType { get { return paymentType; } }

        public byte[] Pan { get { return pan; } }

        public byte[] Track2 { get { return track2; } }

        public byte[] ResultCode { get { return resultCode; } }

        public byte[] Tid { get { return tid; } }

        public byte[] VuNumber { get { return vuNumber; } }

        public byte[] OriginalTraceNum { get { return originalTraceNum; } }

        public byte[] AidAuthAttr { get { return aidAuthAttr; } }

        public byte[] AdditionalData { get { return additionalData; } }

        /// <summary>
        /// Null after a ToByteArray call that wrote cc in front of the service byte, because that
        /// call clears the field.
        /// </summary>
        public byte[] CC { get { return cc; } }

        public byte[] IndividualTotals { get { return individualTotals; } }

        public byte[] ReceiptNum { get { return receiptNum; } }

        public byte[] CardType { get { return cardType; } }

        public byte[] CardTypeID { get { return cardTypeID; } }

        public byte[] CardName { get { return cardName; } }

        public byte[] ExtDate { get { return extDate; } }

        public byte[] DisplayDuration { get { return displayDuration; } }

        public byte[] DialogControl { get { return dialogControl; } }

        /// <summary>
        /// Protected, so only subclasses create instances. _trace must exist before GetTrace,
        /// ToByteArray or either Parse run, and this constructor is the only place in this class
        /// that sets it.
        /// </summary>
        protected ZVTBaseCommand()
        {
            _trace = new StringBuilder();
        }


        /// <summary>
        /// Expects the list to start with two header bytes and inserts the body length at index 2,
        /// counting everything after those two bytes before the insert. Below 255 the length is one
        /// byte. Otherwise FF is inserted, then the low byte, then the high byte, so a 300-byte
        /// body gets FF 2C 01. Call it once, after the body is complete, because bytes added later
        /// are not counted.
        /// </summary>
        protected void AddZVTLength(List<byte> command)
        {
            int length = command.Count - 2;
            if (length < 255)
            {
                command.Insert(2, (byte)length);
            }
            else
            {
                command.Insert(2, (byte)0xFF);
                command.Insert(3, (byte)length);
                command.Insert(4, (byte)(length >> 8));
            }
        }

        /// <summary>
        /// Appends a length as two bytes, each with F in the high nibble and one decimal digit in
        /// the low nibble: 25 gives F2 F5 and 7 gives F0 F7. The tens value is not limited, so only
        /// lengths up to 99 keep one digit per byte.
        /// </summary>
        protected void AddLLVLength(List<byte> command, int length)
        {
            byte tensDigit = (byte)((length / 10) | 0xF0);
            byte onesDigit = (byte)((length % 10) | 0xF0);
            command.Add(tensDigit);
            command.Add(onesDigit);
        }
    }
}
