// Part of the ZVT terminal stand-in: the terminal on a serial line. With --serial the stand-in makes a pseudo terminal
// (/dev/ptmx) and prints the path of its other end, which the ECR opens as its serial port. ZVT on a serial line
// frames each APDU as DLE STX <data, DLE doubled> DLE ETX <CRC-16 low, high> (CRC poly 0x8408, start 0, over data and
// ETX); the receiver answers ACK (06) or NAK (15), three tries.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace ZvtTerminal
{
    internal static class SerialLine
    {
        [DllImport("libc")]
        private static extern int unlockpt(int fd);

        [DllImport("libc")]
        private static extern IntPtr ptsname(int fd);

        /// <summary>The master side of a new pseudo terminal; devicePath is the end the ECR opens.</summary>
        public static FileStream OpenPseudoTerminal(out string devicePath)
        {
            var master = new FileStream("/dev/ptmx", FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
            int fd = (int)master.SafeFileHandle.DangerousGetHandle();
            if (unlockpt(fd) != 0)
            {
                throw new IOException("unlockpt failed");
            }
            devicePath = Marshal.PtrToStringAnsi(ptsname(fd));
            return master;
        }

        /// <summary>Serves the ECR session by session: a session ends when the ECR closes its end (EIO).</summary>
        public static void Serve(FileStream master, Terminal terminal)
        {
            while (true)
            {
                try
                {
                    terminal.Serve(new FrameStream(master));
                }
                catch (IOException)
                {
                }
                Thread.Sleep(100);
            }
        }

        /// <summary>APDUs in, APDUs out: each Write is one frame, Read hands out the data of the received frames.</summary>
        private class FrameStream : Stream
        {
            private const byte Stx = 0x02, Etx = 0x03, Ack = 0x06, Dle = 0x10, Nak = 0x15;
            private readonly Stream _line;
            private readonly Queue<byte> _pending = new Queue<byte>();

            public FrameStream(Stream line)
            {
                _line = line;
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                while (_pending.Count == 0)
                {
                    byte[] data = ReadFrame();
                    _line.WriteByte(data != null ? Ack : Nak);
                    _line.Flush();
                    if (data != null)
                    {
                        foreach (byte b in data) _pending.Enqueue(b);
                    }
                }
                int n = 0;
                while (n < count && _pending.Count > 0)
                {
                    buffer[offset + n++] = _pending.Dequeue();
                }
                return n;
            }

            public override void Write(byte[] buffer, int offset, int count)
            {
                var frame = new List<byte> { Dle, Stx };
                for (int i = offset; i < offset + count; i++)
                {
                    if (buffer[i] == Dle) frame.Add(Dle);
                    frame.Add(buffer[i]);
                }
                frame.Add(Dle);
                frame.Add(Etx);
                var crcData = new List<byte>(new ArraySegment<byte>(buffer, offset, count));
                crcData.Add(Etx);
                ushort crc = Crc(crcData);
                frame.Add((byte)crc);
                frame.Add((byte)(crc >> 8));
                for (int tries = 0; tries < 3; tries++)
                {
                    _line.Write(frame.ToArray(), 0, frame.Count);
                    _line.Flush();
                    if (ReadByte(_line) == Ack)
                    {
                        return;
                    }
                }
                throw new IOException("ECR did not acknowledge");
            }

            // null when the CRC does not match
            private byte[] ReadFrame()
            {
                int b;
                do
                {
                    while (ReadByte(_line) != Dle) { }
                    b = ReadByte(_line);
                } while (b != Stx);
                var data = new List<byte>();
                while (true)
                {
                    b = ReadByte(_line);
                    if (b == Dle)
                    {
                        b = ReadByte(_line);
                        if (b == Etx) break;
                    }
                    data.Add((byte)b);
                }
                int received = ReadByte(_line) | ReadByte(_line) << 8;
                var crcData = new List<byte>(data) { Etx };
                return Crc(crcData) == received ? data.ToArray() : null;
            }

            private static int ReadByte(Stream line)
            {
                int b = line.ReadByte();
                if (b < 0) throw new IOException("line closed");
                return b;
            }

            private static ushort Crc(IEnumerable<byte> data)
            {
                int crc = 0;
                foreach (byte value in data)
                {
                    int d = value;
                    for (int i = 0; i < 8; i++)
                    {
                        bool xor = ((d ^ crc) & 1) != 0;
                        crc >>= 1;
                        if (xor) crc ^= 0x8408;
                        d >>= 1;
                    }
                }
                return (ushort)crc;
            }

            public override void Flush() { }
            public override bool CanRead => true;
            public override bool CanSeek => false;
            public override bool CanWrite => true;
            public override long Length => throw new NotSupportedException();
            public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
            public override void SetLength(long value) => throw new NotSupportedException();
        }
    }
}
