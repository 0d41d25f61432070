/*
 * Turns an intermediate status message received from the payment terminal into an object that
 * carries a display text, an optional timeout and a trace. ParseStatic checks the two tag bytes
 * and reads the status byte at index 2. SetTextFromIntermidiateStatus maps that byte to a fixed
 * text. When more bytes follow, the timeout is read at index 3 and the rest is handed to the
 * base-class parser from index 4. If the resulting TLV block holds tag 0x24, the text is replaced
 * by the lines found in its 0x07 subtags. The trace is built once, during parsing, and GetTrace
 * later returns it behind a header line.
 */
using System;
using System.Linq;
using System.Text;
using QUALARA.Configuration;
using QUALARA.Configuration.App;

namespace QUALARA.IO.Protocols.ZVT.Commands
{
    public class ZVTIntermediateStatusCommand : ZVTBaseCommand
    {
        /// <summary>
        /// Two-byte identifier that ParseStatic compares against the first two received bytes and
        /// that GetTag returns. It is one shared static array, so writing into its elements would
        /// affect every instance and every later parse.
        /// </summary>
        public static readonly byte[] Tag = { 0x04, 0xff };

        /// <summary>
        /// Assigned only when the message is longer than three bytes; for a three-byte message it
        /// keeps the default value 0.
        /// </summary>
        public byte TimeoutMin { get; private set; }
        /// <summary>
        /// Raw status byte taken from index 2; it selects the fixed text and is printed in the
        /// trace as two hex digits.
        /// </summary>
        public byte IntermidiateStatus { get; private set; }
        /// <summary>
        /// Ends up holding either the fixed text chosen from the status byte, or, when TLV tag 0x24
        /// is present, only the concatenated 0x07 lines with each line ending in a newline.
        /// </summary>
        public string NotificationText { get; private set; }

        /// <summary>
        /// Filled only inside ParseStatic. An instance created any other way therefore yields only
        /// the header line from GetTrace.
        /// </summary>
        private StringBuilder _trace;

        public ZVTIntermediateStatusCommand()
        {
            _trace = new StringBuilder();
        }
        
        /// <summary>
        /// Returns null instead of throwing when the input is shorter than three bytes or does not
        /// start with Tag. A non-null result always has IntermediateStatus and NotificationText
        /// set.
        /// </summary>
        public static IZVTCommand ParseStatic(byte[] command)
        {
            // Three bytes is the minimum: the two tag bytes plus the status byte at index 2.
            if (command.Length < 3)
            {
                return null;
            }

            if (command[0] != Tag[0] || command[1] != Tag[1])
            {
                return null;
            }

            var cmd = new ZVTIntermediateStatusCommand();
            cmd.NotificationText = "";
            cmd.IntermidiateStatus = command[2];
            // Example: status 0x15 sets the text to "Incorrect PIN", and the next line traces
            // "Status byte: 15(Incorrect PIN)". Tag 0x24 text read below can still replace it.
            cmd.SetTextFromIntermidiateStatus(cmd.IntermidiateStatus);
            cmd._trace.Append("Status byte: " + cmd.IntermidiateStatus.ToString("X2") + "(" + cmd.NotificationText + ")\n");
            // A message of exactly three bytes stops here with the table text. Longer messages
            // carry a timeout byte followed by a block for the base-class parser.
            if (command.Length > 3)
            {
                cmd.TimeoutMin = command[3];
                cmd._trace.Append("Timeout (min): " + cmd.TimeoutMin + "\n");


                // Base parsing starts at index 4, after the two tag bytes, the status byte and the
                // timeout byte. tlvConatainer is read immediately after this call.
                cmd.Parse(command, 4);
                // Captures the base-class trace at this point. GetTrace later returns only _trace,
                // so base fields appear in the trace only through this copy.
                cmd._trace.Append(cmd.GetBaseTrace());

                // special handling of the tag 24 "notification/status output"

                var tlvList = new TLVList();
                tlvList.Parse(cmd.tlvConatainer);
                // Tag 0x24 holds nested TLV data. Without it, the table text from the status byte
                // remains the result.
                var tlvTagText = tlvList.GetTag(0x24);
                if (tlvTagText == null)
                {
                    return cmd;
                }

                // From here on the table text is discarded. If tag 0x24 contains no 0x07 subtag,
                // the text ends up empty.
                cmd.NotificationText = "";
                var innerTlvContainer = new TLVList();
                innerTlvContainer.Parse(tlvTagText.Value);

                // Text bytes are decoded with the encoding named in the ZVT configuration.
                // Encoding.GetEncoding throws for a name it does not know, and that exception
                // leaves ParseStatic.
                Encoding encoding = System.Text.Encoding.GetEncoding(AppConfig.getInstance().ZVTConfiguration.Encoding);
                

                // Subtags other than 0x07 are skipped. Each 0x07 value becomes one line, so two
                // subtags decoding to "Line1" and "Line2" give "Line1\nLine2\n".
                foreach (TLVTag tag in innerTlvContainer)
                {
                    if (tag.TagEquals(0x07))
                    {
                        String line = encoding.GetString(tag.Value, 0, tag.Value.Length) + "\n";
                        cmd.NotificationText += line;
                    }
                }



            }

            return cmd;
        }

        /// <summary>
        /// Gives the static parser access to the base-class trace. Calling GetTrace on the instance
        /// would dispatch to the override below, which returns _trace instead.
        /// </summary>
        private string GetBaseTrace()
        {
            return base.GetTrace();
        }

        /// <summary>
        /// Maps the status byte to a fixed text through a chain of checks. Each check returns right
        /// after assigning, and the final line covers every unlisted value, so exactly one
        /// assignment happens per call.
        /// </summary>
        private void SetTextFromIntermidiateStatus(byte status)
        {

            if (status == 0x00)
            {
                NotificationText = "PT is waiting for amount-confirmation";
                return;
            }

            // Several codes share a text: 0x01 and 0x02 both ask to watch the PIN pad, and 0x0E
            // and 0x17 both show "Please wait...".
            if (status == 0x01)
            {
                NotificationText = "Please watch PIN-Pad";
                return;
            }

            if (status == 0x02)
            {
                NotificationText = "Please watch PIN-Pad";
                return;
            }

            if (status == 0x03)
            {
                NotificationText = "Not accepted";
                return;
            }

            if (status == 0x04)
            {
                NotificationText = "PT is waiting for response from FEP";
                return;
            }

            if (status == 0x05)
            {
                NotificationText = "PT is sending auto-reversal";
                return;
            }

            if (status == 0x06)
            {
                NotificationText = "PT is sending post-bookings";
                return;
            }

            if (status == 0x07)
            {
                NotificationText = "Card not admitted";
                return;
            }

            if (status == 0x08)
            {
                NotificationText = "Card unknown / undefined";
                return;
            }

            if (status == 0x09)
            {
                NotificationText = "Expired card";
                return;
            }

            if (status == 0x0a)
            {
                NotificationText = "Insert card";
                return;
            }

            if (status == 0x0b)
            {
                NotificationText = "Please remove card!";
                return;
            }

            if (status == 0x0c)
            {
                NotificationText = "Card not readable";
                return;
            }

            if (status == 0x0d)
            {
                NotificationText = "Processing error";
                return;
            }

            if (status == 0x0e)
            {
                NotificationText = "Please wait...";
                return;
            }

            if (status == 0x0f)
            {
                NotificationText = "PT is commencing an automatic end-of-day batch";
                return;
            }

            // Codes 0x10 to 0x1D continue the block without gaps. Codes 0x1E to 0x25 have no entry
            // and fall through to the default text at the end.
            if (status == 0x10)
            {
                NotificationText = "Invalid card";
                return;
            }

            if (status == 0x11)
            {
                NotificationText = "Balance display";
                return;
            }

            if (status == 0x12)
            {
                NotificationText = "System malfunction";
                return;
            }

            if (status == 0x13)
            {
                NotificationText = "Payment not possible";
                return;
            }

            if (status == 0x14)
            {
                NotificationText = "Credit not sufficient";
                return;
            }

            if (status == 0x15)
            {
                NotificationText = "Incorrect PIN";
                return;
            }

            if (status == 0x16)
            {
                NotificationText = "Limit not sufficient";
                return;
            }

            if (status == 0x17)
            {
                NotificationText = "Please wait...";
                return;
            }

            if (status == 0x18)
            {
                NotificationText = "PIN try limit exceeded";
                return;
            }

            if (status == 0x19)
            {
                NotificationText = "Card-data incorrect";
                return;
            }

            if (status == 0x1a)
            {
                NotificationText = "Service-mode";
                return;
            }

            if (status == 0x1b)
            {
                NotificationText = "Approved. Please fill-up";
                return;
            }

            if (status == 0x1c)
            {
                NotificationText = "Approved. Please take goods";
                return;
            }

            if (status == 0x1d)
            {
                NotificationText = "Declined";
                return;
            }

            // Codes 0x26 to 0x2C form a second block without gaps.
            if (status == 0x26)
            {
                NotificationText = "PT is waiting for input of the mobile-number";
                return;
            }

            if (status == 0x27)
            {
                NotificationText = "PT is waiting for repeat of mobile number";
                return;
            }

            if (status == 0x28)
            {
                NotificationText = "Currency selection, please wait...";
                return;
            }

            if (status == 0x29)
            {
                NotificationText = "Language selection, please wait...";
                return;
            }

            if (status == 0x2a)
            {
                NotificationText = "For loading please insert card";
                return;
            }

            if (status == 0x2b)
            {
                NotificationText = "Emergency transaction, please wait";
                return;
            }

            if (status == 0x2c)
            {
                NotificationText = "Application selection, please wait";
                return;
            }

            // Codes 0x41 to 0x5D mostly repeat the text of the code 0x40 lower and add a second
            // line asking to remove the card. Example: 0x55 mirrors 0x15 and gives "Incorrect
            // PIN\nPlease remove card!".
            if (status == 0x41)
            {
                NotificationText = "Please watch PIN-Pad\nPlease remove card!";
                return;
            }

            if (status == 0x42)
            {
                NotificationText = "Please watch PIN-Pad\nPlease remove card!";
                return;
            }

            if (status == 0x43)
            {
                NotificationText = "Not accepted\nPlease remove card!";
                return;
            }

            if (status == 0x44)
            {
                NotificationText = "PT is waiting for response from FEP\nPlease remove card!";
                return;
            }

            if (status == 0x45)
            {
                NotificationText = "PT is sending auto-reversal\nPlease remove card!";
                return;
            }

            if (status == 0x46)
            {
                NotificationText = "PT is sending post-booking\nPlease remove card!";
                return;
            }

            if (status == 0x47)
            {
                NotificationText = "Card not admitted\nPlease remove card!";
                return;
            }

            if (status == 0x48)
            {
                NotificationText = "Card unknown / undefined\nPlease remove card!";
                return;
            }

            if (status == 0x49)
            {
                NotificationText = "Expired card\nPlease remove card!";
                return;
            }

            // 0x4A and 0x4B do not follow the mirror pattern: 0x4A gives an empty text, and 0x4B
            // gives only the remove-card line.
            if (status == 0x4a)
            {
                NotificationText = "";
                return;
            }

            if (status == 0x4b)
            {
                NotificationText = "Please remove card!";
                return;
            }

            if (status == 0x4c)
            {
                NotificationText = "Card not readable\nPlease remove card!";
                return;
            }

            if (status == 0x4d)
            {
                NotificationText = "Processing error\nPlease remove card!";
                return;
            }

            if (status == 0x4e)
            {
                NotificationText = "Please wait\nPlease remove card!";
                return;
            }

            if (status == 0x4f)
            {
                NotificationText = "PT is commencing an automatic end-of-day batch\nPlease remove card!";
                return;
            }

            if (status == 0x50)
            {
                NotificationText = "Invalid card\nPlease remove card!";
                return;
            }

            if (status == 0x51)
            {
                NotificationText = "Balance display\nPlease remove card!";
                return;
            }

            if (status == 0x52)
            {
                NotificationText = "System malfunction\nPlease remove card!";
                return;
            }

            if (status == 0x53)
            {
                NotificationText = "Payment not possible\nPlease remove card!";
                return;
            }

            if (status == 0x54)
            {
                NotificationText = "Credit not sufficient\nPlease remove card!";
                return;
            }

            if (status == 0x55)
            {
                NotificationText = "Incorrect PIN\nPlease remove card!";
                return;
            }

            if (status == 0x56)
            {
                NotificationText = "Limit not sufficient\nPlease remove card!";
                return;
            }

            if (status == 0x57)
            {
                NotificationText = "Please wait...\nPlease remove card!";
                return;
            }

            if (status == 0x58)
            {
                NotificationText = "PIN try limit exceeded\nPlease remove card!";
                return;
            }

            if (status == 0x59)
            {
                NotificationText = "Card-data incorrect\nPlease remove card!";
                return;
            }

            if (status == 0x5a)
            {
                NotificationText = "Service-mode\nPlease remove card!";
                return;
            }

            if (status == 0x5b)
            {
                NotificationText = "Approved. Please fill-up\nPlease remove card!";
                return;
            }

            if (status == 0x5c)
            {
                NotificationText = "Approved. Please take goods\nPlease remove card!";
                return;
            }

            if (status == 0x5d)
            {
                NotificationText = "Declined\nPlease remove card!";
                return;
            }

            // 0x66 and 0x67 mirror 0x26 and 0x27 in the same way, with the remove-card line added.
            if (status == 0x66)
            {
                NotificationText = "PT is waiting for input of the mobil-number\nPlease remove card!";
                return;
            }

            if (status == 0x67)
            {
                NotificationText = "PT is waiting for repeat of the mobil-number\nPlease remove card!";
                return;
            }

            // 0x68 and 0x69 have their own single-line texts and are not mirrors of lower codes.
            if (status == 0x68)
            {
                NotificationText = "PT has detected customer card insertion";
                return;
            }

            if (status == 0x69)
            {
                NotificationText = "Please select DCC";
                return;
            }

            // Codes 0xC7 to 0xCC form a separate block of terminal activity messages.
            if (status == 0xc7)
            {
                NotificationText = "PT is waiting for input of the mileage";
                return;
            }

            if (status == 0xc8)
            {
                NotificationText = "PT is waiting for cashier";
                return;
            }

            if (status == 0xc9)
            {
                NotificationText = "PT is commencing an automatic diagnosis";
                return;
            }

            if (status == 0xca)
            {
                NotificationText = "PT is commencing an automatic initialisa-tion";
                return;
            }

            if (status == 0xcb)
            {
                NotificationText = "Merchant-journal full";
                return;
            }

            if (status == 0xcc)
            {
                NotificationText = "Debit advice not possible, PIN required";
                return;
            }

            // Only 0xD2 and 0xD3 are listed in the 0xD0 range.
            if (status == 0xd2)
            {
                NotificationText = "Connecting dial-up";
                return;
            }

            if (status == 0xd3)
            {
                NotificationText = "Dial-up connection made";
                return;
            }

            // Codes 0xE0 to 0xE2 cover selection and cleaning-card prompts.
            if (status == 0xe0)
            {
                NotificationText = "PT is waiting for application-selection";
                return;
            }

            if (status == 0xe1)
            {
                NotificationText = "PT is waiting for language-selection";
                return;
            }

            if (status == 0xe2)
            {
                NotificationText = "PT requests to use the cleaning card";
                return;
            }

            // Codes 0xF1 to 0xF3 close the table.
            if (status == 0xf1)
            {
                NotificationText = "Offline";
                return;
            }

            if (status == 0xf2)
            {
                NotificationText = "Online";
                return;
            }

            if (status == 0xf3)
            {
                NotificationText = "Offline transaction";
                return;
            }

            // Default text for every value not listed above, for example 0x1E, 0x40 or 0xFF.
            NotificationText = "no appropriate ZVT status code matches the status. See TLV tags 24 and 07";
        }
        
        /// <summary>
        /// The instance itself is not used. Parsing always builds a new object through ParseStatic,
        /// or returns null.
        /// </summary>
        public override IZVTCommand Parse(byte[] command)
        {
            return ParseStatic(command);
        }

        /// <summary>
        /// Starts with the tag as hex text: BitConverter gives "04-FF", and removing the dashes
        /// leaves "04FF". A title follows, then the lines gathered during parsing. The Equals check
        /// compares array references, and GetTag returns that same array, so the header is written.
        /// </summary>
        public override string GetTrace()
        {
            StringBuilder builder = new StringBuilder();
            if (GetTag().Equals(Tag))
            {
                builder.Append(BitConverter.ToString(GetTag()).Replace("-", string.Empty));
                builder.Append(" Intermediate Status\n");
            }

            builder.Append(this._trace);

            return builder.ToString();
        }

        public override byte[] GetTag()
        {
            return Tag;
        }
    }
}
