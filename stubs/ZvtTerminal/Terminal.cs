// Part of the ZVT terminal stand-in: one ECR session, APDU by APDU (see Program.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace ZvtTerminal
{
    internal class Terminal
    {
        private static readonly Encoding Latin1 = Encoding.GetEncoding("ISO-8859-1");

        private readonly string _tid;
        private readonly long _maxAmount;
        private Stream _stream;
        private bool _registered;
        private byte _configByte;
        private int _trace;
        private int _receipt;
        private int _count;
        private long _total;

        public Terminal(string tid, long maxAmount)
        {
            _tid = tid;
            _maxAmount = maxAmount;
        }

        public void Serve(Stream stream)
        {
            _stream = stream;
            _registered = false;
            byte[] apdu;
            while ((apdu = ReadApdu()) != null)
            {
                ushort command = (ushort)(apdu[0] << 8 | apdu[1]);
                byte[] data = new byte[apdu.Length - 2];
                Array.Copy(apdu, 2, data, 0, data.Length);
                Console.WriteLine("ECR -> PT " + BitConverter.ToString(apdu));

                if (command == 0x0600)
                {
                    Registration(data);
                }
                else if (!_registered && (command == 0x0601 || command == 0x0631 || command == 0x06C0 || command == 0x0650 || command == 0x0602))
                {
                    Send(0x84, 0x6B); // ECR not logged in
                }
                else if (command == 0x0602)
                {
                    Send(0x80, 0x00);
                    _registered = false;
                }
                else if (command == 0x06C0)
                {
                    ReadCard();
                }
                else if (command == 0x0601)
                {
                    Payment(data, false);
                }
                else if (command == 0x0631)
                {
                    Payment(data, true);
                }
                else if (command == 0x0650)
                {
                    EndOfDay();
                }
                else
                {
                    Send(0x84, 0x83); // function not possible
                }
            }
        }

        // 06 00: <password 3> <config-byte> [CC 2] [03 service-byte] [06 TLV]
        private void Registration(byte[] data)
        {
            if (data.Length < 4)
            {
                Send(0x84, 0x9A);
                return;
            }
            _configByte = data[3];
            _registered = true;
            Send(0x80, 0x00);
            var completion = new List<byte> { 0x29 };
            completion.AddRange(Bcd(long.Parse(_tid), 4));
            SendAndAwaitAck(0x06, 0x0F, completion.ToArray());
        }

        // 06 C0: the card is "presented" at once; status information with the card data, no completion.
        private void ReadCard()
        {
            Send(0x80, 0x00);
            if (!IntermediateStatus())
            {
                return;
            }
            var info = new List<byte> { 0x27, 0x00 };
            info.AddRange(CardData());
            SendAndAwaitAck(0x04, 0x0F, info.ToArray());
        }

        // 06 01 payment, 06 31 refund (<password 3> first): BMP 04 gives the amount (6 byte BCD, cents).
        private void Payment(byte[] data, bool refund)
        {
            long amount = refund ? (data.Length > 3 ? FindAmount(data.Skip(3).ToArray()) : -1) : FindAmount(data);
            if (amount < 0)
            {
                Send(0x84, 0x9A); // ZVT protocol error
                return;
            }
            Send(0x80, 0x00);
            if (!IntermediateStatus())
            {
                return;
            }
            if (amount > _maxAmount)
            {
                SendAndAwaitAck(0x06, 0x1E, new byte[] { 0xC3 }); // maximum amount exceeded
                return;
            }

            _trace++;
            _receipt++;
            DateTime now = DateTime.Now;
            var info = new List<byte> { 0x27, 0x00, 0x04 };
            info.AddRange(Bcd(amount, 6));
            info.Add(0x0B); info.AddRange(Bcd(_trace, 3));
            info.Add(0x0C); info.AddRange(Bcd(long.Parse(now.ToString("HHmmss")), 3));
            info.Add(0x0D); info.AddRange(Bcd(long.Parse(now.ToString("MMdd")), 2));
            info.Add(0x29); info.AddRange(Bcd(long.Parse(_tid), 4));
            info.Add(0x87); info.AddRange(Bcd(_receipt, 2));
            info.Add(0x49); info.AddRange(new byte[] { 0x09, 0x78 });
            info.AddRange(CardData());
            if (!SendAndAwaitAck(0x04, 0x0F, info.ToArray()))
            {
                _trace--;
                _receipt--;
                SendAndAwaitAck(0x06, 0x1E, new byte[] { 0x6C }); // ECR refused: reversed
                return;
            }
            _count++;
            _total += refund ? -amount : amount;

            if ((_configByte & 0x02) != 0 && !PrintLines(
                    refund ? "Gutschrift" : "Kartenzahlung", "girocard",
                    "Terminal-ID: " + _tid,
                    "Beleg-Nr.: " + _receipt.ToString("0000") + "  Trace-Nr.: " + _trace.ToString("000000"),
                    "Datum: " + now.ToString("dd.MM.yy") + "  Uhrzeit: " + now.ToString("HH:mm"),
                    "Betrag: EUR " + Euro(amount),
                    refund ? "Gutschrift erfolgt" : "Zahlung erfolgt"))
            {
                return;
            }
            SendAndAwaitAck(0x06, 0x0F, new byte[0]);
        }

        // 06 50: totals since the last end-of-day, then they start again at zero.
        private void EndOfDay()
        {
            Send(0x80, 0x00);
            if (!IntermediateStatus())
            {
                return;
            }
            DateTime now = DateTime.Now;
            var info = new List<byte> { 0x27, 0x00, 0x04 };
            info.AddRange(Bcd(_total, 6));
            info.Add(0x0C); info.AddRange(Bcd(long.Parse(now.ToString("HHmmss")), 3));
            info.Add(0x0D); info.AddRange(Bcd(long.Parse(now.ToString("MMdd")), 2));
            info.Add(0x29); info.AddRange(Bcd(long.Parse(_tid), 4));
            if (!SendAndAwaitAck(0x04, 0x0F, info.ToArray()))
            {
                return;
            }
            if ((_configByte & 0x04) != 0 && !PrintLines(
                    "Kassenschnitt", "Terminal-ID: " + _tid,
                    "Anzahl: " + _count, "Summe: EUR " + Euro(_total), "Kassenschnitt erfolgreich"))
            {
                return;
            }
            _count = 0;
            _total = 0;
            SendAndAwaitAck(0x06, 0x0F, new byte[0]);
        }

        // 04 FF "insert card" when the ECR asked for intermediate status (config byte bit 0x08)
        private bool IntermediateStatus()
        {
            return (_configByte & 0x08) == 0 || SendAndAwaitAck(0x04, 0xFF, new byte[] { 0x0A });
        }

        private bool PrintLines(params string[] lines)
        {
            foreach (string line in lines)
            {
                var data = new List<byte> { 0x00 };
                data.AddRange(Latin1.GetBytes(line));
                if (!SendAndAwaitAck(0x06, 0xD1, data.ToArray()))
                {
                    return false;
                }
            }
            return true;
        }

        private static byte[] CardData()
        {
            var data = new List<byte> { 0x0E, 0x28, 0x12, 0x8A, 0x05, 0x8B };
            byte[] name = Latin1.GetBytes("girocard");
            data.Add((byte)(0xF0 | name.Length / 10));
            data.Add((byte)(0xF0 | name.Length % 10));
            data.AddRange(name);
            return data.ToArray();
        }

        // walks the BMP fields of a payment until BMP 04 (amount)
        internal static long FindAmount(byte[] data)
        {
            int i = 0;
            while (i < data.Length)
            {
                byte bmp = data[i++];
                switch (bmp)
                {
                    case 0x04:
                        if (i + 6 > data.Length) return -1;
                        return FromBcd(data, i, 6);
                    case 0x01: case 0x02: case 0x03: case 0x05: case 0x19: case 0x27: case 0x8A: case 0x8C: i += 1; break;
                    case 0x0D: case 0x0E: case 0x17: case 0x3A: case 0x49: case 0x87: i += 2; break;
                    case 0x0B: case 0x0C: case 0x37: case 0x88: case 0xAA: i += 3; break;
                    case 0x29: i += 4; break;
                    case 0x3B: i += 8; break;
                    case 0x2A: i += 15; break;
                    case 0x22: case 0x23: case 0x2D: case 0x8B:
                        i += 2 + (data[i] & 0x0F) * 10 + (data[i + 1] & 0x0F); break;
                    case 0x24: case 0x2E: case 0x3C: case 0x60:
                        i += 3 + (data[i] & 0x0F) * 100 + (data[i + 1] & 0x0F) * 10 + (data[i + 2] & 0x0F); break;
                    case 0x06:
                        int len = data[i];
                        if (len == 0x81) { len = data[i + 1]; i += 1; }
                        else if (len == 0x82) { len = data[i + 1] << 8 | data[i + 2]; i += 2; }
                        i += 1 + len;
                        break;
                    default:
                        return -1;
                }
            }
            return -1;
        }

        private static long FromBcd(byte[] data, int offset, int count)
        {
            long value = 0;
            for (int i = offset; i < offset + count; i++)
            {
                value = value * 100 + (data[i] >> 4) * 10 + (data[i] & 0x0F);
            }
            return value;
        }

        private static byte[] Bcd(long value, int count)
        {
            var result = new byte[count];
            for (int i = count - 1; i >= 0; i--)
            {
                result[i] = (byte)((value % 10) | ((value / 10 % 10) << 4));
                value /= 100;
            }
            return result;
        }

        private static string Euro(long cents)
        {
            return (cents < 0 ? "-" : "") + Math.Abs(cents / 100) + "," + Math.Abs(cents % 100).ToString("00");
        }

        private void Send(byte cls, byte ins, byte[] data = null)
        {
            data = data ?? new byte[0];
            var apdu = new List<byte> { cls, ins };
            if (data.Length < 255)
            {
                apdu.Add((byte)data.Length);
            }
            else
            {
                apdu.Add(0xFF);
                apdu.Add((byte)data.Length);
                apdu.Add((byte)(data.Length >> 8));
            }
            apdu.AddRange(data);
            Console.WriteLine("PT -> ECR " + BitConverter.ToString(apdu.ToArray()));
            _stream.Write(apdu.ToArray(), 0, apdu.Count);
            _stream.Flush();
        }

        // a PT message the ECR must acknowledge with 80 00 00; false when it refuses (84 xx) or goes away
        private bool SendAndAwaitAck(byte cls, byte ins, byte[] data)
        {
            Send(cls, ins, data);
            byte[] answer = ReadApdu();
            if (answer != null)
            {
                Console.WriteLine("ECR -> PT " + BitConverter.ToString(answer));
            }
            return answer != null && answer[0] == 0x80;
        }

        private byte[] ReadApdu()
        {
            byte[] header = ReadExactly(3);
            if (header == null)
            {
                return null;
            }
            int length = header[2];
            if (length == 0xFF)
            {
                byte[] ext = ReadExactly(2);
                if (ext == null)
                {
                    return null;
                }
                length = ext[0] | ext[1] << 8;
            }
            byte[] data = ReadExactly(length);
            if (data == null)
            {
                return null;
            }
            var apdu = new byte[2 + length];
            apdu[0] = header[0];
            apdu[1] = header[1];
            Array.Copy(data, 0, apdu, 2, length);
            return apdu;
        }

        private byte[] ReadExactly(int count)
        {
            var buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = _stream.Read(buffer, read, count - read);
                if (n <= 0)
                {
                    return null;
                }
                read += n;
            }
            return buffer;
        }
    }
}
