using System;
using System.Collections.Generic;
using PCSC.Iso7816;

namespace DalraFen
{
    public class InsikaCertificate : InsikaStatus
    {
        public string CertificateBase64String { get; private set; }

        /// <summary>
        /// Liest das TIM-Zertifikat (DER) nach SelectTimCertificate() mit READ BINARY in Abschnitten
        /// </summary>
        /// <returns>true bei Erfolg, sonst false</returns>
        public bool ReadCertificate()
        {
            try
            {
                // Die ersten 4 Byte enthalten Tag und Länge der DER-Sequenz
                byte[] head = ReadBinary(0, 4);
                if (head == null)
                {
                    return false;
                }
                int total = head[1] == 0x82 ? 4 + ((head[2] << 8) | head[3]) : head[1] == 0x81 ? 3 + head[2] : 2 + head[1];

                List<byte> certificate = new List<byte>();
                while (certificate.Count < total)
                {
                    byte[] part = ReadBinary(certificate.Count, Math.Min(256, total - certificate.Count));
                    if (part == null)
                    {
                        return false;
                    }
                    certificate.AddRange(part);
                }
                CertificateBase64String = Convert.ToBase64String(certificate.ToArray());
                return true;
            }
            catch (Exception e)
            {
                ExceptionMessage = e.Message;
                return false;
            }
        }

        private byte[] ReadBinary(int offset, int length)
        {
            CommandApdu readBinary = new CommandApdu(IsoCase.Case2Short, ActiveProtocol)
            {
                CLA = 0x00,
                Instruction = InstructionCode.ReadBinary,
                P1 = (byte)(offset >> 8),
                P2 = (byte)offset,
                Le = length & 0xFF,
            };
            byte[] receiveBuffer = SmartCardExchange(readBinary.ToArray(), IsoCase.Case2Short);
            if (receiveBuffer == null)
            {
                ExceptionMessage = "Command <READ BINARY Certificate> could not be executed: " + ExceptionMessage;
                return null;
            }
            byte[] data = new byte[receiveBuffer.Length - 2];
            Array.Copy(receiveBuffer, data, data.Length);
            return data;
        }
    }
}
