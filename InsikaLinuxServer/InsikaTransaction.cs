/*
 * Builds a transaction command for a smart card, sends it, and turns the card's reply into the
 * strings and amounts a receipt needs. Callers set the operator, the hashed items and the flags,
 * then call Transaction(), and only after that read the getters. SetTransactionBuff assembles a
 * tag-length-value command from the date, time, operator, item hash, currency, flags and per-group
 * totals that SetTransactionContainer computes. ParseTransaction reads the reply into base-class
 * setters and the signature. Transaction then joins command and reply into a URL-safe Base64 QR
 * string and fills the decimal receipt containers. All of these share the instance fields, so one
 * object holds one transaction at a time.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using PCSC.Iso7816;
using System.Runtime;
using PCSC;

namespace InsikaLinuxServer
{
    /// <summary>
    /// Totals for one tax group as Int64 integers; valueAddedTaxRate is kept in hundredths of a
    /// percent, so Transaction divides 1900 by 100 to show 19.
    /// </summary>
    public class TransactionContainer
    {
        public Int64 turnover = 0;
        public Int64 negativeTurnover = 0;
        public Int64 valueAddedTax = 0;
        public UInt32 valueAddedTaxRate = 0;
        public Int64 thirdPartyTurnover = 0;
        public TransactionContainer() { }
    }
    /// <summary>
    /// Receipt values for one tax group, produced in Transaction by dividing the integer totals by
    /// 100.
    /// </summary>
    public class BonContainer
    {
        public double dSteuerProzent = 0;
        public double dBrutto = 0;
        public double dNetto = 0;
        public double dSteuerValue = 0;
        public BonContainer() { }
    }
    public class InsikaTransaction : InsikaHashUnit
    {
        string httpInsika = "http://insika.de/verify.php?t1=";
        string transactionDate;
        string transactionTime;
        string insikaOperator;
        StringBuilder qrBase64String = null;
        string transactionBase64Request = null;
        string transactionBase64Receive = null;
        byte[] signatur = null;
        bool valueAddedTaxNotIncluded = false;
        bool trainingMode = false;
        bool deliveryNote = false;
        byte[] hashCode;
        List<byte> transactionBuff = new List<byte>();
        /// <summary>
        /// Slots 0 to 5 are tax groups fed by the matching index of each item's prices; slots 6 and
        /// 7 only collect third-party and delivery-note turnover when the TIM version is T.1.1.0.
        /// </summary>
        TransactionContainer[] transactionContainers = new TransactionContainer[8];
        BonContainer[] bonContainers = new BonContainer[6];
        /// <summary>
        /// Sums every item price into the container with the same index, so each item's prices
        /// array may have at most eight entries, or the index throws inside the caller's try block.
        /// </summary>
        private void SetTransactionContainer()
        {
                ClearTransactionContainers();
                foreach (InsikaHashItem hI in hashItems)
                {
                    for (int i = 0; i < hI.prices.Length; i++)
                    {
                        if (hI.prices[i] != 0)
                        {
                            // A third-party price is counted here and again as normal turnover
                            // below, since both branches run for the same price.
                            if (hI.thirdParty)
                            {
                                if (GetTIMVersion() == "T.1.1.0")
                                {
                                    transactionContainers[6].turnover += hI.prices[i];
                                }
                                else
                                {
                                    transactionContainers[i].thirdPartyTurnover += hI.prices[i];
                                }
                            }
                            if (hI.deliveryNote)
                            {
                                if (GetTIMVersion() == "T.1.1.0")
                                {
                                    transactionContainers[7].turnover += hI.prices[i];
                                }
                            }
                            Int64 price = hI.prices[i];
                            if (price > 0)
                            {
                                transactionContainers[i].turnover += price;
                            }
                            else
                            {
                                transactionContainers[i].negativeTurnover += price;
                            }
                        }
                    }
                }
                // Only the six tax groups get netting and tax; slots 6 and 7 keep their raw
                // turnover and no tax.
                for (int n = 0; n < 6; n++)
                {
                    TransactionContainer tC = transactionContainers[n];
                    if (tC.turnover == 0 && tC.negativeTurnover == 0)
                    {
                        continue;
                    }
                    // Nets the groups and flips the negative part to a positive size, for example
                    // prices 500 and -200 give turnover 300 and negativeTurnover 200.
                    tC.turnover += tC.negativeTurnover;
                    transactionContainers[n].negativeTurnover = -transactionContainers[n].negativeTurnover;
                    if (valueAddedTaxNotIncluded && transactionContainers[n].valueAddedTaxRate != 0)
                    {
                        double d = ((float)transactionContainers[n].turnover * 10000d) / (float)transactionContainers[n].valueAddedTaxRate;
                        transactionContainers[n].turnover = CLICommonTools.CommercialRounding(d);
                        d = ((float)transactionContainers[n].negativeTurnover * 10000d) / (float)transactionContainers[n].valueAddedTaxRate;
                        transactionContainers[n].negativeTurnover = CLICommonTools.CommercialRounding(d);
                    }
                    else
                    {
                        // Takes the tax out of a gross amount, for example turnover 11900 at rate
                        // 1900 gives 11900*1900/11900 = 1900; a rate of 0 gives tax 0. The product
                        // is cast to float before the division and rounded by
                        // CLICommonTools.CommercialRounding.
                        UInt32 vatRate = tC.valueAddedTaxRate;
                        double d = (float)(tC.turnover * vatRate) / ((float)vatRate + 10000d);
                        transactionContainers[n].valueAddedTax = CLICommonTools.CommercialRounding(d);
                    }
                }
        }
        /// <summary>
        /// Returns the base class's SHA-1 hash of the items when the TIM version is T.1.1.0 or
        /// algorithm slot 2 reports SHA-1, and null otherwise.
        /// </summary>
        byte[] GetHashItemsCode()
        {
            byte[] hashTemp;
            if((GetTIMVersion() == "T.1.1.0") || ((GetTIMVersion() != "T.1.1.0")
                && (GetCryptographicAlgorithm(2) == "SHA-1")))
            {
                hashTemp = GetHashCodeSHA1();
                return hashTemp;
            }
            return null;
        }
        /// <summary>
        /// Fills transactionBuff with a full command: four header bytes, a one-byte data length
        /// that is patched at the end, the tagged data, and a trailing zero byte. Returns false
        /// after storing an error message, except when the hash is null.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool SetTransactionBuff()
        {
            transactionBuff.Clear();
            // The byte at index 4 is a length placeholder that is overwritten once the data size
            // is known.
            transactionBuff.Add(0x80);
            transactionBuff.Add(0x40);
            transactionBuff.Add(0x00);
            transactionBuff.Add(0x00);
            transactionBuff.Add(0x00);
            // The date tag declares a fixed length of 4, which relies on the eight digits of
            // yyyyMMdd fitting in four BCD bytes.
            transactionBuff.Add(0xCD);
            transactionBuff.Add(0x04);
            transactionDate = DateTime.Now.ToString("yyyyMMdd");
            int int32 = Convert.ToInt32(transactionDate);
            byte[] bcdSequence = GetBCDSequence(int32, false);
            for (int i = 0; i < bcdSequence.Length; i++)
                transactionBuff.Add(bcdSequence[i]);
            transactionBuff.Add(0xCE);
            transactionBuff.Add(0x02);
            transactionTime = DateTime.Now.ToString("HHmm");
            int32 = Convert.ToInt32(transactionTime);
            bcdSequence = GetBCDSequence(int32, false);
            // Pads the time to two bytes when its BCD sequence is shorter, for example 00:05 gives
            // the value 5 and one leading 0x00.
            for (int i = bcdSequence.Length; i < 2; i++)
                transactionBuff.Add(0x00);
            for (int i = 0; i < bcdSequence.Length; i++)
                transactionBuff.Add(bcdSequence[i]);
            // The date and time are already in the buffer at this point, but the next build clears
            // it, so an early return leaves nothing to undo.
            if (String.IsNullOrEmpty(insikaOperator))
            {
                SetErrorMessage("Operator wurde nicht angegeben");
                return false;
            }
            transactionBuff.Add(0xC6);
            String tmpString = CharacterSubstitution(insikaOperator);
            // The length is one byte and each char is cut to its low byte, so the substituted
            // operator must be at most 255 single-byte characters.
            transactionBuff.Add((byte)tmpString.Length);
            for (int i = 0; i < tmpString.Length; i++)
                transactionBuff.Add((byte)tmpString[i]);
            transactionBuff.Add(0xC7);
            byte[] tmpBuff = GetHashItemsCode();
            hashCode = tmpBuff;
            // A missing hash stops the build without setting an error message here.
            if (tmpBuff == null)
            {
                return false;
            }
            transactionBuff.Add((byte)tmpBuff.Length);
            foreach (byte b in hashCode)
                transactionBuff.Add(b);
            transactionBuff.Add(0xC8);
            transactionBuff.Add(0x02);
            // Writes the currency code as two bytes, high byte first, for example 0x0123 becomes
            // 0x01 0x23.
            int cC = (int)GetCurrencyCode();
            transactionBuff.Add((byte)(cC >> 8));
            transactionBuff.Add((byte)cC);
            // These flags are tags with a zero length; their presence alone carries the meaning.
            if (valueAddedTaxNotIncluded)
            {
                transactionBuff.Add(0xC9);
                transactionBuff.Add(0x00);
            }
            if (trainingMode)
            {
                transactionBuff.Add(0xCA);
                transactionBuff.Add(0x00);
            }
            if (deliveryNote)
            {
                transactionBuff.Add(0xD7);
                transactionBuff.Add(0x00);
            }
            try
            {
                SetTransactionContainer();
                byte[] turnoverBuf = null;
                byte[] negativeTurnoverBuf = null;
                byte[] valueAddedTaxBuf = null;
                byte[] valueAddedTaxRateBuf = null;
                byte[] thirdPartyTurnoverBuf = null;
                // Writes one constructed group per container with non-zero turnover or negative
                // turnover. The group's nested value tags are sized first so the group length byte
                // can come before them.
                for (int index = 0; index < transactionContainers.Length; index++)
                {
                    TransactionContainer tC = transactionContainers[index];
                    if (tC.turnover == 0 && tC.negativeTurnover == 0)
                    {
                        continue;
                    }
                    int length = 0;
                    // Group tags run from 0xE1 for index 0 to 0xE8 for index 7, because & binds
                    // tighter than | and the low nibble holds index+1.
                    transactionBuff.Add((byte)((index + 1) & 0x0F | 0xE0));

                    Int64 tC_turnover = transactionContainers[index].turnover;
                    if (tC_turnover != 0)
                    {
                        turnoverBuf = GetBCDSequence(tC_turnover, true);
                        length = turnoverBuf.Length + 2;
                    }
                    Int64 tC_negativeTurnover = transactionContainers[index].negativeTurnover;
                    if (tC_negativeTurnover != 0)
                    {
                        negativeTurnoverBuf = GetBCDSequence(tC_negativeTurnover, true);
                        length = negativeTurnoverBuf.Length + length + 2;
                    }
                    Int64 tC_valueAddedTax = transactionContainers[index].valueAddedTax;
                    if (tC_valueAddedTax != 0)
                    {
                        valueAddedTaxBuf = GetBCDSequence(tC_valueAddedTax, true);
                        length = valueAddedTaxBuf.Length + length + 2;
                    }
                    UInt32 tC_valueAddedTaxRate = transactionContainers[index].valueAddedTaxRate;
                    if (tC_valueAddedTaxRate != 0)
                    {
                        // The rate is encoded with the flag false, like the date and time, while
                        // the money amounts use true.
                        valueAddedTaxRateBuf = GetBCDSequence(tC_valueAddedTaxRate, false);
                        length = valueAddedTaxRateBuf.Length + length + 2;
                    }
                    Int64 tC_thirdPartyTurnover = transactionContainers[index].thirdPartyTurnover;
                    if (tC_thirdPartyTurnover != 0)
                    {
                        thirdPartyTurnoverBuf = GetBCDSequence(tC_thirdPartyTurnover, true);
                        length = thirdPartyTurnoverBuf.Length + length + 2;
                    }

                    // Each present value adds its BCD length plus two bytes for its tag and
                    // length, and the sum must fit in one byte.
                    transactionBuff.Add((byte)length);

                    if (turnoverBuf != null)
                    {
                        transactionBuff.Add(0xD8);
                        transactionBuff.Add((byte)turnoverBuf.Length);
                        foreach (byte b in turnoverBuf)
                            transactionBuff.Add(b);
                    }
                    if (negativeTurnoverBuf != null)
                    {
                        transactionBuff.Add(0xD9);
                        transactionBuff.Add((byte)negativeTurnoverBuf.Length);
                        foreach (byte b in negativeTurnoverBuf)
                            transactionBuff.Add(b);
                    }
                    if (valueAddedTaxBuf != null)
                    {
                        transactionBuff.Add(0xDA);
                        transactionBuff.Add((byte)valueAddedTaxBuf.Length);
                        foreach (byte b in valueAddedTaxBuf)
                            transactionBuff.Add(b);
                    }
                    if (valueAddedTaxRateBuf != null)
                    {
                        transactionBuff.Add(0xDB);
                        transactionBuff.Add((byte)valueAddedTaxRateBuf.Length);
                        foreach (byte b in valueAddedTaxRateBuf)
                            transactionBuff.Add(b);
                    }
                    if (thirdPartyTurnoverBuf != null)
                    {
                        transactionBuff.Add(0xD6);
                        transactionBuff.Add((byte)thirdPartyTurnoverBuf.Length);
                        foreach (byte b in thirdPartyTurnoverBuf)
                            transactionBuff.Add(b);
                    }
                    // The buffers are declared outside the loop, so they are reset here to keep
                    // one group's values out of the next group.
                    turnoverBuf = null;
                    negativeTurnoverBuf = null;
                    valueAddedTaxBuf = null;
                    valueAddedTaxRateBuf = null;
                    thirdPartyTurnoverBuf = null;
                }
                // Sets the data length to the bytes after the five header bytes, for example Count
                // 105 gives 100. Then the trailing zero is appended and only those 100 data bytes
                // are Base64 encoded as the request string.
                transactionBuff[4] = (byte)(transactionBuff.Count - 5);
                transactionBuff.Add(0x00);
                byte[] temp = new byte[transactionBuff.Count - 6];
                for (int i = 0, j = 5; j < (transactionBuff.Count - 1); i++, j++)
                {
                    temp[i] = transactionBuff[j];
                }
                transactionBase64Request = Convert.ToBase64String(temp);
            }
            catch (Exception e)
            {
                SetErrorMessage(e.Message);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Walks the reply as tag, one-byte length, value, until it meets the byte 0x90. The last
        /// two bytes are left out of the Base64 receive string, which matches an ISO 7816 status
        /// word 90 00 at the end.
        /// </summary>
        void ParseTransaction(byte[] receiveBuffer)
        {
            byte insikaObis;
            int index = 0;
            uint ui32;
            int index1, index2;
            byte length;
            insikaObis = receiveBuffer[index];
            while (insikaObis != 0x90)
            {
                length = receiveBuffer[index + 1];
                switch (insikaObis)
                {
                    case 0xC4:
                        string steuerNummer = null;
                        // With a zero length the tax payer ID stays null and is passed on as null.
                        for (index2 = index + 2; index2 < index + length + 2; index2++) steuerNummer += (char)receiveBuffer[index2];
                        SetTaxPayerID(steuerNummer);
                        break;
                    case 0xCB:
                        ui32 = 0;
                        // Reads the value big-endian, for example 0x01 0x4C gives 332; more than
                        // four bytes would shift the high bytes out.
                        for (index1 = index + 2; index1 < (index + length + 2); index1++) ui32 = (ui32 << 8) | receiveBuffer[index1];
                        SetBookingSequenceNummer(ui32);
                        break;
                    case 0x9E:
                        signatur = null;
                        signatur = new byte[length];
                        int j = 0;
                        for (index1 = index + 2; index1 < (index + length + 2); index1++)
                        { signatur[j++] = receiveBuffer[index1]; }
                        break;
                    case 0xC5:
                        break;
                    // An unknown tag throws, and Transaction turns that into an error message and
                    // a false result.
                    default:
                        throw new Exception("Unerwarteter Befehl<Tag>");
                }
                // Jumps past the two header bytes and the value; a reply without 0x90 at a tag
                // position runs past the array and throws.
                index = length + index + 2;
                insikaObis = receiveBuffer[index];
            }
            int rB_length = receiveBuffer.Length;
            byte[] temp = new byte[rB_length - 2];
            for (ui32 = 0; ui32 < (receiveBuffer.Length - 2); ui32++) temp[ui32] = receiveBuffer[ui32];
            transactionBase64Receive = Convert.ToBase64String(temp);
        }
        /// <summary>
        /// Zeroes every container and restores the default rate of each tax group. Group 2 gets
        /// uint.MaxValue, group 3 and slots 6 and 7 get 0.
        /// </summary>
        void ClearTransactionContainers()
        {
            for (int i = 0; i < transactionContainers.Length; i++)
            {
                transactionContainers[i].turnover = 0;
                transactionContainers[i].negativeTurnover = 0;
                transactionContainers[i].valueAddedTax = 0;
                transactionContainers[i].valueAddedTaxRate = 0;
                transactionContainers[i].thirdPartyTurnover = 0;
                switch (i)
                {
                    case 0:
                        transactionContainers[0].valueAddedTaxRate = 1900;
                        break;
                    case 1:
                        transactionContainers[1].valueAddedTaxRate = 700;
                        break;
                    case 2:
                        transactionContainers[2].valueAddedTaxRate = uint.MaxValue;
                        break;
                    case 3:
                        transactionContainers[3].valueAddedTaxRate = 0;
                        break;
                    case 4:
                        transactionContainers[4].valueAddedTaxRate = 1070;
                        break;
                    case 5:
                        transactionContainers[5].valueAddedTaxRate = 550;
                        break;
                }
            }
        }
        /// <summary>
        /// Splits text into five-character pieces joined by '-', for example "ABCDEFGHIJKL" gives
        /// "ABCDE-FGHIJ-KL". A new line follows the dash before each full piece starting at an
        /// offset that is a non-zero multiple of 30, so six pieces sit on a line. Empty text gives
        /// null.
        /// </summary>
        protected String PrintCode32Parts5(String code32)
        {
            if (code32 == null)
            {
                return null;
            }
            String result;
            int i = 0;
            result = null;
            for (; i < code32.Length; )
            {
                int len = code32.Length - i;
                if (i != 0)
                {
                    result += '-';
                }
                if (len < 5)
                {
                    result += code32.Substring(i, len);
                    break;
                }
                else
                {
                    if (i % 30 == 0 && i != 0)
                    {
                        result += Environment.NewLine;
                    }
                    result += code32.Substring(i, 5);
                    i += 5;
                }
            }                        
            return result;
        }
        protected String GetTransactionRequest()
        {
            return transactionBase64Request;
        }
        protected String GetTransactionReceive()
        {
            return transactionBase64Receive;
        }
        /// <summary>
        /// Writes each hash byte as two uppercase hex digits; hashCode must have been set by a
        /// build that reached the hash step.
        /// </summary>
        protected String GetHashCodeString()
        {
            string hashString = null;
            foreach (byte b in hashCode)
            {
                hashString += string.Format("{0, 2:X2}", b);
            }
            return hashString;
        }
        /// <summary>
        /// Uses the same hex format as the hash, and gives null before any signature exists.
        /// </summary>
        protected String GetSignaturString()
        {
            if (signatur == null)
                return null;
            string sigString = null;
            foreach (byte b in signatur)
            {
                sigString += string.Format("{0, 2:X2}", b);
            }
            return sigString;
        }
        /// <summary>
        /// Keeps the caller's array itself, so later changes to it show in the signature strings.
        /// </summary>
        protected void SetSignatur(byte[] signatur)
        {
            this.signatur = signatur;
        }
        /// <summary>
        /// Fills every slot because the arrays start with null entries, and
        /// ClearTransactionContainers, the indexer and Transaction all dereference each slot.
        /// </summary>
        public InsikaTransaction()
        {
            for (int i = 0; i < transactionContainers.Length; i++)
            {
                transactionContainers[i] = new TransactionContainer();
            }
            for (int i = 0; i < bonContainers.Length; i++)
            {
                bonContainers[i] = new BonContainer();
            }
        }
        public string Operator
        {
            get { return insikaOperator; }
            set { insikaOperator = value; }
        }
        public void SetValueAddedTaxNotIncluded([MarshalAs(UnmanagedType.U1)] bool valueAddedTaxNotIncluded)
        {
            this.valueAddedTaxNotIncluded = valueAddedTaxNotIncluded;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsValueAddedTaxNotIncluded()
        {
            return valueAddedTaxNotIncluded;
        }
        public void SetTrainingMode([MarshalAs(UnmanagedType.U1)] bool trainingMode)
        {
            this.trainingMode = trainingMode;
        }
        public void SetDeliveryNote([MarshalAs(UnmanagedType.U1)] bool deliveryNote)
        {
            this.deliveryNote = deliveryNote;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsTrainingMode()
        {
            return trainingMode;
        }
        /// <summary>
        /// Sets the base class field that SetTransactionContainer reads for the per-group price
        /// sums.
        /// </summary>
        public void SetHashItems(InsikaHashItem[] hashItems)
        {
            this.hashItems = hashItems;
        }
        /// <summary>
        /// Checks activation or demo mode, builds the command and exchanges it with the card. It
        /// then parses the reply and builds the QR string and receipt containers, turning any
        /// exception into an error message and false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Transaction()
        {
            try
            {
                if (!(IsDLLActivated() || IsDLLDemoMode()))
                {
                    SetErrorMessage("DLL wurde nicht aktiviert");
                    return false;
                }
                if (!SetTransactionBuff())
                {
                    return false;
                }
                byte[] receiveBuffer = SmartCardExchange(transactionBuff.ToArray(), IsoCase.Case2Short);
                if (receiveBuffer == null)
                {
                    SetErrorMessage("Befehl <TRANSACTOIN> wurde nicht korrekt ausgeführt");
                    return false;
                }
                ParseTransaction(receiveBuffer);
                // Builds the QR data from the whole command (header, length and trailing zero)
                // followed by the reply without its last two bytes. For example a 106-byte command
                // and a 60-byte reply give 164 bytes: 106 from the command and 58 from the reply.
                int length1 = transactionBuff.Count - 2;
                byte[] temp = new byte[receiveBuffer.Length + length1];
                for (int i = 0, j = 0; i < temp.Length; ++i)
                {
                    if (i < transactionBuff.Count)
                    {
                        temp[i] = transactionBuff[j];
                    }
                    else
                    {
                        j = i == transactionBuff.Count ? 0 : j;
                        temp[i] = receiveBuffer[j];
                    }
                    ++j;
                }
                StringBuilder sBuilder = new StringBuilder(Convert.ToBase64String(temp));
                // sBuilder and qrBase64String are the same object, so both replacements act on one
                // builder and turn the Base64 into its URL-safe form, keeping '=' padding.
                qrBase64String = sBuilder;
                sBuilder.Replace('+', '-');
                qrBase64String.Replace('/', '_');
                qrBase64String.Insert(0, httpInsika);
                // In demo mode the signature, QR string, request and receive strings are replaced
                // by fixed values that do not depend on the items.
                if (IsDLLDemoMode())
                {
                    signatur = new byte[]{
                        0xc8,0x65,0x32,0xb2,0x43,
                        0x2d,0xfa,0x80,0x86,0xda,
                        0x31,0x6a,0x68,0xf6,0x14,
                        0x51,0x91,0xd8,0x7e,0xc1,
                        0x1d,0x15,0xea,0xc8,0x48,
                        0xac,0x77,0x80,0x46,0x95,
                        0x75,0x42,0xf1,0x20,0x33,
                        0x1c,0x3e,0x30,0xa9,0xcc,
                        0x77,0x63,0xe7,0x5c,0xb3,
                        0x2c,0xf7,0x65 };
                    qrBase64String = new StringBuilder(httpInsika + "gEAAAErNBCAXCALOAhEDxghpY2huaWNodMcUPxeYgYNG3T6TZZQ5mfYy1En_TK7IAgPS4QzYAgac2gIBHNsCGQDiDNgCICzaAgE82wIHAADEEElOU0lLQV9URVNUX01TU1PFAQHLAgFMnjDIZTKyQy36gIbaMWpo9hRRkdh-wR0V6shIrHeARpV1QvEgMxw-MKnMd2PnXLMs92U=");
                    transactionBase64Request = "zQQgFwgCzgIRA8YIaWNobmljaHTHFD8XmIGDRt0+k2WUOZn2MtRJ/0yuyAID0uEM2AIGnNoCARzbAhkA4gzYAiAs2gIBPNsCBwA=";
                    transactionBase64Receive = "xBBJTlNJS0FfVEVTVF9NU1NTxQEBywIBTJ4wyGUyskMt+oCG2jFqaPYUUZHYfsEdFerISKx3gEaVdULxIDMcPjCpzHdj51yzLPdl";
                }
                // Only the six tax groups get receipt values, taken from the netted turnover. For
                // example turnover 11900, tax 1900 and rate 1900 give gross 119, tax 19, net 100
                // and 19 percent.
                for (int i = 0; i < 6; i++)
                {
                    TransactionContainer tC = transactionContainers[i];
                    if (tC.turnover != 0)
                    {
                        if (valueAddedTaxNotIncluded)
                        {
                            bonContainers[i].dSteuerProzent = 0;
                            bonContainers[i].dBrutto = ((float)transactionContainers[i].turnover) / 100d;
                            bonContainers[i].dNetto = bonContainers[i].dBrutto;
                            bonContainers[i].dSteuerValue = 0;
                        }
                        else
                        {
                            bonContainers[i].dSteuerProzent = ((float)tC.valueAddedTaxRate) / 100d;
                            bonContainers[i].dBrutto = ((float)transactionContainers[i].turnover) / 100d;
                            bonContainers[i].dSteuerValue = ((float)transactionContainers[i].valueAddedTax) / 100d;
                            tC = transactionContainers[i];
                            bonContainers[i].dNetto = ((float)(tC.turnover - tC.valueAddedTax)) / 100d;
                        }
                    }
                    else
                    {
                        // Replaces the object in the array, so a BonContainer a caller read
                        // earlier keeps its old values.
                        bonContainers[i] = new BonContainer();
                    }
                }
            }
            catch (Exception e)
            {
                SetErrorMessage(e.Message);
                return false;
            }
            return true;
        }
        /// <summary>
        /// qrBase64String is only set by a Transaction call that gets past the card exchange and
        /// parsing.
        /// </summary>
        public String GetQRString()
        {
            return qrBase64String.ToString();
        }
        public String GetTransactionDate()
        {
            return transactionDate;
        }
        public String GetTransactionTime()
        {
            return transactionTime;
        }
        /// <summary>
        /// Returns the live container, but every build resets all its fields, so changes made
        /// through it do not carry into the next transaction.
        /// </summary>
        [IndexerName("TransactionContainers")]
        public TransactionContainer this[int i]
        {
            get { return transactionContainers[i]; }
        }
        public int GetTransactionContainersLength()
        {
            return transactionContainers.Length;
        }
        public BonContainer[] GetBonContainers()
        {
            return bonContainers;
        }
        public String GetHashCode32String()
        {
            // Encodes the stored hash with Base32Url; the result depends on hashCode from the last
            // build.
            Base32Url bUrl = new Base32Url();
            return bUrl.ToBase32String(hashCode);
        }
        public String GetHashCode32Parts5()
        {
            return PrintCode32Parts5(GetHashCode32String());
        }
        public String GetSignatur32String()
        {
            if (signatur == null)
            {
                return null;
            }
            Base32Url bUrl = new Base32Url();
            // An "=" is appended to the Base32 text of the signature; without a signature the
            // result is null, which PrintCode32Parts5 passes through as null.
            return (bUrl.ToBase32String(signatur) + "=");

        }
        public String GetSignatur32Parts5()
        {
            return PrintCode32Parts5(GetSignatur32String());
        }
    }
}
