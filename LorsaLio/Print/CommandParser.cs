/*
 * Holds ESC/POS command prefixes and option codes for a receipt printer as public static fields,
 * plus a converter that turns a .NET string into one byte per recognized char. Most command arrays
 * are bare prefixes, so the caller appends the parameter byte itself, for example
 * SetTextAlignBytes followed by one of the TextAlign values, or SetCharSetBytes followed by a code
 * page number. No member keeps state between calls. The fields are mutable statics, so reassigning
 * one changes it for every caller in the process.
 */
using System;

namespace LorsaLio.Print
{
    /// <summary>
    /// Nothing here reads printer input; the class only supplies byte sequences and encodes text
    /// for sending.
    /// </summary>
    public class CommandParser
    {
        /// <summary>
        /// Character code table numbers for ESC t (SetCharSetBytes), sent as the single byte after
        /// that prefix. They follow the ESC/POS table numbering, which leaves out 6 to 15, so the
        /// list jumps from 5 to 16.
        /// </summary>
        public static int Pc437UsaStandardEurope = 0;
        public static int Katakana = 1;
        public static int Pc850Multilingual = 2;
        public static int Pc860Portuguese = 3;
        public static int Pc863CanadianFrench = 4;
        public static int Pc865Nordic = 5;
        public static int Wpc1252 = 16;
        public static int Pc866Cyrillic2 = 17;
        public static int Pc852Latin2 = 18;
        /// <summary>
        /// The text converter below reads none of these values and emits the same bytes whichever
        /// table the caller selects with ESC t, so the selected table decides which glyph each byte
        /// prints as.
        /// </summary>
        public static int Pc858Euro = 19;

        /// <summary>
        /// Parameters for ESC a (SetTextAlignBytes). They are the ASCII digits '0', '1' and '2' (48
        /// to 50), which ESC/POS accepts in place of the raw values 0 to 2. The image code in
        /// PicturePrint sends 49 after ESC a to center its output.
        /// </summary>
        public static int TextAlignLeft = 48;
        public static int TextAlignCenter = 49;
        public static int TextAlignRight = 50;

        /// <summary>
        /// A single LF prints the buffered line and advances the paper by the current line spacing.
        /// </summary>
        public static byte[] LineFeedBytes = new byte[1] { 0x0A };
        /// <summary>
        /// ESC @ returns the printer to its power-on settings and clears print mode, alignment and
        /// line spacing set earlier, so send it before the other settings, not after.
        /// </summary>
        public static byte[] InitPrinterBytes = new byte[2] { 0x1B, 0x40 };
        /// <summary>
        /// ESC i, sent with no parameter byte, requests a paper cut.
        /// </summary>
        public static byte[] CutPaperBytes = new byte[2] { 0x1B, 0x69 };
        /// <summary>
        /// A complete ESC p m t1 t2 command: m = 0 picks the drawer pin, and the two 0x78 bytes are
        /// the pulse on and off times in the printer's time units.
        /// </summary>
        public static byte[] OpenCashboxBytes = new byte[5] { 0x1B, 0x70, 0x00, 0x78, 0x78 };

        /// <summary>
        /// ESC ! needs one following byte whose bits select font, emphasis, double height, double
        /// width and underline. No mode values are defined here, so the caller builds that byte.
        /// </summary>
        public static byte[] SetPrintModeBytes = new byte[2] { 0x1B, 0x21 };
        /// <summary>
        /// ESC t needs one following byte, one of the code page numbers above.
        /// </summary>
        public static byte[] SetCharSetBytes = new byte[2] { 0x1B, 0x74 };
        /// <summary>
        /// ESC a needs one following byte, one of the TextAlign values.
        /// </summary>
        public static byte[] SetTextAlignBytes = new byte[2] { 0x1B, 0x61 };
        /// <summary>
        /// ESC 2 takes no parameter and restores the default line spacing, so unlike most prefixes
        /// here it is complete as it stands.
        /// </summary>
        public static byte[] SetDefaultLineSpacingBytes = new byte[2] { 0x1B, 0x32 };
        /// <summary>
        /// ESC 3 needs one following byte n, the line spacing in motion units. The image code uses
        /// this command with 24 so that 24-dot strips touch.
        /// </summary>
        public static byte[] SetLineSpacingBytes = new byte[2] { 0x1B, 0x33 };

        /// <summary>
        /// Encodes text one UTF-16 char at a time. Each char that matches a known literal writes
        /// one byte into the next free output slot, and any other char is skipped. The array is
        /// sized to text.Length up front and only matched chars advance the slot, so skipped chars
        /// leave zero bytes at the end instead of shortening the array: "a", tab, "b" gives 97, 98,
        /// 0. A null argument throws at text.Length, and an empty string gives an empty array.
        /// </summary>
        public static byte[] GetByteArrayFromUtf8TextToPc437(string text)
        {
            // This is an upper bound on output length. At most one byte is written per input char,
            // so the array cannot overflow even though index may lag behind i.
            var result = new byte[text.Length];
            // This is the next output slot. It trails i by the number of chars skipped so far.
            int index = 0;

            for (int i = 0; i < text.Length; i++)
            {
                // Both branches yield the same single char. At every position but the last,
                // Substring(i, 1) takes one char, and at the last position Substring(i) takes the
                // remainder, which is also one char. string.Equals on two strings compares
                // ordinally, so "A" and "a" stay distinct.
                string subStr = text.Substring(i);
                if (i < result.Length - 1)
                    subStr = text.Substring(i, 1);

                // This flag guards the chain below so that at most one branch writes per char.
                // Each literal is distinct, so the branch order changes only how many comparisons
                // run, not the output.
                var converted = false;

                // Printable ASCII from space (32) through tilde (126) maps to its own code value,
                // so each of these branches writes the number the char already has in ASCII.
                if (subStr.Equals(" "))
                {
                    converted = true;
                    result[index] = 32;
                }
                if (!converted)
                    if (subStr.Equals("!"))
                    {
                        converted = true;
                        result[index] = 33;
                    }
                if (!converted)
                    if (subStr.Equals("\""))
                    {
                        converted = true;
                        result[index] = 34;
                    }
                if (!converted)
                    if (subStr.Equals("#"))
                    {
                        converted = true;
                        result[index] = 35;
                    }
                if (!converted)
                    if (subStr.Equals("$"))
                    {
                        converted = true;
                        result[index] = 36;
                    }
                if (!converted)
                    if (subStr.Equals("%"))
                    {
                        converted = true;
                        result[index] = 37;
                    }
                if (!converted)
                    if (subStr.Equals("&"))
                    {
                        converted = true;
                        result[index] = 38;
                    }
                if (!converted)
                    if (subStr.Equals("'"))
                    {
                        converted = true;
                        result[index] = 39;
                    }
                if (!converted)
                    if (subStr.Equals("("))
                    {
                        converted = true;
                        result[index] = 40;
                    }
                if (!converted)
                    if (subStr.Equals(")"))
                    {
                        converted = true;
                        result[index] = 41;
                    }
                if (!converted)
                    if (subStr.Equals("*"))
                    {
                        converted = true;
                        result[index] = 42;
                    }
                if (!converted)
                    if (subStr.Equals("+"))
                    {
                        converted = true;
                        result[index] = 43;
                    }
                if (!converted)
                    if (subStr.Equals(","))
                    {
                        converted = true;
                        result[index] = 44;
                    }
                if (!converted)
                    if (subStr.Equals("-"))
                    {
                        converted = true;
                        result[index] = 45;
                    }
                if (!converted)
                    if (subStr.Equals("."))
                    {
                        converted = true;
                        result[index] = 46;
                    }
                if (!converted)
                    if (subStr.Equals("/"))
                    {
                        converted = true;
                        result[index] = 47;
                    }
                // Digits 0 to 9 become 48 to 57, so "42" gives 52, 50.
                if (!converted)
                    if (subStr.Equals("0"))
                    {
                        converted = true;
                        result[index] = 48;
                    }
                if (!converted)
                    if (subStr.Equals("1"))
                    {
                        converted = true;
                        result[index] = 49;
                    }
                if (!converted)
                    if (subStr.Equals("2"))
                    {
                        converted = true;
                        result[index] = 50;
                    }
                if (!converted)
                    if (subStr.Equals("3"))
                    {
                        converted = true;
                        result[index] = 51;
                    }
                if (!converted)
                    if (subStr.Equals("4"))
                    {
                        converted = true;
                        result[index] = 52;
                    }
                if (!converted)
                    if (subStr.Equals("5"))
                    {
                        converted = true;
                        result[index] = 53;
                    }
                if (!converted)
                    if (subStr.Equals("6"))
                    {
                        converted = true;
                        result[index] = 54;
                    }
                if (!converted)
                    if (subStr.Equals("7"))
                    {
                        converted = true;
                        result[index] = 55;
                    }
                if (!converted)
                    if (subStr.Equals("8"))
                    {
                        converted = true;
                        result[index] = 56;
                    }
                if (!converted)
                    if (subStr.Equals("9"))
                    {
                        converted = true;
                        result[index] = 57;
                    }
                if (!converted)
                    if (subStr.Equals(":"))
                    {
                        converted = true;
                        result[index] = 58;
                    }
                if (!converted)
                    if (subStr.Equals(";"))
                    {
                        converted = true;
                        result[index] = 59;
                    }
                if (!converted)
                    if (subStr.Equals("<"))
                    {
                        converted = true;
                        result[index] = 60;
                    }
                if (!converted)
                    if (subStr.Equals("="))
                    {
                        converted = true;
                        result[index] = 61;
                    }
                if (!converted)
                    if (subStr.Equals(">"))
                    {
                        converted = true;
                        result[index] = 62;
                    }
                if (!converted)
                    if (subStr.Equals("?"))
                    {
                        converted = true;
                        result[index] = 63;
                    }
                if (!converted)
                    if (subStr.Equals("@"))
                    {
                        converted = true;
                        result[index] = 64;
                    }
                // Uppercase A to Z become 65 to 90. No case folding happens, and accented capitals
                // other than the umlauts handled further down are dropped.
                if (!converted)
                    if (subStr.Equals("A"))
                    {
                        converted = true;
                        result[index] = 65;
                    }
                if (!converted)
                    if (subStr.Equals("B"))
                    {
                        converted = true;
                        result[index] = 66;
                    }
                if (!converted)
                    if (subStr.Equals("C"))
                    {
                        converted = true;
                        result[index] = 67;
                    }
                if (!converted)
                    if (subStr.Equals("D"))
                    {
                        converted = true;
                        result[index] = 68;
                    }
                if (!converted)
                    if (subStr.Equals("E"))
                    {
                        converted = true;
                        result[index] = 69;
                    }
                if (!converted)
                    if (subStr.Equals("F"))
                    {
                        converted = true;
                        result[index] = 70;
                    }
                if (!converted)
                    if (subStr.Equals("G"))
                    {
                        converted = true;
                        result[index] = 71;
                    }
                if (!converted)
                    if (subStr.Equals("H"))
                    {
                        converted = true;
                        result[index] = 72;
                    }
                if (!converted)
                    if (subStr.Equals("I"))
                    {
                        converted = true;
                        result[index] = 73;
                    }
                if (!converted)
                    if (subStr.Equals("J"))
                    {
                        converted = true;
                        result[index] = 74;
                    }
                if (!converted)
                    if (subStr.Equals("K"))
                    {
                        converted = true;
                        result[index] = 75;
                    }
                if (!converted)
                    if (subStr.Equals("L"))
                    {
                        converted = true;
                        result[index] = 76;
                    }
                if (!converted)
                    if (subStr.Equals("M"))
                    {
                        converted = true;
                        result[index] = 77;
                    }
                if (!converted)
                    if (subStr.Equals("N"))
                    {
                        converted = true;
                        result[index] = 78;
                    }
                if (!converted)
                    if (subStr.Equals("O"))
                    {
                        converted = true;
                        result[index] = 79;
                    }
                if (!converted)
                    if (subStr.Equals("P"))
                    {
                        converted = true;
                        result[index] = 80;
                    }
                if (!converted)
                    if (subStr.Equals("Q"))
                    {
                        converted = true;
                        result[index] = 81;
                    }
                if (!converted)
                    if (subStr.Equals("R"))
                    {
                        converted = true;
                        result[index] = 82;
                    }
                if (!converted)
                    if (subStr.Equals("S"))
                    {
                        converted = true;
                        result[index] = 83;
                    }
                if (!converted)
                    if (subStr.Equals("T"))
                    {
                        converted = true;
                        result[index] = 84;
                    }
                if (!converted)
                    if (subStr.Equals("U"))
                    {
                        converted = true;
                        result[index] = 85;
                    }
                if (!converted)
                    if (subStr.Equals("V"))
                    {
                        converted = true;
                        result[index] = 86;
                    }
                if (!converted)
                    if (subStr.Equals("W"))
                    {
                        converted = true;
                        result[index] = 87;
                    }
                if (!converted)
                    if (subStr.Equals("X"))
                    {
                        converted = true;
                        result[index] = 88;
                    }
                if (!converted)
                    if (subStr.Equals("Y"))
                    {
                        converted = true;
                        result[index] = 89;
                    }
                if (!converted)
                    if (subStr.Equals("Z"))
                    {
                        converted = true;
                        result[index] = 90;
                    }
                // Bracket, backslash, caret, underscore and backtick fill 91 to 96 between the two
                // letter runs.
                if (!converted)
                    if (subStr.Equals("["))
                    {
                        converted = true;
                        result[index] = 91;
                    }
                if (!converted)
                    if (subStr.Equals("\\"))
                    {
                        converted = true;
                        result[index] = 92;
                    }
                if (!converted)
                    if (subStr.Equals("]"))
                    {
                        converted = true;
                        result[index] = 93;
                    }
                if (!converted)
                    if (subStr.Equals("^"))
                    {
                        converted = true;
                        result[index] = 94;
                    }
                if (!converted)
                    if (subStr.Equals("_"))
                    {
                        converted = true;
                        result[index] = 95;
                    }
                if (!converted)
                    if (subStr.Equals("`"))
                    {
                        converted = true;
                        result[index] = 96;
                    }
                // Lowercase a to z become 97 to 122.
                if (!converted)
                    if (subStr.Equals("a"))
                    {
                        converted = true;
                        result[index] = 97;
                    }
                if (!converted)
                    if (subStr.Equals("b"))
                    {
                        converted = true;
                        result[index] = 98;
                    }
                if (!converted)
                    if (subStr.Equals("c"))
                    {
                        converted = true;
                        result[index] = 99;
                    }
                if (!converted)
                    if (subStr.Equals("d"))
                    {
                        converted = true;
                        result[index] = 100;
                    }
                if (!converted)
                    if (subStr.Equals("e"))
                    {
                        converted = true;
                        result[index] = 101;
                    }
                if (!converted)
                    if (subStr.Equals("f"))
                    {
                        converted = true;
                        result[index] = 102;
                    }
                if (!converted)
                    if (subStr.Equals("g"))
                    {
                        converted = true;
                        result[index] = 103;
                    }
                if (!converted)
                    if (subStr.Equals("h"))
                    {
                        converted = true;
                        result[index] = 104;
                    }
                if (!converted)
                    if (subStr.Equals("i"))
                    {
                        converted = true;
                        result[index] = 105;
                    }
                if (!converted)
                    if (subStr.Equals("j"))
                    {
                        converted = true;
                        result[index] = 106;
                    }
                if (!converted)
                    if (subStr.Equals("k"))
                    {
                        converted = true;
                        result[index] = 107;
                    }
                if (!converted)
                    if (subStr.Equals("l"))
                    {
                        converted = true;
                        result[index] = 108;
                    }
                if (!converted)
                    if (subStr.Equals("m"))
                    {
                        converted = true;
                        result[index] = 109;
                    }
                if (!converted)
                    if (subStr.Equals("n"))
                    {
                        converted = true;
                        result[index] = 110;
                    }
                if (!converted)
                    if (subStr.Equals("o"))
                    {
                        converted = true;
                        result[index] = 111;
                    }
                if (!converted)
                    if (subStr.Equals("p"))
                    {
                        converted = true;
                        result[index] = 112;
                    }
                if (!converted)
                    if (subStr.Equals("q"))
                    {
                        converted = true;
                        result[index] = 113;
                    }
                if (!converted)
                    if (subStr.Equals("r"))
                    {
                        converted = true;
                        result[index] = 114;
                    }
                if (!converted)
                    if (subStr.Equals("s"))
                    {
                        converted = true;
                        result[index] = 115;
                    }
                if (!converted)
                    if (subStr.Equals("t"))
                    {
                        converted = true;
                        result[index] = 116;
                    }
                if (!converted)
                    if (subStr.Equals("u"))
                    {
                        converted = true;
                        result[index] = 117;
                    }
                if (!converted)
                    if (subStr.Equals("v"))
                    {
                        converted = true;
                        result[index] = 118;
                    }
                if (!converted)
                    if (subStr.Equals("w"))
                    {
                        converted = true;
                        result[index] = 119;
                    }
                if (!converted)
                    if (subStr.Equals("x"))
                    {
                        converted = true;
                        result[index] = 120;
                    }
                if (!converted)
                    if (subStr.Equals("y"))
                    {
                        converted = true;
                        result[index] = 121;
                    }
                if (!converted)
                    if (subStr.Equals("z"))
                    {
                        converted = true;
                        result[index] = 122;
                    }
                if (!converted)
                    if (subStr.Equals("{"))
                    {
                        converted = true;
                        result[index] = 123;
                    }
                if (!converted)
                    if (subStr.Equals("|"))
                    {
                        converted = true;
                        result[index] = 124;
                    }
                if (!converted)
                    if (subStr.Equals("}"))
                    {
                        converted = true;
                        result[index] = 125;
                    }
                if (!converted)
                    if (subStr.Equals("~"))
                    {
                        converted = true;
                        result[index] = 126;
                    }
                // From here on the chars are outside ASCII. The German umlauts get their PC437
                // positions: Ä 142, ä 132, Ö 153, ö 148, Ü 154, ü 129. Any other accented or
                // non-Latin char, and each half of a surrogate pair, matches nothing and is
                // dropped.
                if (!converted)
                    if (subStr.Equals("Ä"))
                    {
                        converted = true;
                        result[index] = 142;
                    }
                if (!converted)
                    if (subStr.Equals("ä"))
                    {
                        converted = true;
                        result[index] = 132;
                    }
                if (!converted)
                    if (subStr.Equals("Ö"))
                    {
                        converted = true;
                        result[index] = 153;
                    }
                if (!converted)
                    if (subStr.Equals("ö"))
                    {
                        converted = true;
                        result[index] = 148;
                    }
                if (!converted)
                    if (subStr.Equals("Ü"))
                    {
                        converted = true;
                        result[index] = 154;
                    }
                if (!converted)
                    if (subStr.Equals("ü"))
                    {
                        converted = true;
                        result[index] = 129;
                    }
                // ß is written as 225. With "Grüße!" the output is 71, 114, 129, 225, 101, 33,
                // which is six bytes for six chars.
                if (!converted)
                    if (subStr.Equals("ß"))
                    {
                        converted = true;
                        result[index] = 225;
                    }
                // The euro sign is written as 238, whatever table the caller selected with ESC t.
                if (!converted)
                    if (subStr.Equals("€"))
                    {
                        converted = true;
                        result[index] = 238; //0xEE
                    }
                // LF is the only control char kept, written as 0x0A, so line breaks survive. CR,
                // tab and other controls are dropped, so a CRLF line ending becomes a single LF.
                if (!converted)
                    if (subStr.Equals("\n"))
                    {
                        converted = true;
                        result[index] = 0x0A;
                    }

                // Only a written byte advances the slot. An unmatched char leaves index in place,
                // which keeps the output packed toward the start.
                if (converted)
                    index++;
            }
            // The returned length always equals text.Length. A caller sending the whole array also
            // sends the trailing zero bytes left by skipped chars.
            return result;
        }
    }
}
