/*
 * Builds a fiscal transaction command for the card, sends it and turns the reply into receipt and
 * verification data. SetTransactionContainer sums the hash items' prices into eight per-slot
 * containers. SetTransactionBuffer writes date, time, operator, hash, currency, flags and those
 * containers as tag-length-value fields behind a five-byte APDU header. Transaction sends that
 * buffer, lets ParseTransaction pull out counters and the signature, joins request and reply into
 * a URL-safe Base64 QR string, and fills the six ReceiptContainers. TimVersion, CurrencyCode and
 * CryptographicAlgorythm must be set beforehand, since hashing and the buffer contents depend on
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PCSC.Iso7816;

namespace DalraFen
{
    public class InsikaTransaction : InsikaHashUnit // implementation of all functions and attribute identifing a insika fiscal transaction
    {
        #region Attribute
        public string TransactionDate { get; private set; }
        public string TransactionTime { get; private set; }
        public string InsikaOperator { get; set; }
        /// <summary>
        /// Slots 0 to 5 hold one tax rate each. With TimVersion "T.1.1.0", slot 6 collects
        /// third-party turnover and slot 7 delivery-note turnover. The buffer tags them e1 to e8.
        /// </summary>
        protected TransactionContainer[] TransactionContainers { get; set; } = new TransactionContainer[8];
        /// <summary>
        /// Mirrors slots 0 to 5 of TransactionContainers as decimal amounts for a printed receipt.
        /// </summary>
        public ReceiptContainer[] ReceiptContainers { get; set; } = new ReceiptContainer[6];
        public string QrBase64String { get; set; }
        /// <summary>
        /// Base64 of the command's data field only, without the header, Lc or Le.
        /// </summary>
        protected string TransactionBase64Request { get; set; }
        /// <summary>
        /// Base64 of the card reply without its last two bytes.
        /// </summary>
        protected string TransactionBase64Reciver { get; set; }
        protected byte[] Signature { get; set; }
        /// <summary>
        /// Fixed URL prefix that Transaction puts in front of the QR string.
        /// </summary>
        private String HyperlinkString { get; set; } = "http://insika.de/verify.php?t1=";
        public bool ValueAddedTaxNotIncluded { get; set; }
        public bool TrainingMode { get; set; }
        public bool DeliveryMode { get; set; }
        /// <summary>
        /// Set by SetTransactionBuffer. The HashCode text properties below need that call to have
        /// happened first.
        /// </summary>
        private byte[] HashCode { get; set; }
        /// <summary>
        /// The full command APDU. It is reused across calls and cleared at the start of every
        /// build.
        /// </summary>
        private List<byte> TransactionBuffer { get; set; } = new List<byte>();

        #endregion

        #region Constructor
        public InsikaTransaction() : base()
        {
            // Fills both arrays with fresh objects so later code can index every slot without null
            // checks.
            for (int i = 0; i < TransactionContainers.Length; i++)
            {
                TransactionContainers[i] = new TransactionContainer();
            }

            for (int i = 0; i < ReceiptContainers.Length; i++)
            {
                ReceiptContainers[i] = new ReceiptContainer();
            }
        }
        #endregion

        #region Methodes

        /// <summary>
        /// Zeroes all amounts and restores each slot's default rate. Rates are in hundredths of a
        /// percent, as the (10000 + rate) / 10000 factor shows, so 1900 means 19.00 %. Slots 6 and
        /// 7 keep rate 0.
        /// </summary>
        public void ClearTransactionContainers() // Setting all Attributes of the Transaction Containers to zero
        {
            for (int i = 0; i < TransactionContainers.Length; i++)
            {   
                TransactionContainers[i].Turnover = 0;
                TransactionContainers[i].NegativeTurnover = 0;
                TransactionContainers[i].ValueAddedTax = 0;
                TransactionContainers[i].ValueAddedTaxRate = 0;
                TransactionContainers[i].ThirdPartyTurnover = 0;
                switch (i)
                {
                    case 0:
                        TransactionContainers[i].ValueAddedTaxRate = 1900;
                        break;

                    case 1:
                        TransactionContainers[i].ValueAddedTaxRate = 700;
                        break;

                    case 2:
                        TransactionContainers[i].ValueAddedTaxRate = 0;
                        break;

                    case 3:
                        TransactionContainers[i].ValueAddedTaxRate = 0;
                        break;

                    case 4:
                        TransactionContainers[i].ValueAddedTaxRate = 1070;
                        break;

                    case 5:
                        TransactionContainers[i].ValueAddedTaxRate = 550;
                        break;

                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Wrapper to forward the call to the rigth Typ of Hashing
        /// </summary>
        /// <returns>The SHA-1 of the HashItems, or null if SHA-1 is not used</returns>
        public byte[] GetHashItemsCode()
        {
            // TimVersion must not be null. For any version other than "T.1.1.0",
            // CryptographicAlgorythm[2] must also hold a string. Any other hash label yields null,
            // which SetTransactionBuffer treats as failure.
            if (TimVersion.Equals("T.1.1.0") || (!TimVersion.Equals("T.1.1.0") && CryptographicAlgorythm[2].Equals("SHA-1")))
            {
                return GetHashCodeSHA1();
            }
            return null;
        }

        /// <summary>
        /// Parses and buffers the Hash Items for the Hash and the moneyReceipts
        /// </summary>
        public void SetTransactionContainer()
        {
            // Starts from cleared containers, so each call sums all hash items from scratch.
            ClearTransactionContainers();
            foreach (InsikaHashItem hashItem in HashItems)
            {
                // The price index is the container slot, so Prices[0] goes to the first rate slot.
                // An index above 7 throws.
                for (int i = 0; i < hashItem.Prices.Length; i++)
                {
                    if (hashItem.Prices[i] != 0)
                    {
                        // A third-party price is also counted in its own slot below. Only the
                        // extra place it goes to depends on the version.
                        if (hashItem.ThirdParty == true)
                        {
                            if(TimVersion.Equals("T.1.1.0"))
                            {
                                TransactionContainers[6].Turnover += hashItem.Prices[i];
                            }
                            else
                            {
                                TransactionContainers[i].ThirdPartyTurnover += hashItem.Prices[i];
                            }
                            
                        }
                        // Delivery-note prices are copied into slot 7 only under "T.1.1.0".
                        if (hashItem.DeliveryNote == true && TimVersion.Equals("T.1.1.0"))
                        {
                            TransactionContainers[7].Turnover += hashItem.Prices[i];
                        }

                        // Positive prices add to Turnover and negative ones to NegativeTurnover,
                        // which stays negative until the pass below.
                        if (hashItem.Prices[i] > 0)
                        {
                            TransactionContainers[i].Turnover += hashItem.Prices[i];
                        }
                        else
                        {
                            TransactionContainers[i].NegativeTurnover += hashItem.Prices[i];
                        }
                    }

                }
            }

            // Only the six rate slots get netted and taxed; slots 6 and 7 keep their raw sums.
            for (int i = 0; i < 6; i++)
            {
                if (TransactionContainers[i].Turnover != 0 || TransactionContainers[i].NegativeTurnover != 0)
                {
                    // Example: prices +1000 and -300 in slot 0 give Turnover 700 and
                    // NegativeTurnover 300, stored as a positive magnitude.
                    TransactionContainers[i].Turnover += TransactionContainers[i].NegativeTurnover;
                    TransactionContainers[i].NegativeTurnover = -TransactionContainers[i].NegativeTurnover ;


                    // Prices without VAT are grossed up with CLICommonTools.CommercialRounding.
                    // For example, 700 at rate 1900 gives 700 × 11900 / 10000 = 833, and 300 gives
                    // 357. ValueAddedTax stays 0 in this branch.
                    if (ValueAddedTaxNotIncluded == true)
                    {
                        double TurnoverReceipt = ((double)TransactionContainers[i].Turnover * (10000 + (double)TransactionContainers[i].ValueAddedTaxRate)) / 10000;
                        TransactionContainers[i].Turnover = CLICommonTools.CommercialRounding(TurnoverReceipt);

                        TurnoverReceipt = ((double)TransactionContainers[i].NegativeTurnover * (10000 + (double)TransactionContainers[i].ValueAddedTaxRate)) / 10000;
                        TransactionContainers[i].NegativeTurnover = CLICommonTools.CommercialRounding(TurnoverReceipt);
                    }
                    else
                    {
                        // Extracts the tax contained in a gross amount: 1190 at rate 1900 gives
                        // 1190 × 1900 / 11900 = 190.
                        double MoneyReceiptOutputTax = (TransactionContainers[i].Turnover * TransactionContainers[i].ValueAddedTaxRate) / (10000 + (double)TransactionContainers[i].ValueAddedTaxRate);
                        TransactionContainers[i].ValueAddedTax = CLICommonTools.CommercialRounding(MoneyReceiptOutputTax);
                    }
                    
                }
            }
        }

        /// <summary>
        /// Setzt den Transaktionspuffer fuer den Transaktionsbefehl
        /// </summary>
        /// <returns>true bei Erfolg, sonst false</returns>
        public bool SetTransactionBuffer()
        {
            // An operator is required. Without one, nothing is written to the buffer.
            if (String.IsNullOrWhiteSpace(InsikaOperator))
            {
                ExceptionMessage = "Operater was not set";
                return false;
            }

            // The first five bytes are the APDU header. Byte 4 is a placeholder for Lc, patched
            // once the data length is known.
            TransactionBuffer.Clear();
            TransactionBuffer.Add(0x80);  // CLA
            TransactionBuffer.Add(0x40); // INS
            TransactionBuffer.Add(0x00); // P1
            TransactionBuffer.Add(0x00); // P2
            TransactionBuffer.Add(0); // Lc leeres Feld muss später wieder reingeschrieben werden

            TransactionBuffer.Add(0xcd); // Datum im Format yyyyMMdd in BCD
            TransactionBuffer.Add(0x04);
            // The date is taken as the digits yyyyMMdd, then packed into four bytes with
            // GetBCDSequence.
            TransactionDate = DateTime.Now.ToString("yyyyMMdd");
            int datetime = Convert.ToInt32(TransactionDate);
    
            TransactionBuffer.AddRange(GetBCDSequence(datetime, false));


            TransactionBuffer.Add(0xce); // Uhrzeit im Format HHmm in BCD
            TransactionBuffer.Add(0x02);
            // The time is read again from the clock as HHmm and packed into two bytes.
            TransactionTime = DateTime.Now.ToString("HHmm");
            var time = Convert.ToInt32(TransactionTime);
            TransactionBuffer.AddRange(GetTimeBCDSequence(time));

            TransactionBuffer.Add(0xc6); // Bediener
            // The length byte counts the substituted text, which is the text actually sent. Each
            // char is cast to byte, keeping its low eight bits.
            TransactionBuffer.Add((byte)CharacterSubstitution(InsikaOperator).Length); // Länge der ersetzten Zeichenfolge, wie sie gesendet wird
            TransactionBuffer.AddRange(CharacterSubstitution(InsikaOperator).ToArray().Select(character => (byte)character));

            TransactionBuffer.Add(0xc7); // Hash ueber alle TransaktionMienItem Daten
            // A null hash aborts with false without setting ExceptionMessage.
            HashCode = GetHashItemsCode();
            if (HashCode == null)
            {
                return false;
            }
            TransactionBuffer.Add((byte)HashCode.Length);
            TransactionBuffer.AddRange(HashCode);

            // The currency code goes out as two bytes, high byte first: 0x0123 becomes 01 23.
            TransactionBuffer.Add(0xc8); // Waehrungscode
            TransactionBuffer.Add(0x02);
            TransactionBuffer.Add((byte)(CurrencyCode >> 8));
            TransactionBuffer.Add((byte)(CurrencyCode & 255));

            // These flag tags have zero length, so their presence alone carries the meaning.
            if (ValueAddedTaxNotIncluded == true)
            {
                TransactionBuffer.Add(0xc9); // Mehrwertsteuerdatenfeld
                TransactionBuffer.Add(0x00);
            }
            if (TrainingMode == true)
            {
                TransactionBuffer.Add(0xca); // Transaktionssubtyp Trainingsmodus
                TransactionBuffer.Add(0x00);
            }
            if (DeliveryMode == true)
            {
                TransactionBuffer.Add(0xd7);  // Lieferscheinkennzeichnung
                TransactionBuffer.Add(0x00);
            }

            try
            {
                SetTransactionContainer();
                byte[] transactionBcdItem1 = null;
                byte[] transactionBcdItem2 = null;
                byte[] transactionBcdItem3 = null;
                byte[] transactionBcdItem4 = null;
                byte[] transactionBcdItem5 = null;
                // Writes one nested entry for every container with a nonzero turnover or negative
                // turnover, including slots 6 and 7.
                for (int i = 0; i < TransactionContainers.Length; i++)
                {
                    if (TransactionContainers[i].Turnover != 0 || TransactionContainers[i].NegativeTurnover != 0)
                    {
                        byte length = 0;

                        // The outer tag runs from e1 for slot 0 to e8 for slot 7.
                        byte tag = (byte)(0xe0 | ((i + 1) & 0x0f));
                        TransactionBuffer.Add(tag);
                        // Each inner field adds 2 for its tag and length bytes plus its packed
                        // size, so the outer length can be written before the fields.
                        if (TransactionContainers[i].Turnover != 0)
                        {
                            transactionBcdItem1 = GetBCDSequence(TransactionContainers[i].Turnover, true);
                            length += (byte)(2 + transactionBcdItem1.Length);
                        }
                        if (TransactionContainers[i].NegativeTurnover != 0)
                        {
                            transactionBcdItem2 = GetBCDSequence(TransactionContainers[i].NegativeTurnover, true);
                            length += (byte)(2 + transactionBcdItem2.Length);
                        }
                        if (TransactionContainers[i].ValueAddedTax != 0)
                        {
                            transactionBcdItem3 = GetBCDSequence(TransactionContainers[i].ValueAddedTax, true);
                            length += (byte)(2 + transactionBcdItem3.Length);
                        }
                        if (TransactionContainers[i].ValueAddedTaxRate != 0)
                        {
                            // The rate is packed with false as the second argument, while money
                            // fields pass true.
                            transactionBcdItem4 = GetBCDSequence(TransactionContainers[i].ValueAddedTaxRate, false);
                            length += (byte)(2 + transactionBcdItem4.Length);
                        }
                        if (TransactionContainers[i].ThirdPartyTurnover != 0)
                        {
                            transactionBcdItem5 = GetBCDSequence(TransactionContainers[i].ThirdPartyTurnover, true);
                            length += (byte)(2 + transactionBcdItem5.Length);
                        }
                        

                        // The inner fields follow in a fixed order: d8 turnover, d9 negative
                        // turnover, da tax, db rate, d6 third-party turnover.
                        TransactionBuffer.Add(length);

                        if (transactionBcdItem1 != null)
                        {
                            TransactionBuffer.Add(0xd8);
                            TransactionBuffer.Add((byte)transactionBcdItem1.Length);
                            TransactionBuffer.AddRange(transactionBcdItem1);
                        }
                        if (transactionBcdItem2 != null)
                        {
                            TransactionBuffer.Add(0xd9);
                            TransactionBuffer.Add((byte)transactionBcdItem2.Length);
                            TransactionBuffer.AddRange(transactionBcdItem2);
                        }
                        if (transactionBcdItem3 != null)
                        {
                            TransactionBuffer.Add(0xda);
                            TransactionBuffer.Add((byte)transactionBcdItem3.Length);
                            TransactionBuffer.AddRange(transactionBcdItem3);
                        }
                        if (transactionBcdItem4 != null)
                        {
                            TransactionBuffer.Add(0xdb);
                            TransactionBuffer.Add((byte)transactionBcdItem4.Length);
                            TransactionBuffer.AddRange(transactionBcdItem4);
                        }
                        if (transactionBcdItem5 != null)
                        {
                            TransactionBuffer.Add(0xd6);
                            TransactionBuffer.Add((byte)transactionBcdItem5.Length);
                            TransactionBuffer.AddRange(transactionBcdItem5);
                        }
                        // Reset so the next container does not re-emit fields from this one.
                        transactionBcdItem1 = null;
                        transactionBcdItem2 = null;
                        transactionBcdItem3 = null;
                        transactionBcdItem4 = null;
                        transactionBcdItem5 = null;
                    }
                }

                // Lc counts everything after the five header bytes. It is computed before Le is
                // appended, so 65 bytes in the list give Lc 60.
                TransactionBuffer[4] = (byte) (TransactionBuffer.Count - 5);
               
                // A trailing Le of 0 lets the card return up to 256 bytes.
                TransactionBuffer.Add(0); // LE setup
                // Copies the data field, indices 5 through Count-2, which drops the header and the
                // trailing Le byte.
                byte[] sign = new byte[TransactionBuffer.Count - 6];
                int j = 0;
                for (int i = 5; i < TransactionBuffer.Count - 1; i++)
                {
                    sign[j] = TransactionBuffer[i];
                    j++;
                }
                // Prints the byte count and a comma-separated dump of the buffer to the console.
                string s1 = TransactionBuffer.Aggregate("", (current, next) => current + ", " + next);
                Console.Write(TransactionBuffer.Count);
                Console.WriteLine(s1);
                TransactionBase64Request = Convert.ToBase64String(sign);
                return true;
            }
            catch (Exception e)
            {
                // Exceptions from summing, packing or the byte casts end in false with the message
                // stored.
                ExceptionMessage = e.Message;
                return false;
            }
        }
    
        /// <summary>
        /// Parst einen Empfangenen Transaktionspuffer
        /// </summary>
        /// <param name="buffer">Der Empfangene Transaktionspuffer</param>
        public void ParseTransaction(byte[] buffer)
        {
            int i = 0;
            // Uses the same tag-length walk as the status parser. It stops when a tag position
            // holds 0x90, and a reply without one runs past its end and throws.
            byte tag = buffer[i];
            while (tag != 0x90)
            {
                byte length = buffer[i+1];

                switch (tag)
                {
                    case 0xc4:  // Unterhämer ID
                        // Each byte is cast to one character to build the ID text.
                        String textBytes = null;
                        for (int m = i + 2; m < i + 2 + length; m++)
                        {
                            textBytes += ((char)buffer[m]).ToString();  
                        }
                        TaxPayerId = textBytes;
                        break;

                    case 0xc5:  // Transaktionaszähler Unterhämer
                        uint transactionTaxCpayerId = 0;
                        for (int m = i + 2; m < i + 2 + length; m++)
                        {
                            transactionTaxCpayerId = (transactionTaxCpayerId << 8) | buffer[m];
                        }
                        break;

                    case 0xcb: // Beleg-/Buchungszähler
                        uint bookingCounter = 0;
                        for (int m = i + 2; m < i + 2 + length; m++)
                        {
                            bookingCounter = (bookingCounter << 8) | buffer[m];
                        }
                        // The reply's counter overwrites the status value read earlier.
                        BookingSeqenceNumber = bookingCounter;
                    break;

                    case 0x9e: // Signatur des TIM
                        
                        // Replaces any earlier signature with exactly length bytes from the reply.
                        Signature = null;
                        Signature = new byte[length];
                        int k = 0;
                        for (int m = i + 2; m < i + 2 + length; m++)
                        {
                            Signature[k] = buffer[m];
                            k++;
                        }
                        break;

                    default:
                        // An unknown tag throws here. Transaction catches it, and
                        // TransactionBase64Reciver is then left unchanged.
                        throw new Exception("Unexpected Command<Tag>");
                }
                i = i + 2 + length; 
                tag = buffer[i];
            }
            // Drops the final two bytes of the reply before encoding.
            byte[] x = new byte[buffer.Length - 2];
            for(uint j = 0; j < buffer.Length - 2; j++ )
            {
                x[j] = buffer[j];
            }
            TransactionBase64Reciver = Convert.ToBase64String(x);
        }

        public bool Transaction()
        {
            try
            {
                if (SetTransactionBuffer() == false)
                {
                    return false;
                }
                // The whole buffer, header and Le included, is passed to SmartCardExchange.
                byte[] receiveBuffer = this.SmartCardExchange(TransactionBuffer.ToArray(), IsoCase.Case1);

                if (receiveBuffer == null)
                {
                    ExceptionMessage = "<TRANSACTION> COMMAND COULDN OT BE EXECUTED CORRECTLY";
                    return false;
                }

                ParseTransaction(receiveBuffer);

                // Concatenates the full request with the reply minus its last two bytes. A 70-byte
                // request and an 80-byte reply give 148 bytes: request bytes at 0 to 69, then
                // reply bytes 0 to 77.
                byte[] buffer = new byte[TransactionBuffer.Count + receiveBuffer.Length - 2];

                int j = 0;
                int k = 0;
                for (int i = 0; i < buffer.Length; i++)
                {
                    if (i < TransactionBuffer.Count)
                    {
                        buffer[i] = TransactionBuffer[j];
                    }
                    else
                    {
                        // When i reaches the request length, k restarts at 0 to read the reply.
                        if(i == TransactionBuffer.Count)
                        {
                            k = 0;
                        }
                        buffer[i] = receiveBuffer[k];
                    }
                    j++;
                    k++;
                }

              // When _proceed is false, a fixed text replaces the encoded buffer.
              if(_proceed == false)
                    {
                        QrBase64String = "DEMO DEMO";
                    }
                else
                    {
                        QrBase64String = Convert.ToBase64String(buffer);
                    }

                // Swapping '+' and '/' for '-' and '_' gives the URL-safe Base64 alphabet, so the
                // string can follow the URL prefix; '=' padding stays.
                QrBase64String = QrBase64String.Replace('+', '-');
                QrBase64String = QrBase64String.Replace('/', '_');
                QrBase64String = QrBase64String.Insert(0, HyperlinkString);

                for (int i = 0; i < 6; i++)
                {
                    // Only slots with nonzero Turnover get amounts; other slots are left as empty
                    // containers.
                    ReceiptContainers[i] = new ReceiptContainer(); // sonst bleiben Sätze des vorigen Belegs stehen
                    if (TransactionContainers[i].Turnover != 0)
                    {
                        // Net prices were already grossed up, so the receipt shows gross equal to
                        // net with no tax split.
                        if (ValueAddedTaxNotIncluded == true)
                        {
                            ReceiptContainers[i].TaxPercentage = 0;
                            ReceiptContainers[i].Gross = ((float)TransactionContainers[i].Turnover) / 100;
                            ReceiptContainers[i].Net = ReceiptContainers[i].Gross;
                            ReceiptContainers[i].TaxValue = 0;
                        }
                        else
                        {
                            // Amounts are in hundredths. Turnover 1190, tax 190 and rate 1900 give
                            // gross 11.90, tax 1.90, net 10.00 and 19 %.
                            ReceiptContainers[i].TaxPercentage = ((float)TransactionContainers[i].ValueAddedTaxRate / 100);
                            ReceiptContainers[i].Gross = ((float)TransactionContainers[i].Turnover) / 100;
                            ReceiptContainers[i].TaxValue = ((float)TransactionContainers[i].ValueAddedTax) / 100;
                            ReceiptContainers[i].Net = (float)(TransactionContainers[i].Turnover - TransactionContainers[i].ValueAddedTax) / 100;

                        }
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                // Any exception, including an unknown reply tag from ParseTransaction, ends in
                // false with the message kept.
                ExceptionMessage = e.Message;
                return false;
            }

        }

        #endregion
        
        
        /// <summary>
        /// Splits text into groups of five joined by "-", so "ABCDEFGHIJKL" becomes
        /// "ABCDE-FGHIJ-KL". Null gives null and empty text gives an empty string.
        /// </summary>
        public string PrintCode32Part5(String code32)
        {

            if (code32 == null)
            {
                return null;
            }
            String toPrint = String.Empty;
            for (int i = 0; i < code32.Length; i = i + 5)
            {
                int length = code32.Length - i;
                if (i != 0)
                {
                    toPrint += "-";
                }

                if (length >= 5)
                {
                    // A line break goes before each full group that starts at a nonzero multiple
                    // of 30, so six groups fit per line.
                    if ((i % 30) == 0 && (i != 0))
                    {
                        toPrint += Environment.NewLine;
                    }
                }
                else
                {
                    // A final group shorter than five is appended without the line-break check and
                    // ends the loop.
                    toPrint = toPrint + code32.Substring(i, length);
                    break;
                }
                toPrint = toPrint + code32.Substring(i, 5);
            }


            return toPrint;
        }

        public string HashCodeString
        {
            get
            {
                // Two uppercase hex digits per byte.
                return String.Join("", HashCode.Select(x => string.Format("{0:X2}", x)));
            }
        }

        public string HashCode32String
        {
            get
            {
                Base32Url hashCode = new Base32Url();
                // Encodes the hash with the document's Base32Url class.
                return hashCode.ToBase32String(HashCode);
            }
        }

        public String HashCode32Parts5
        {
            get
            {
                return PrintCode32Part5(HashCode32String);
            }
        }

        public string SignatureString
        {
            get
            {
                if (Signature != null)
                {
                    // Null until ParseTransaction has stored a signature.
                    return String.Join("", Signature.Select(x => string.Format("{0:X2}", x)));
                }
                return null;
            }
        }

        public string Signature32String
        {
            get
            {
                if (Signature != null)
                {
                    Base32Url signature = new Base32Url();
                    // One "=" is appended after the Base32 text.
                    return (signature.ToBase32String(Signature) + "=");
                }
                return null;
            }
        }

        public String Signature32Part5
        {
            get
            {
                // Groups of five via PrintCode32Part5, which passes null through when there is no
                // signature.
                return PrintCode32Part5(Signature32String);
            }
        }
    }

}
