/*
 * Serializes a list of sale items into a tag-length-value byte buffer and hashes it with SHA-1.
 * GetHashCodeSHA1 drives the work: SetHashBuff clears the shared hashBuff, then appends each item
 * in array order, skipping any item whose GetSumPrice is zero. Each item contributes quantity,
 * optional unit, designation, optional flag tags and one tag per nonzero price. Text fields pass
 * through CharacterSubstitution and prices through GetBCDSequence, which derived classes also use
 * for their own fields. Validation errors thrown by the helpers become a false result with the
 * message in ExceptionMessage, and the Base64 of a completed buffer is kept for
 * GetItemListEncoded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace DalraFen
{
    public class InsikaHashUnit : InsikaCertificate
    {
        /// <summary>
        /// Shared buffer that SetHashBuff empties and the SetHashBuff helpers append to, in item
        /// order; GetHashCodeSHA1 hashes its contents right after it has been rebuilt.
        /// </summary>
        private List<byte> hashBuff = new List<byte>();
        /// <summary>
        /// Base64 of the last buffer that was built without error; stays null until SetHashBuff
        /// first succeeds and keeps its old value when a later build fails.
        /// </summary>
        String hashBase64String = null;
        protected InsikaHashItem[] hashItems;
        public InsikaHashItem[] HashItems { get => hashItems; set => hashItems = value; }
        /// <summary>
        /// Writes tag 0xA0, a length byte and the amount as ASCII text. The number is formatted
        /// with the current culture, so a decimal comma becomes a dot: 1.5 formatted as "1,5" is
        /// written as A0 03 '1' '.' '5'. Zero or negative amounts and texts longer than 16
        /// characters throw, and SetHashBuff reports the exception as a false result.
        /// </summary>
        private void SetHashBuffQuantityOrNumber(float quantityOrNumber)
        {
            if (quantityOrNumber <= 0)
            {
                throw new Exception("ITEM Menge/Anzahl darf nicht kleiner oder gleich null sein");
            }
            String quantityOrNumberString = String.Format("{0}", quantityOrNumber);
            if (quantityOrNumberString.Length > 16)
            {
                throw new Exception("ITEM Menge/Anzahl darf nicht länger als 16 sein");
            }
            hashBuff.Add(0xA0);
            hashBuff.Add((byte)quantityOrNumberString.Length);
            for (int i = 0; i < quantityOrNumberString.Length; i++)
            {
                Char c = quantityOrNumberString[i];
                c = c == ',' ? '.' : c;
                hashBuff.Add((byte)c);
            }
        }
        /// <summary>
        /// Optional tag 0xA1. A null unit, or one that CharacterSubstitution reduces to null, adds
        /// nothing. The unit is cut to 8 characters before substitution, so its value is at most 8
        /// bytes; for example, "Stück" is written as A1 05 followed by "st#ck".
        /// </summary>
        private void SetHashBuffQuantityUnit(String quantityUnit)
        {
            if (quantityUnit == null)
            {
                return;
            }
            if (quantityUnit.Length > 8)
            {
                quantityUnit = quantityUnit.Substring(0, 8);
            }
            quantityUnit = CharacterSubstitution(quantityUnit);
            if (quantityUnit == null)
            {
                return;
            }
            hashBuff.Add(0xA1);
            hashBuff.Add((byte)quantityUnit.Length);
            for (int i = 0; i < quantityUnit.Length; i++)
            {
                Char c = quantityUnit[i];
                hashBuff.Add((byte)c);
            }
        }
        /// <summary>
        /// Mandatory tag 0xA2 holding the substituted designation, at most 16 bytes long. A null,
        /// empty or whitespace-only designation throws, which aborts the whole buffer build.
        /// </summary>
        private void SetHashBuffCommercialDesignation(String commercialDesignation)
        {
            commercialDesignation = CharacterSubstitution(commercialDesignation);
            if (commercialDesignation == null)
            {
                throw new Exception("ITEM Handelsübliche Bezeichnung muss ausgefüllt werden");
            }
            hashBuff.Add(0xA2);
            hashBuff.Add((byte)commercialDesignation.Length);
            for (int i = 0; i < commercialDesignation.Length; i++)
            {
                Char c = commercialDesignation[i];
                hashBuff.Add((byte)c);
            }
        }
        /// <summary>
        /// Each set flag adds a tag with a zero length byte and no value: 0xAA for discount or
        /// surcharge, 0xAB for voucher. With both flags clear, nothing is written.
        /// </summary>
        private void SetHashBuffDiscountSurchargeVoucher([MarshalAs(UnmanagedType.U1)] bool discountOrSurcharge, [MarshalAs(UnmanagedType.U1)] bool voucher)
        {
            if (discountOrSurcharge)
            {
                hashBuff.Add(0xAA);
                hashBuff.Add(0x00);
            }
            if (voucher)
            {
                hashBuff.Add(0xAB);
                hashBuff.Add(0x00);
            }
        }
        /// <summary>
        /// Writes one tag per nonzero entry in Prices, numbering entries from 1 in the low nibble:
        /// entry 0 gives 0xB1 and entry 2 gives 0xB3. The value is signed BCD, so a price of 1234
        /// in entry 0 becomes B1 03 01 23 4C. Zero entries are left out, so tag numbers can have
        /// gaps.
        /// </summary>
        private void SetHashBuffPrice(InsikaHashItem hI)
        {
            try
            {
                for (int i = 0; i < hI.Prices.Length; i++)
                {
                    if (hI.Prices[i] == 0)
                    {
                        continue;
                    }

                    byte prices = (byte)((i + 1) & 0x0F | 0xB0);
                    hashBuff.Add(prices);
                    byte[] bcdSequence = GetBCDSequence(hI.Prices[i], true);
                    hashBuff.Add((byte)bcdSequence.Length);
                    foreach (byte b in bcdSequence)
                        hashBuff.Add(b);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// Rebuilds hashBuff from hashItems and stores its Base64. Any exception from the helpers,
        /// including the one from iterating a null hashItems, is caught: its message goes to
        /// ExceptionMessage and false is returned.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool SetHashBuff()
        {
            try
            {
                hashBuff.Clear();
                foreach (InsikaHashItem hI in hashItems)
                {
                    if (hI.GetSumPrice() == 0)
                    {
                        continue;
                    }
                    SetHashBuffQuantityOrNumber(hI.QuantityOrNumber);
                    SetHashBuffQuantityUnit(hI.QuantityUnit);
                    SetHashBuffCommercialDesignation(hI.CommercialDesignation);
                    SetHashBuffDiscountSurchargeVoucher(hI.DiscountOrSurcharge, hI.Voucher);
                    SetHashBuffPrice(hI);
                }
                hashBase64String = System.Convert.ToBase64String(hashBuff.ToArray());
            }
            catch (Exception e)
            {
                ExceptionMessage = e.Message;
                return false;
            }
            return true;
        }
        /// <summary>
        /// Protected, so instances come only through derived classes such as InsikaTransaction.
        /// </summary>
        protected InsikaHashUnit()
        {
        }
        /// <summary>
        /// Lowercases the text, then keeps digits and a to z and writes '#' for every other
        /// character whose low byte is at least 0x21 and not 0x7F. Spaces and control characters
        /// are dropped. Output stops at 16 characters. Null, empty or whitespace-only input returns
        /// null, as does input made only of dropped characters. Example: "Kg Brot!" gives
        /// "kgbrot#".
        /// </summary>
        protected String CharacterSubstitution(String sourceString)
        {
            if (String.IsNullOrEmpty(sourceString) || String.IsNullOrWhiteSpace(sourceString))
            {
                return null;
            }
            String destinationString = null;
            char myChar;
            byte myByte;
            int counter = 0;
            String lowerString = sourceString.ToLower();
            for (int i = 0; i < lowerString.Length; i++)
            {
                myChar = lowerString[i];
                // The cast keeps only the low 8 bits of the character, so the range test below
                // works on that byte.
                myByte = (byte)myChar;
                if (myByte >= 0x21 && myByte != 0x7f)
                {
                    if ((myChar >= '0' && myChar <= '9') || (myChar >= 'a' && myChar <= 'z'))
                    {
                        destinationString += myChar;
                    }
                    else
                    {
                        destinationString += '#';
                    }
                    counter++;
                }
                if (counter >= 16)
                {
                    break;
                }
            }
            return destinationString;
        }
        /// <summary>
        /// Packs the decimal digits of the absolute value two per byte, most significant first.
        /// Signed output adds a final sign nibble, 0xC for zero or positive and 0xD for negative,
        /// plus a leading zero nibble when needed: 1234 gives 01 23 4C, -123 gives 12 3D and 0
        /// gives 0C. Unsigned output has no sign nibble: 1234 gives 12 34, 930 gives 09 30, and 0
        /// gives an empty array. More than 11 digits throw.
        /// </summary>
        protected byte[] GetBCDSequence(Int64 price, [MarshalAs(UnmanagedType.U1)] bool bSigned)
        {
            byte[] digits = new byte[11];
            int digitCount = 0;
            Int64 absolutePrice = ((price >= 0) ? price : (-price));
            Int64 rest = absolutePrice;
            if (absolutePrice != 0)
            {
                while (true)
                {
                    // Caps the digit count at the 11 slots of digits; the check runs before a
                    // twelfth digit would be stored.
                    if (digitCount > 10)
                    {
                        throw new Exception("Der Preise hat mehr als 11 gültigen Stellen");
                    }
                    Int64 quotient = rest / 10;
                    digits[digitCount] = (byte)(rest - quotient * 10);
                    digitCount++;
                    rest = quotient;
                    if (quotient == 0)
                    {
                        break;
                    }
                }
            }
            // Computes the signed size, which is the digits plus one sign nibble rounded up to
            // whole bytes (4 digits give 3 bytes, 3 digits give 2). Unsigned output with an even
            // digit count needs one byte less.
            int odd = digitCount % 2;
            int byteCount;
            if (odd != 0)
            {
                byteCount = (digitCount + 1) / 2;
            }
            else
            {
                byteCount = digitCount / 2 + 1;
            }
            int resultLength = byteCount;
            if (!bSigned && odd == 0)
            {
                resultLength = byteCount - 1;
            }
            byte[] result = new byte[resultLength];
            bool highNibbleSet = false;
            int resultIndex = 0;
            for (int digitIndex = digitCount - 1; digitIndex >= 0; digitIndex--)
            {
                // Fires when the nibble count is odd: signed with an even digit count, or unsigned
                // with an odd one. The first digit then goes alone into the low nibble of the
                // first byte, which supplies the leading zero nibble.
                if (digitIndex == digitCount - 1 && ((odd == 0) == bSigned))
                {
                    result[resultIndex] = digits[digitIndex];
                    resultIndex++;
                    highNibbleSet = false;
                }
                else if (highNibbleSet)
                {
                    result[resultIndex] = (byte)((result[resultIndex] << 4) | digits[digitIndex]);
                    resultIndex++;
                    highNibbleSet = false;
                }
                else
                {
                    result[resultIndex] = digits[digitIndex];
                    highNibbleSet = true;
                }
            }
            // At this point the last digit sits in the low nibble of the final byte; shifting it
            // up makes room for the sign nibble.
            if (bSigned)
            {
                if (price < 0)
                {
                    result[resultIndex] = (byte)((result[resultIndex] << 4) | 13u);
                }
                else
                {
                    result[resultIndex] = (byte)((result[resultIndex] << 4) | 12u);
                }
            }
            return result;
        }
        // Uhrzeit HHmm in BCD, immer 2 Byte: von 0:00 bis 0:59 hat die Zahl weniger Stellen, davor kommen Null-Bytes
        protected byte[] GetTimeBCDSequence(int time)
        {
            // An input of 5 yields the one-byte sequence 05, padded to 00 05; an input of 0 yields
            // an empty sequence, padded to 00 00.
            byte[] bcd = GetBCDSequence(time, false);
            return new byte[2 - bcd.Length].Concat(bcd).ToArray();
        }
        /// <summary>
        /// Returns the 20-byte SHA-1 of the freshly rebuilt item buffer, or null when building the
        /// buffer failed.
        /// </summary>
        protected byte[] GetHashCodeSHA1()
        {
            if (!SetHashBuff())
            {
                return null;
            }
            SHA1Managed hashAlgorithm = new SHA1Managed();
            return hashAlgorithm.ComputeHash(hashBuff.ToArray());
        }

        public String GetItemListEncoded()
        {
            return hashBase64String;
        }
    }
}
