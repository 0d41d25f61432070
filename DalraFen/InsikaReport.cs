/*
 * Builds INSIKA report and booked-months command APDUs for a smart-card TIM, sends them through
 * the inherited SmartCardExchange, and decodes the tag-length-value responses into report state
 * that callers read through getters. Each Report* method stamps the current date and time into a
 * fixed APDU template and stores a Base64 copy of the request data. It then parses the reply with
 * ParseReport, which hands each container tag to ParseContainer, and stores a Base64 copy of the
 * response. GetDataTIMBookedMonths resets the nine containers and decodes the start month and
 * month offsets into display strings. Failures set ExceptionMessage and return false.
 */
using System;
using System.Runtime.InteropServices;
using PCSC.Iso7816;

namespace DalraFen
{
    /// <summary>
    /// Keeps the outcome of the most recent report or booked-months query; every command overwrites
    /// the shared fields, so getters reflect only the last successful call.
    /// </summary>
    public class InsikaReport : InsikaTransaction
    {
        /// <summary>
        /// Filled from tag 0xCD by ParseBookedMonths and used as the base for every booked-month
        /// offset.
        /// </summary>
        int startMonth = 0;
        int startYear  = 0;

        /// <summary>
        /// One display string per byte of tag 0xCF, formatted as "+ offset | MM/YYYY".
        /// </summary>
        string[] bookedMonths = null;

        /// <summary>
        /// Set only by a successful ReportSpan; ReportTIMActivate and Report reset both to null.
        /// </summary>
        String dateBegin = null;
        String dateEnd   = null;
        
        /// <summary>
        /// Local date (yyyyMMdd) and time (HHmm) text stamped into the last report APDU, captured
        /// before the card is contacted.
        /// </summary>
        String reportDate = null;
        String reportTime = null;

        /// <summary>
        /// Big-endian values from tags 0xD2 and 0xD3 of the last parsed report.
        /// </summary>
        UInt32 firstBookingSequenceNummer = 0U;
        UInt32 lastBookingSequenceNummer  = 0U;

        /// <summary>
        /// Base64 of the APDU data field sent, and of the card reply without its final two bytes.
        /// </summary>
        String reportBase64Request  = null;
        String reportBase64Response = null;

        /// <summary>
        /// Nine slots indexed by container tag 0xE1..0xE9 minus 0xE1; the constructor fills every
        /// slot before any method writes to one.
        /// </summary>
        protected ReportContainer[] reportContainers = new ReportContainer[9];

        /// <summary>
        /// Zeroes totals, counters and flags in all nine containers, then presets the tax rate of
        /// indices 0, 1, 2, 4 and 5; indices 3 and 6..8 keep rate 0.
        /// </summary>
        private void ClearReportContainers()
        {
            for (int i=0; i < reportContainers.Length; i++)
            {
                reportContainers[i].Turnover = 0;
                reportContainers[i].NegativeTurnover = 0;
                reportContainers[i].ValueAddedTax = 0;
                reportContainers[i].ValueAddedTaxRate = 0;
                reportContainers[i].BookingsCounter = 0;
                reportContainers[i].FlagTurnoverOverflow = false;
                reportContainers[i].FlagChangeAddedTaxRate = false;

                switch(i)
                {
                    case 0:
                        reportContainers[i].ValueAddedTaxRate = 1900;
                        break;
                    
                    case 1:
                        reportContainers[i].ValueAddedTaxRate = 700;
                        break;
                    
                    case 2:
                        // Index 2 gets all bits set, so its preset differs from the 0 of the
                        // unlisted indices.
                        reportContainers[i].ValueAddedTaxRate = 0xFFFFFFFF;
                        break;
                    
                    case 3:
                        reportContainers[i].ValueAddedTaxRate = 0;
                        break;
                    
                    case 4:
                        reportContainers[i].ValueAddedTaxRate = 1070;
                        break;
                    
                    case 5:
                        reportContainers[i].ValueAddedTaxRate = 550;
                        break;
                }
            }
        }

        /// <summary>
        /// Walks a TLV reply from byte 0, each entry being one tag byte, one length byte and that
        /// many value bytes, until a tag position holds 0x90. Only tags 0xCD and 0xCF are accepted,
        /// and any other tag throws. 0xCF depends on startYear and startMonth, so 0xCD must come
        /// before it in the reply.
        /// </summary>
        private void ParseBookedMonths(Byte[] receiveBuffer)
        {
            int i= 0;
            int start_i;
            int end_i;
            int tagValue;
            int monthValue;
            string buffer = null;
            byte tag;

            tag = receiveBuffer[0];

            while (0x90 != tag)
            {
                byte tl = receiveBuffer[i+1];

                switch(tag)
                {
                    // Value bytes are printed as two hex digits each and read back as decimal, so
                    // bytes 0x12 0x34 0x05 give "123405", which yields year 1234 and month 5.
                    case 0xCD:
                        start_i = i + 2;
                        end_i   = i + tl + 2;
                        for (int k = start_i; k < end_i; k++)
                            buffer += string.Format("{0, 2:X2}", receiveBuffer[k]);
                        this.startYear = Convert.ToInt32(buffer.Substring(0, 4));
                        this.startMonth = Convert.ToInt32(buffer.Substring(4));
                        break;

                    // Each value byte is a month offset from the start month; a reply with tl = 3
                    // yields three strings.
                    case 0xCF:
                        bookedMonths = new string[tl];
                        int idx = 0;
                        start_i = i + 2;
                        end_i = i + tl + 2;
                        for (int k = start_i; k < end_i; k++)
                        {
                            tagValue = Convert.ToInt32(receiveBuffer[i + 2 + idx]);
                            this.bookedMonths[idx] = "+" + string.Format("{0, 3}", tagValue) + " | ";
                            int yearCarry = 0;
                            // Whole years are split off first, e.g. offset 14 gives yearCarry 1
                            // and remaining offset 2.
                            if (tagValue >= 12)
                            {
                                int res = tagValue / 12;
                                yearCarry = res;
                                tagValue = (res * -12) + tagValue;
                            }
                            int sum = tagValue + startMonth;
                            // With startMonth 11 and remaining offset 2 the sum is 13, so one more
                            // year is carried and the month becomes 13 % 12 = 1; a sum of exactly
                            // 12 stays month 12.
                            if (sum > 12)
                            {
                                yearCarry++;
                                monthValue = sum % 12;
                            }
                            else
                            {
                                monthValue = sum;
                            }
                            this.bookedMonths[idx] += String.Format("{0, 0:D2}/{1, 4:D4}", monthValue, startYear + yearCarry);


                            idx++;
                        }
                        break;

                    default:
                        throw new Exception("Unerwarteter Befehl<Tag>");
                }
                // Jumps to the next tag, which is the byte just after this entry's value.
                i = end_i;
                tag = receiveBuffer[i];
            }
        }

        /// <summary>
        /// Decodes a report reply as a run of TLV entries (tag, one length byte, value) ending at a
        /// 0x90 tag byte, storing each field in the inherited or local state. Unknown tags throw,
        /// and the caller turns that into ExceptionMessage. After the loop it keeps a Base64 copy
        /// of everything except the last two bytes.
        /// </summary>
        private void ParseReport(Byte[] receiveBuffer)
        {
            int i = 0;
            int tl, buffer_i;
            UInt32 value;
            UInt32 endOfDaySequenceNumber = 0;
            String buffer = null;
            byte tag;

            Byte[] signatur;

            tag = receiveBuffer[0];

            while (0x90 != tag)
            {
                tl = receiveBuffer[i+1];
                switch(tag)
                {
                    case 0xC0:
                        LifeCycle = receiveBuffer[i+2];
                        break;

                    // Each value byte becomes one char, so the tax payer id is read as single-byte
                    // text.
                    case 0xC4:
                        for (buffer_i = i + 2; buffer_i < i + tl + 2; buffer_i++)
                            buffer += (char) receiveBuffer[buffer_i];
                        TaxPayerId = buffer;
                        break;

                    // Tag 0xC5 is accepted but its value is skipped.
                    case 0xC5:
                        break;

                    // Unsigned big-endian accumulation: bytes 0x01 0x02 give 0x0102 = 258.
                    case 0xCC:
                        for (value = 0, buffer_i = i + 2; buffer_i < i + tl + 2; buffer_i++)
                        {
                            value = receiveBuffer[buffer_i] | (value << 8);
                            endOfDaySequenceNumber = value;
                        }
                        EndOfDaySeqeneceNumber = endOfDaySequenceNumber;
                        break;

                    case 0xD2:
                        firstBookingSequenceNummer = 0;
                        for (value = 0, buffer_i = i + 2; buffer_i < i + tl + 2; buffer_i++)
                        {
                            value = receiveBuffer[buffer_i] | (value << 8);
                            firstBookingSequenceNummer = value;
                        }
                        break;

                    case 0xD3:
                        lastBookingSequenceNummer = 0;
                        for(value = 0, buffer_i = i + 2; buffer_i < i + tl + 2; buffer_i++)
                        {
                            value = receiveBuffer[buffer_i] | (value << 8);
                            lastBookingSequenceNummer = value;
                        }
                        break;

                    // A container tag maps to slot (tag & 0xF) - 1, so 0xE1 maps to 0 and 0xE9
                    // maps to 8. ParseContainer advances i past the whole container itself, so the
                    // loop continues here and skips the common advance below.
                    case 0xE1:
                    case 0xE2:
                    case 0xE3:
                    case 0xE4:
                    case 0xE5:
                    case 0xE6:
                    case 0xE7:
                    case 0xE8:
                    case 0xE9:
                        ParseContainer(receiveBuffer, ((tag & 0xF) - 1), tl, ref i);
                        tag = receiveBuffer[i];
                        continue;

                    // Copies the raw signature bytes unchanged into the inherited Signature.
                    case 0x9E:
                        signatur = new Byte[tl];
                        var idx_out = 0;
                        for (buffer_i = i + 2; buffer_i < (i + tl + 2); buffer_i++)
                        {
                            signatur[idx_out] = receiveBuffer[buffer_i];
                            idx_out++;
                        }
                        Signature = signatur;
                        break;

                    default:
                        throw new Exception("Unerwarteter Befehl<Tag>");
                }
                // Skips the tag byte, the length byte and tl value bytes.
                i = tl + i + 2;
                tag = receiveBuffer[i];
            }

            // Drops the final two bytes, the ones that follow the 0x90 end marker position, before
            // encoding to Base64.
            Byte[] _reportBase64Response = new Byte[receiveBuffer.Length - 2];
            for (i = 0; i < receiveBuffer.Length - 2; i++)
                _reportBase64Response[i] = receiveBuffer[i];
            reportBase64Response = Convert.ToBase64String(_reportBase64Response);
        }

        /// <summary>
        /// Parses the nested TLV entries inside one container into reportContainers[i]. On entry
        /// offset points at the container tag; it moves 2 bytes to the first inner tag and loops
        /// until tgLength bytes are consumed. Through the ref parameter it leaves offset at the
        /// byte just after the container, so ParseReport reads its next tag there.
        /// </summary>
        private void ParseContainer(Byte[] receiveBuffer, int i, int tgLength, ref int offset)
        {
            Byte tl;
            int j, buffer_i;

            String buffer_turnover       = null;
            String buffer_negTurnover    = null;
            String buffer_vat            = null;

            offset += 2;
            buffer_i = offset;
            byte tag = receiveBuffer[buffer_i];
            int end_i = buffer_i + tgLength;

            for (; buffer_i < end_i;)
            {
                tl = receiveBuffer[offset + 1];

                switch(tag)
                {
                    // Hex digits of the value minus the last digit, read as decimal: bytes 0x00
                    // 0x12 0x34 0x5C give "0012345C", which becomes "0012345" and then 12345.
                    case 0xD8:
                        for (j = offset + 2; j < (offset + tl + 2); j++)
                            buffer_turnover += string.Format("{0, 2:X2}", receiveBuffer[j]);
                        this.reportContainers[i].Turnover = Convert.ToInt64(buffer_turnover.Substring(0, buffer_turnover.Length - 1));
                        break;

                    case 0xD9:
                        for (j = offset + 2; j < (offset + tl + 2); j++)
                            buffer_negTurnover += string.Format("{0, 2:X2}", receiveBuffer[j]);
                        this.reportContainers[i].NegativeTurnover = Convert.ToInt64(buffer_negTurnover.Substring(0, buffer_negTurnover.Length - 1));
                        break;

                    // Hex digits are read as a decimal rate, so bytes 0x19 0x00 give 1900, the
                    // same scale as the presets in ClearReportContainers.
                    case 0xDB:
                        for (j = offset + 2; j < (offset + tl + 2); j++)
                            buffer_vat += string.Format("{0, 2:X2}", receiveBuffer[j]);
                        this.reportContainers[i].ValueAddedTaxRate = (UInt32)Convert.ToInt32(buffer_vat);
                        break;

                    case 0xDC:
                        this.reportContainers[i].BookingsCounter = 0;
                        for (j = offset + 2; j < (offset + tl + 2); j++)
                            this.reportContainers[i].BookingsCounter = receiveBuffer[j] | (this.reportContainers[i].BookingsCounter << 8);
                        break;

                    // Presence alone sets this flag; the entry's value bytes are still skipped by
                    // the common advance.
                    case 0xDD:
                        this.reportContainers[i].FlagTurnoverOverflow = true;
                        break;

                    case 0xDE:
                        this.reportContainers[i].FlagChangeAddedTaxRate = true;
                        break;

                    default:
                        throw new Exception("Unerwarteter Befehl<Tag>");
                }

                // Moves to the next inner entry, or just past the container when the loop ends.
                offset += tl + 2;
                buffer_i = offset;
                tag = receiveBuffer[buffer_i];
            }
        }

        protected String GetReportRequest()
        {
            return reportBase64Request;
        }

        protected String GetReportResponse()
        {
            return reportBase64Response;
        }

        /// <summary>
        /// Creates all nine containers, so ClearReportContainers and the parsers can write into
        /// every slot.
        /// </summary>
        public InsikaReport()
            : base()
        {
            for (int i = 0; i < reportContainers.Length; i++)
                reportContainers[i] = new ReportContainer();
        }

        public String GetDateBegin()
        {
            return dateBegin;
        }

        public String GetDateEnd()
        {
            return dateEnd;
        }

        public String GetReportDate()
        {
            return reportDate;
        }

        public String GetReportTime()
        {
            return reportTime;
        }

        /// <summary>
        /// U1 marshalling returns the bool as one byte to native callers.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool ReportTIMActivate(string transportPIN)
        {
            //-------------------------------------------------
            // Dieser Befehl erlaubt die Überführung des TIMs vom Zustand EINSATZBEREIT nach AKTIV.
            // Die PIN zum Umschalten der Betriebsart ist mit dem Befehl SET ZID STRING PIN TransportPIN zu setzen.
            Byte[] apdu1 = { 0x80, 0x42, 0x04, 0x00, 0x12, 0xCD, 0x04, 0xFF, 0xFF, 0xFF, 0xFF, 0xCE, 0x02, 0xFF, 0xFF, 0xC3, 0x06, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF };

            // Writes the current date into the four bytes after tag CD 04 and the current time
            // into the two bytes after CE 02, at offsets 7 and 13 of the template.
            string sdate = DateTime.Now.ToString("yyyyMMdd");
            reportDate = sdate;
            Byte[] date = GetBCDSequence(Convert.ToInt32(sdate), false);
            for (int i = 0; i < 4; i++)
                apdu1[i + 7] = date[i];

            string stime = DateTime.Now.ToString("HHmm");
            reportTime = stime;
            Byte[] time = GetTimeBCDSequence(Convert.ToInt32(stime));
            for (int i = 0; i < 2; i++)
                apdu1[i + 13] = time[i];

            // Takes exactly six characters, each cast to its low byte, into the bytes after C3 06.
            // A shorter PIN throws here, before the card is contacted and outside the try block.
            for (int i = 0; i < 6; i++)
            {
                Byte data = (Byte) transportPIN[i];
                apdu1[i + 17] = data;
            }

            // Strip APDU for requests
            int apdu1Len = apdu1.Length;
            // The stored request skips the 5 header bytes (CLA, INS, P1, P2, Lc) and the
            // template's final byte.
            Byte[] apdu1_request = new Byte[apdu1Len - 6];
            for (int i = 5; i < (apdu1Len - 1); i++)
                apdu1_request[i - 5] = apdu1[i];
            reportBase64Request = Convert.ToBase64String(apdu1_request);
            
            Byte[] receiveBuffer;
            receiveBuffer = SmartCardExchange(apdu1, IsoCase.Case3Short);
            if (receiveBuffer == null)
            {
                ExceptionMessage = "Befehl <REPORT TIM Activate> wurde nicht korrekt ausgeführt";
                return false;
            }

            // On success the span dates are cleared, since this report has no date range.
            try
            {
                ParseReport(receiveBuffer);
                dateBegin = null;
                dateEnd   = null;
                return true;
            }
            catch (Exception e)
            {
                ExceptionMessage = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Sends GET DATA with P1 0x01 and P2 0xF2 and decodes the reply into bookedMonths,
        /// resetting the containers first.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetDataTIMBookedMonths()
        {
            CommandApdu apdu = new CommandApdu(IsoCase.Case2Short, ActiveProtocol)
            {
                CLA = 0x00,
                Instruction = InstructionCode.GetData,
                P1 = 0x01,
                P2 = 0xF2,
                Le = 0x00
            };

            Byte[] response = SmartCardExchange(apdu.ToArray(), IsoCase.Case2Short);
            if (response == null)
            {
                ExceptionMessage = "Befehl <GET DATA TIM Booked Months> wurde nicht korrekt ausgeführt";
                return false;
            }

            try
            {
                // Resets the containers before parsing, so container values from a previous report
                // are not read alongside the month list.
                ClearReportContainers();
                ParseBookedMonths(response);
                return true;
            }
            catch (Exception e)
            {
                ExceptionMessage = e.Message;
                return false;
            }
        }

        public string[] GetBookedMonths()
        {
            return bookedMonths;
        }

        /// <summary>
        /// Builds a span report whose data holds the current date, the current time and three-byte
        /// start and end dates after tags D0 03 and D1 03. Both arguments must parse as integers; a
        /// FormatException from them leaves the method before the try block.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool ReportSpan(string dateBegin, string dateEnd)
        {
                //-------------------------------------------------
                // Dieser Befehl erlaubt die Erstellung eines Einzelbuchungsnachweises fuer einen bestimmten Datumsbereich.
                // Eine Kopplung an die PIN ist nicht erforderlich. Je nach ausgefuehrtem Befehl entsteht unter Verwendung des
                // EE_pkTIM signierter Report (siehe Common Criteria ST-Lite, Anlage QSCD) oder es wird lediglich der bisherige
                // summierte Warenkorbinhalt des TIMs zurueckgegeben.
            Byte[] apdu1 = new Byte[] { 0x80, 0x42, 0x03, 0x00, 0x14, 0xCD, 0x04, 0xFF, 0xFF, 0xFF, 0xFF, 0xCE, 0x02, 0xFF, 0xFF, 0xD0, 0x03, 0xFF, 0xFF, 0xFF, 0xD1, 0x03, 0xFF, 0xFF, 0xFF, 0x00 };

            string sdate = DateTime.Now.ToString("yyyyMMdd");
            reportDate = sdate;
            Byte[] date = GetBCDSequence(Convert.ToInt32(sdate), false);
            for (int i = 0; i < 4; i++)
                apdu1[i + 7] = date[i];

            string stime = DateTime.Now.ToString("HHmm");
            reportTime = stime;
            Byte[] time = GetTimeBCDSequence(Convert.ToInt32(stime));
            for (int i = 0; i < 2; i++)
                apdu1[i + 13] = time[i];

            // Only the first three bytes returned by GetBCDSequence are placed at offsets 17 and
            // 22.
            Byte[] _dateBegin = GetBCDSequence(Convert.ToInt32(dateBegin), false);
            for (int i = 0; i < 3; i++)
                apdu1[i + 17] = _dateBegin[i];

            Byte[] _dateEnd = GetBCDSequence(Convert.ToInt32(dateEnd), false);
            // Cleared before the exchange, so a reply with no 0x9E tag leaves Signature null.
            Signature = null;
            for (int i = 0; i < 3; i++)
                apdu1[i + 22] = _dateEnd[i];

            // Strip APDU for requests
            int apdu1Len = apdu1.Length;
            // The template has 26 bytes, so bytes 5..24 (the 20 data bytes announced by Lc 0x14)
            // are kept and the trailing Le 0x00 is dropped.
            Byte[] apdu1_request = new Byte[apdu1Len - 6];
            for (int i = 5; i < (apdu1Len - 1); i++)
                apdu1_request[i - 5] = apdu1[i];
            reportBase64Request = Convert.ToBase64String(apdu1_request);

            Byte[] receiveBuffer = SmartCardExchange(apdu1, IsoCase.Case3Short);
            if (receiveBuffer == null)
            {
                ExceptionMessage = "Befehl <REPORT Span> wurde nicht korrekt ausgeführt";
                return false;
            }

            try
            {
                ParseReport(receiveBuffer);
                // The span is stored only after the reply parses, so a failed call keeps the
                // previous span.
                this.dateBegin = dateBegin;
                this.dateEnd = dateEnd;

                // Strip APDU for requests
                Byte[] apdu = new Byte[apdu1.Length - 6];
                int idx = 0;
                for (int j = 5; j < (apdu1.Length - 1); j++)
                {
                    apdu[idx] = apdu1[j];
                    idx++;
                }
                reportBase64Request = Convert.ToBase64String(apdu);

                return true;
            }
            catch (Exception ep)
            {
                ExceptionMessage = ep.Message;
                return false;
            }
        }

        /// <summary>
        /// P1 starts as 0x02 and is switched to 0x01 when a signed report is requested.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Report([MarshalAs(UnmanagedType.U1)] bool rSigned)
        {
            Byte[] apdu1 = new Byte[] { 0x80, 0x42, 0x02, 0x00, 0x0A, 0xCD, 0x04, 0xFF, 0xFF, 0xFF, 0xFF, 0xCE, 0x02, 0xFF, 0xFF, 0x00 };

            if (rSigned)
                apdu1[2] = 1; // signed

            string sdate = DateTime.Now.ToString("yyyyMMdd");
            reportDate = sdate;
            Byte[] date = GetBCDSequence(Convert.ToInt32(sdate), false);
            for (int i = 0; i < 4; i++)
                apdu1[i + 7] = date[i];

            string stime = DateTime.Now.ToString("HHmm");
            reportTime = stime;
            Byte[] time = GetTimeBCDSequence(Convert.ToInt32(stime));
            for (int i = 0; i < 2; i++)
                apdu1[i + 13] = time[i];

            // Cleared so an unsigned reply without tag 0x9E leaves no earlier signature behind for
            // export.
            Signature = null;


            // Strip APDU for requests
            int APDU_Length = apdu1.Length;
            // Of the 16 template bytes, indices 5..14 form the 10-byte data field announced by Lc
            // 0x0A; the header and the trailing Le are excluded.
            int _RequestAPDU_Length = APDU_Length - 6;
            Byte[] apdu1_request = new Byte[_RequestAPDU_Length];
            for (int i = 5; i < (APDU_Length - 1); i++)
                apdu1_request[i - 5] = apdu1[i];
            reportBase64Request = Convert.ToBase64String(apdu1_request);

            Byte[] receiveBuffer = SmartCardExchange(apdu1, IsoCase.Case3Short);
            if (receiveBuffer == null)
            {
                ExceptionMessage = "Befehl <TAGESABSCHLUSS> wurde nicht korrekt ausgeführt";
                return false;
            }

            try
            {
                ParseReport(receiveBuffer);
                dateBegin = null;
                dateEnd = null;
                return true;
            }
            catch (Exception e)
            {
                ExceptionMessage = e.Message;
                return false;
            }
        }

        public UInt32 GetFirstBookingSequenceNummer()
        {
            return firstBookingSequenceNummer;
        }

        public UInt32 GetLastBookingSequenceNummer()
        {
            return lastBookingSequenceNummer;
        }

        /// <summary>
        /// Index must be 0..8; anything else throws from the array access.
        /// </summary>
        public ReportContainer GetReportContainer(int i)
        {
            return (reportContainers[i]);
        }

        public ReportContainer[] GetReportContainers()
        {
            return (reportContainers);
        }
    }
}
