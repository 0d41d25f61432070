// Stand-in für die Insika-TIM-Chipkarte (Tax Identification Module): beantwortet die APDUs, die DalraFen sendet.
// GET DATA 01 F0/F1/F4 (Status, erweiterter Status mit Algorithmen, Hashlänge), SELECT FILE 11 10 + READ BINARY
// (Zertifikat), TRANSACTION 80 40 (zählt, summiert, signiert), REPORT 80 42 01/02 (signiert mit Tagesabschluss /
// unsigniert), TIM ACTIVATE 80 42 04 (Transport-PIN). Schlüssel: ECDSA P-192 mit SHA-1, beim Start erzeugt;
// das Zertifikat ist selbst signiert. REPORT SPAN (80 42 03) und GET DATA 01 F2 (gebuchte Monate) kennt es nicht.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Asn1.X9;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Asn1.Sec;
using Org.BouncyCastle.X509;

namespace InsikaTim
{
    public class TimCard
    {
        private static readonly byte[] OidEcdsaSha1 = { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x04, 0x01 };
        private static readonly byte[] OidP192 = { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x03, 0x01, 0x01 };
        private static readonly byte[] OidSha1 = { 0x2B, 0x0E, 0x03, 0x02, 0x1A };

        private readonly object sync = new object();
        private readonly AsymmetricCipherKeyPair keyPair;
        private bool certificateSelected;

        // Summen seit dem letzten Tagesabschluss: 0–5 MwSt-Sätze, 6 Dritte, 7 Lieferschein, 8 Training
        private readonly long[] turnover = new long[9];
        private readonly long[] negativeTurnover = new long[9];
        private readonly uint[] rate = new uint[9];
        private readonly uint[] count = new uint[9];
        private uint firstBooking, lastBooking;

        public string Version { get; set; } = "T.1.2.0";
        public string LastMonth { get; set; } = DateTime.Now.AddYears(5).ToString("yyyyMM");
        public string TaxPayerId { get; set; } = "TIM-STANDIN-0001";
        public byte LifeCycle { get; set; } = 3;
        public string TransportPin { get; set; } = "123456";
        public ushort Currency { get; set; } = 978;
        public byte[] SerialNumber { get; } = { 0x49, 0x4E, 0x53, 0x4B, 0x00, 0x00, 0x00, 0x01 };
        public uint TaxPayerIdNumber { get; set; } = 1; // laufende Nummer dieser TIM beim Unternehmer
        public uint BookingCounter { get; private set; }
        public uint EndOfDayCounter { get; private set; }
        public byte[] Certificate { get; }

        public TimCard()
        {
            X9ECParameters curve = SecNamedCurves.GetByName("secp192r1");
            var generator = new ECKeyPairGenerator();
            generator.Init(new ECKeyGenerationParameters(new ECDomainParameters(curve.Curve, curve.G, curve.N, curve.H), new SecureRandom()));
            keyPair = generator.GenerateKeyPair();

            var cert = new X509V3CertificateGenerator();
            var name = new X509Name("CN=INSIKA TIM Stand-in, SERIALNUMBER=" + TaxPayerId);
            cert.SetSerialNumber(BigInteger.One);
            cert.SetIssuerDN(name);
            cert.SetSubjectDN(name);
            cert.SetNotBefore(DateTime.UtcNow.Date.AddDays(-1));
            cert.SetNotAfter(DateTime.UtcNow.Date.AddYears(5));
            cert.SetPublicKey(keyPair.Public);
            Certificate = cert.Generate(new Asn1SignatureFactory("SHA1WITHECDSA", keyPair.Private)).GetEncoded();
        }

        /// <summary>Eine Kommando-APDU rein, Antwortdaten + SW1 SW2 raus.</summary>
        public byte[] Process(byte[] apdu)
        {
            lock (sync)
            {
                try
                {
                    return Dispatch(apdu);
                }
                catch (Exception)
                {
                    return Sw(0x6A80); // fehlerhafte Daten
                }
            }
        }

        private byte[] Dispatch(byte[] apdu)
        {
            if (apdu.Length < 4)
                return Sw(0x6700);
            byte cla = apdu[0], ins = apdu[1], p1 = apdu[2], p2 = apdu[3];
            byte[] data = apdu.Length > 5 ? apdu.Skip(5).Take(apdu[4]).ToArray() : new byte[0];

            if (cla == 0x00 && ins == 0xCA && p1 == 0x01)
                return GetData(p2);
            if (cla == 0x00 && ins == 0xA4)
            {
                certificateSelected = data.Length == 2 && data[0] == 0x11 && data[1] == 0x10;
                return Sw(certificateSelected ? 0x9000 : 0x6A82);
            }
            if (cla == 0x00 && ins == 0xB0)
                return ReadBinary(((p1 & 0x7F) << 8) | p2, apdu.Length == 5 ? (apdu[4] == 0 ? 256 : apdu[4]) : 256);
            if (cla == 0x80 && ins == 0x40)
                return Transaction(data);
            if (cla == 0x80 && ins == 0x42 && (p1 == 0x01 || p1 == 0x02))
                return Report(data, p1 == 0x01);
            if (cla == 0x80 && ins == 0x42 && p1 == 0x04)
                return Activate(data);
            return Sw(0x6D00); // Kommando nicht unterstützt
        }

        private byte[] GetData(byte p2)
        {
            var r = new List<byte>();
            switch (p2)
            {
                case 0xF0:
                    Tlv(r, 0xC0, LifeCycle);
                    Tlv(r, 0xC1, SerialNumber);
                    Tlv(r, 0xC4, Encoding.ASCII.GetBytes(TaxPayerId));
                    Tlv(r, 0xC5, Be32(TaxPayerIdNumber));
                    Tlv(r, 0xCB, Be32(BookingCounter));
                    Tlv(r, 0xCC, Be32(EndOfDayCounter));
                    break;
                case 0xF1:
                    Tlv(r, 0xC0, LifeCycle);
                    Tlv(r, 0xC2, Encoding.ASCII.GetBytes(Version));
                    Tlv(r, 0xC1, SerialNumber);
                    Tlv(r, 0xC4, Encoding.ASCII.GetBytes(TaxPayerId));
                    Tlv(r, 0xC5, Be32(TaxPayerIdNumber));
                    Tlv(r, 0xC8, (byte)(Currency >> 8), (byte)Currency);
                    Tlv(r, 0xCD, Bcd(long.Parse(LastMonth), false));
                    Tlv(r, 0xCB, Be32(BookingCounter));
                    Tlv(r, 0xCC, Be32(EndOfDayCounter));
                    Tlv(r, 0x06, OidEcdsaSha1);
                    Tlv(r, 0x06, OidP192);
                    Tlv(r, 0x06, OidSha1);
                    break;
                case 0xF4:
                    Tlv(r, 0x02, 20); // SHA-1: 20 Byte
                    break;
                default:
                    return Sw(0x6A88); // Daten nicht vorhanden
            }
            return Ok(r);
        }

        private byte[] ReadBinary(int offset, int length)
        {
            if (!certificateSelected)
                return Sw(0x6986);
            if (offset >= Certificate.Length)
                return Sw(0x6B00);
            int n = Math.Min(length, Certificate.Length - offset);
            var r = new List<byte>(Certificate.Skip(offset).Take(n));
            r.AddRange(n < length ? new byte[] { 0x62, 0x82 } : new byte[] { 0x90, 0x00 });
            return r.ToArray();
        }

        private byte[] Transaction(byte[] data)
        {
            if (LifeCycle != 3)
                return Sw(0x6985);
            Dictionary<int, byte[]> fields = ParseTlv(data, 0, data.Length);
            foreach (int needed in new[] { 0xCD, 0xCE, 0xC6, 0xC7, 0xC8 })
                if (!fields.ContainsKey(needed))
                    return Sw(0x6A80);

            bool training = fields.ContainsKey(0xCA);
            var containers = new Dictionary<int, Dictionary<int, byte[]>>();
            foreach (var field in fields.Where(f => f.Key >= 0xE1 && f.Key <= 0xE8))
                containers[field.Key - 0xE1] = ParseTlv(field.Value, 0, field.Value.Length);

            BookingCounter++;
            if (firstBooking == 0)
                firstBooking = BookingCounter;
            lastBooking = BookingCounter;
            foreach (var container in containers)
            {
                long net = container.Value.TryGetValue(0xD8, out byte[] d8) ? FromBcd(d8, true) : 0;
                int slot = training ? 8 : container.Key;
                turnover[slot] += net;
                if (!training && container.Value.TryGetValue(0xD9, out byte[] d9))
                    negativeTurnover[slot] += FromBcd(d9, true);
                if (!training && container.Value.TryGetValue(0xDB, out byte[] db))
                    rate[slot] = (uint)FromBcd(db, false);
                count[slot]++;
            }

            var r = new List<byte>();
            Tlv(r, 0xC4, Encoding.ASCII.GetBytes(TaxPayerId));
            Tlv(r, 0xC5, Be32(TaxPayerIdNumber));
            Tlv(r, 0xCB, Be32(BookingCounter));
            Tlv(r, 0x9E, Sign(data.Concat(r)));
            return Ok(r);
        }

        private byte[] Report(byte[] data, bool signed)
        {
            Dictionary<int, byte[]> fields = ParseTlv(data, 0, data.Length);
            if (!fields.ContainsKey(0xCD) || !fields.ContainsKey(0xCE))
                return Sw(0x6A80);
            if (signed)
                EndOfDayCounter++;

            var r = new List<byte>();
            Tlv(r, 0xC0, LifeCycle);
            Tlv(r, 0xC4, Encoding.ASCII.GetBytes(TaxPayerId));
            Tlv(r, 0xC5, Be32(TaxPayerIdNumber));
            Tlv(r, 0xCC, Be32(EndOfDayCounter));
            Tlv(r, 0xD2, Be32(firstBooking));
            Tlv(r, 0xD3, Be32(lastBooking));
            for (int i = 0; i < 9; i++)
            {
                if (count[i] == 0)
                    continue;
                var c = new List<byte>();
                Tlv(c, 0xD8, Bcd(turnover[i], true));
                if (negativeTurnover[i] != 0)
                    Tlv(c, 0xD9, Bcd(negativeTurnover[i], true));
                if (i < 6 && rate[i] != 0)
                    Tlv(c, 0xDB, Bcd(rate[i], false));
                Tlv(c, 0xDC, Be32(count[i]));
                Tlv(r, (byte)(0xE1 + i), c.ToArray());
            }
            if (signed)
            {
                Tlv(r, 0x9E, Sign(data.Concat(r)));
                Array.Clear(turnover, 0, 9);
                Array.Clear(negativeTurnover, 0, 9);
                Array.Clear(rate, 0, 9);
                Array.Clear(count, 0, 9);
                firstBooking = lastBooking = 0;
            }
            return Ok(r);
        }

        private byte[] Activate(byte[] data)
        {
            Dictionary<int, byte[]> fields = ParseTlv(data, 0, data.Length);
            if (!fields.TryGetValue(0xC3, out byte[] pin))
                return Sw(0x6A80);
            if (LifeCycle != 2)
                return Sw(0x6985);
            if (Encoding.ASCII.GetString(pin) != TransportPin)
                return Sw(0x6982);
            LifeCycle = 3;
            var r = new List<byte>();
            Tlv(r, 0xC0, LifeCycle);
            Tlv(r, 0xC4, Encoding.ASCII.GetBytes(TaxPayerId));
            Tlv(r, 0xCC, Be32(EndOfDayCounter));
            Tlv(r, 0x9E, Sign(data.Concat(r)));
            return Ok(r);
        }

        /// <summary>ECDSA P-192 mit SHA-1; die Signatur als r || s, je 24 Byte.</summary>
        private byte[] Sign(IEnumerable<byte> signedData)
        {
            ISigner signer = SignerUtilities.GetSigner("SHA-1withPLAIN-ECDSA");
            signer.Init(true, keyPair.Private);
            byte[] bytes = signedData.ToArray();
            signer.BlockUpdate(bytes, 0, bytes.Length);
            return signer.GenerateSignature();
        }

        private static Dictionary<int, byte[]> ParseTlv(byte[] buffer, int start, int end)
        {
            var fields = new Dictionary<int, byte[]>();
            for (int i = start; i < end;)
            {
                int length = buffer[i + 1];
                if (i + 2 + length > end)
                    throw new FormatException("TLV zu kurz");
                fields[buffer[i]] = buffer.Skip(i + 2).Take(length).ToArray();
                i += 2 + length;
            }
            return fields;
        }

        /// <summary>BCD: Ziffern in Halbbytes, vorne mit 0 aufgefüllt; mit Vorzeichen hinten C (+) oder D (−).</summary>
        public static byte[] Bcd(long value, bool signed)
        {
            string nibbles = (value == 0 ? "" : Math.Abs(value).ToString()) + (signed ? (value < 0 ? "D" : "C") : "");
            if (nibbles.Length % 2 != 0)
                nibbles = "0" + nibbles;
            var result = new byte[nibbles.Length / 2];
            for (int i = 0; i < result.Length; i++)
                result[i] = Convert.ToByte(nibbles.Substring(2 * i, 2), 16);
            return result;
        }

        public static long FromBcd(byte[] bcd, bool signed)
        {
            string hex = BitConverter.ToString(bcd).Replace("-", "");
            if (!signed)
                return hex.Length == 0 ? 0 : long.Parse(hex);
            long magnitude = hex.Length > 1 ? long.Parse(hex.Substring(0, hex.Length - 1)) : 0;
            return hex.EndsWith("D") ? -magnitude : magnitude;
        }

        private static byte[] Be32(uint v)
        {
            return new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };
        }

        private static void Tlv(List<byte> r, byte tag, params byte[] value)
        {
            r.Add(tag);
            r.Add((byte)value.Length);
            r.AddRange(value);
        }

        private static byte[] Ok(List<byte> r)
        {
            r.Add(0x90);
            r.Add(0x00);
            return r.ToArray();
        }

        private static byte[] Sw(int sw)
        {
            return new[] { (byte)(sw >> 8), (byte)sw };
        }
    }
}
