// Stand-in für pcsc-sharp PCSC.Iso7816: Kommando- und Antwort-APDU nach ISO/IEC 7816-4 (kurze Fälle 1–3).
using System;
using System.Collections.Generic;

namespace PCSC.Iso7816
{
    public enum IsoCase
    {
        Case1 = 0,       // CLA INS P1 P2
        Case2Short = 1,  // … Le
        Case3Short = 2   // … Lc Daten
    }

    public enum InstructionCode : byte
    {
        SelectFile = 0xA4,
        ReadBinary = 0xB0,
        GetData = 0xCA
    }

    public class CommandApdu
    {
        private int le;
        private byte[] data;

        public CommandApdu(IsoCase isoCase, SCardProtocol protocol)
        {
            Case = isoCase;
        }

        public IsoCase Case { get; }
        public byte CLA { get; set; }
        public InstructionCode Instruction { get; set; }
        public byte P1 { get; set; }
        public byte P2 { get; set; }

        /// <summary>Erwartete Antwortlänge (0 = 256); nur in Fall 2.</summary>
        public int Le
        {
            get => le;
            set
            {
                if (Case == IsoCase.Case1 || Case == IsoCase.Case3Short)
                    throw new ArgumentException("Le is not allowed in " + Case + ".");
                if (value < 0 || value > 256)
                    throw new ArgumentOutOfRangeException(nameof(value));
                le = value;
            }
        }

        /// <summary>Kommandodaten (1–255 Byte); nur in Fall 3.</summary>
        public byte[] Data
        {
            get => data;
            set
            {
                if (Case == IsoCase.Case1 || Case == IsoCase.Case2Short)
                    throw new ArgumentException("Data is not allowed in " + Case + ".");
                if (value != null && (value.Length < 1 || value.Length > 255))
                    throw new ArgumentOutOfRangeException(nameof(value));
                data = value;
            }
        }

        public byte[] ToArray()
        {
            var apdu = new List<byte> { CLA, (byte)Instruction, P1, P2 };
            if (Case == IsoCase.Case3Short)
            {
                if (data == null)
                    throw new InvalidOperationException("Data is required in " + Case + ".");
                apdu.Add((byte)data.Length);
                apdu.AddRange(data);
            }
            if (Case == IsoCase.Case2Short)
                apdu.Add((byte)(le & 0xFF));
            return apdu.ToArray();
        }
    }

    public class ResponseApdu
    {
        private readonly byte[] response;

        public ResponseApdu(byte[] response, IsoCase isoCase, SCardProtocol protocol)
        {
            if (response == null || response.Length < 2)
                throw new ArgumentException("A response APDU has at least SW1 SW2.", nameof(response));
            this.response = response;
        }

        public byte SW1 => response[response.Length - 2];
        public byte SW2 => response[response.Length - 1];
    }
}
