/*
 * Reads status data from the card's fiscal module with GET DATA commands and stores the decoded
 * values in public properties. Each protected Get method builds a short case-2 APDU that differs
 * only in P2, sends it through SmartCardExchange and passes the reply to ParseStatusResponse.
 * ParseStatusResponse walks the reply as tag-length-value entries and writes each known tag into
 * its property. A failed exchange, or any exception while parsing, is reported through
 * ExceptionMessage and a false result. GetDataCryptographicAlgorithm also replaces the three
 * algorithm entries with readable labels when they match known encodings.
 */
using System;
using System.Linq;
using PCSC.Iso7816;

namespace DalraFen
{
    /// <summary>
    /// Properties keep their values between calls. A reply overwrites only the tags it contains, so
    /// values from an earlier Get call stay until a later reply replaces them.
    /// </summary>
    public class InsikaStatus : TaxIdModule
    {
        public byte LifeCycle { get; set; }
        public string TimVersion { get; set; }
        public string TaxPayerId { get; set; }
        public UInt32 TaxPayerIdCurrentNumber { get; set; }
        public string SerialNumber { get; set; }
        public UInt32 CurrencyCode { get; set; }
        public UInt32 CountryCode { get; set; }
        public string LastMonth { get; set; }
        public UInt32 BookingSeqenceNumber { get; set; }
        public UInt32 EndOfDaySeqeneceNumber { get; set; }
        public UInt32 HashLength { get; set; }
        /// <summary>
        /// Three hex strings, filled in reply order by 0x06 entries. GetDataCryptographicAlgorithm
        /// reads slot 0 as the signature scheme, slot 1 as a bit-size label and slot 2 as the hash
        /// label.
        /// </summary>
        public string[] CryptographicAlgorythm { get; set; } = new string[3]; //drei unterschidliche 

    
        
        /// <summary>
        /// Parsing einer GetStatusAntwort
        /// </summary>
        /// <param name="receiveBuffer">Empfangspuffer mit Antwort der Karte</param>



        private void ParseStatusResponse(byte[] receiveBuffer)
        {
            // Counts the 0x06 entries in this reply only, so the first one always lands in slot 0.
            // A fourth entry overruns the three-slot array and throws IndexOutOfRangeException,
            // which the calling Get method catches.
            int algorithmCounter = 0;

            int i = 0;
            // The first byte must be a tag. The walk ends when a tag position holds 0x90, so a
            // reply with no 0x90 at a tag position reads past its end and throws.
            byte tag = receiveBuffer[i];
            while (tag != 0x90)
            {
                // The length is a single byte. The value occupies bytes i+2 through i+1+length,
                // and the next tag sits at i+2+length.
                byte length = receiveBuffer[i + 1];
                switch (tag)
                {
                    case 0xc0:
                        // Only the last byte of the value is kept; for the usual one-byte value
                        // that byte is the value itself.
                        for (int m = i + 2; m < i + 2 + length; m++)
                        {
                            LifeCycle = receiveBuffer[m];
                        }
                        break;
                    case 0xc2:
                        TimVersion = null;
                        for (int m = i + 2; m < i + 2 + length; m++)
                        {
                            // Each byte becomes one character by a direct cast, so byte values map
                            // one to one onto chars U+0000 to U+00FF.
                            TimVersion += ((char)receiveBuffer[m]).ToString();
                        }
                        break;
                    case 0xc4:
                        TaxPayerId = null;
                        for (int m = i + 2; m < i + 2 + length; m++)
                        {
                            TaxPayerId += ((char)receiveBuffer[m]).ToString();
                        }
                        break;
                    case 0xc5:
                        // Numeric values are read big-endian: bytes 01 2C give 0x012C = 300. With
                        // more than four bytes, the leading bytes are shifted out of the 32-bit
                        // result.
                        TaxPayerIdCurrentNumber = 0;
                        for (int m = i + 2; m < i + 2 + length; m++)
                        {
                            TaxPayerIdCurrentNumber = (TaxPayerIdCurrentNumber << 8) | receiveBuffer[m];
                        }
                        break;
                    case 0xc1:
                        SerialNumber = null;
                        for (int m = i + 2; m < i + 2 + length; m++)
                        {
                            // Each byte is written as two uppercase hex digits, so bytes 0A 1F
                            // give "0A1F".
                            SerialNumber += String.Format("{0,2:X2}", receiveBuffer[m]);
                        }
                        break;
                    case 0xc8:
                        CurrencyCode = 0;
                        for (int m = i + 2; m < i + 2 + length; m++)
                        {
                            CurrencyCode = (CurrencyCode << 8) | receiveBuffer[m];
                        }
                        break;
                    case 0xcd:
                        LastMonth = null;
                        for (int m = i + 2; m < i + 2 + length; m++)
                        {
                            // Kept as hex text, so bytes 12 34 read as "1234" and packed decimal
                            // digits show up as those digits.
                            LastMonth += String.Format("{0,2:X2}", receiveBuffer[m]);
                        }
                        break;
                    case 0xcb:
                        BookingSeqenceNumber = 0;
                        for (int m = i + 2; m < i + 2 + length; m++)
                        {
                            BookingSeqenceNumber = (BookingSeqenceNumber << 8) | receiveBuffer[m];
                        }
                        break;
                    case 0xcc:
                        EndOfDaySeqeneceNumber = 0;
                        for (int m = i + 2; m < i + 2 + length; m++)
                        {
                            EndOfDaySeqeneceNumber = (EndOfDaySeqeneceNumber << 8) | receiveBuffer[m];
                        }
                        break;
                    case 0xd5:
                        CountryCode = 0;
                        for (int m = i + 2; m < i + 2 + length; m++)
                        {
                            CountryCode = (CountryCode << 8) | receiveBuffer[m];
                        }
                        break;
                    case 0x02:
                        HashLength = 0;
                        for (int m = i + 2; m < i + 2 + length; m++)
                        {
                            HashLength = (HashLength << 8) | receiveBuffer[m];
                        }
                        break;
                    case 0x06:
                        // The slot restarts from null so the hex text is built fresh instead of
                        // being appended to a value from an earlier call.
                        CryptographicAlgorythm[algorithmCounter] = null;
                        for (int m = i + 2; m < i + 2 + length; m++)
                        {
                            CryptographicAlgorythm[algorithmCounter] += String.Format("{0,2:X2}", receiveBuffer[m]);
                        }
                        algorithmCounter++;
                        break;
                    default:
                        // Any tag not listed aborts the whole parse. Properties already set from
                        // earlier entries of the same reply keep their new values.
                        throw new Exception("Unerwarteter Befehl<Tag>");
                }
                i = i + length + 2;
                tag = receiveBuffer[i];
            }
        }

        /// <summary>
        /// Versenden der GET DATE, TIM Status APDU, und auswertung der Karten response
        /// </summary>
        /// <returns>true bei Erfolg, sonst false</returns>
        protected bool GetStatus()
        {
            // Case-2 short APDU with Le 0, which in ISO 7816 short form asks for up to 256
            // response bytes. P2 0xF0 separates this request from the 0xF1 and 0xF4 requests
            // below.
            CommandApdu Tim_Get_Status = new CommandApdu(IsoCase.Case2Short, ActiveProtocol)
            {
                CLA = 0x00,
                Instruction = InstructionCode.GetData,
                P1 = 0x01,
                P2 = 0xF0,
                Le = 0,

            };
            byte[] receiveBuffer = this.SmartCardExchange(Tim_Get_Status.ToArray(), IsoCase.Case2Short);
            // A null reply from SmartCardExchange counts as a failed exchange, and
            // ExceptionMessage gets a fixed text naming the command.
            if (receiveBuffer == null)
            {
                ExceptionMessage = "Command <GET DATA TIM Status> could not be executed";
                return false;
            }
            try
            {
                ParseStatusResponse(receiveBuffer);
            }
            catch (Exception e)
            {
                // Parse errors, such as an unknown tag or a reply cut short, end in false with the
                // exception text kept in ExceptionMessage.
                ExceptionMessage = e.Message;
                return false;
            }
            

            return true;
        }

        /// <summary>
        /// Versenden der GET DATA, TIM Extended Status APDU, und auswertung der Karten Response
        /// </summary>
        /// <returns>true bei Erfolg, sonst false</returns>
        protected bool GetStatusExtended()
        {
            // Same layout as GetStatus with P2 0xF1. The shared parser stores whichever tags the
            // card returns.
            CommandApdu Tim_Get_Status_Extented = new CommandApdu(IsoCase.Case2Short, ActiveProtocol)
            {
                CLA = 0x00,
                Instruction = InstructionCode.GetData,
                P1 = 0x01,
                P2 = 0xF1,
                Le = 0,

            };
            byte[] receiveBuffer = this.SmartCardExchange(Tim_Get_Status_Extented.ToArray(), IsoCase.Case2Short);
            if (receiveBuffer == null)
            {
                ExceptionMessage = "Command <GET DATA TIM Status Extended> could not be executed";
                return false;
            }
            try
            {
                ParseStatusResponse(receiveBuffer);
            }
            catch (Exception e)
            {
                ExceptionMessage = e.Message;

                return false;
            }

            return true;
        }

        /// <summary>
        /// Same flow as GetStatus with P2 0xF4. The reply goes through the shared parser, so its
        /// tags update whichever properties they map to.
        /// </summary>
        protected bool GetStatusHashLength()
        {
            CommandApdu Get_Hash_Length = new CommandApdu(IsoCase.Case2Short, ActiveProtocol)
            {
                CLA = 0x00,
                Instruction = InstructionCode.GetData,
                P1 = 0x01,
                P2 = 0xF4,
                Le = 0,

            };
            byte[] receiveBuffer = this.SmartCardExchange(Get_Hash_Length.ToArray(), IsoCase.Case2Short);
            if (receiveBuffer == null)
            {
                ExceptionMessage = "Command <GET DATA Hash Length> could not be executed";
                return false;
            }
            try
            {
                ParseStatusResponse(receiveBuffer);
            }
            catch (Exception e)
            {
                ExceptionMessage = e.Message;

                return false;
            }

            return true;
        }

        /// <summary>
        /// Sends the 0x01/0xF1 request that GetStatusExtended also sends, then turns the three
        /// algorithm slots into labels.
        /// </summary>
        protected bool GetDataCryptographicAlgorithm()
        {
            CommandApdu Tim_Get_Status_Extented = new CommandApdu(IsoCase.Case2Short, ActiveProtocol)
            {
                CLA = 0x00,
                Instruction = InstructionCode.GetData,
                P1 = 0x01,
                P2 = 0xF1,
                Le = 0,

            };
            byte[] receiveBuffer = this.SmartCardExchange(Tim_Get_Status_Extented.ToArray(), IsoCase.Case2Short);
            if (receiveBuffer == null)
            {
                ExceptionMessage = "Command <GET DATA TIM Status Extended> could not be executed";
                return false;
            }
            try
            {
                ParseStatusResponse(receiveBuffer);

                // Known hex encodings are replaced by readable labels. Any other value stays as
                // hex text, and a null slot matches neither branch and stays null.
                if (CryptographicAlgorythm[0] == "2A8648CE3D0401")
                {
                    CryptographicAlgorythm[0] = "ECDSA mit SHA-1";
                }
                else if(CryptographicAlgorythm[0] == "2A8648CE3D040302")
                {
                    CryptographicAlgorythm[0] = "ECDSA mit SHA-256";
                }

                if (CryptographicAlgorythm[1] == "2A8648CE3D030101")
                {
                    CryptographicAlgorythm[1] = "192bit";
                }
                else if (CryptographicAlgorythm[1] == "2A8648CE3D030107")
                {
                    CryptographicAlgorythm[1] = "256bit";
                }

                // Slot 2 ends up as "SHA-1" or "SHA-256" here. GetHashItemsCode in
                // InsikaTransaction compares it with "SHA-1" to decide whether it can hash.
                if (CryptographicAlgorythm[2] == "2B0E03021A")
                {
                    CryptographicAlgorythm[2] = "SHA-1";
                }
                else if (CryptographicAlgorythm[2] == "608648016503040201")
                {
                    CryptographicAlgorythm[2] = "SHA-256";
                }
            }
            catch (Exception e)
            {
                ExceptionMessage = e.Message;
                return false;
            }

            return true;
        }
    }
}
