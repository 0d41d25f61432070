using System;
using System.Collections.Generic;
using System.Text;


namespace QUALARA.IO.Protocols.MDB.Commands.RequestResponse {
    /// <summary>
    /// PC --> card reader <-- VMC 29 (MDB 4.1)
    /// FTL_SEND_BLOCK: Initiate actual data transfer from PC to card reader
    /// 
    /// PC --> card reader <-- VMC 29S (MDB 4.1)
    /// FTL_SEND_BLOCK: With CRC Initiate actual data transfer from PC to card reader
    /// </summary>
    public class MDBFtlSendBlockResponse : IMDBRequestResponse {
        /// <summary>
        /// 0x1D is decimal 29, the number in the header.
        /// </summary>
        private static readonly byte Tag = 0x1D; //.29
        private StringBuilder _trace = null;


        /// <summary>
        /// Byte 1 is the destination address, byte 2 the block number, and every later byte is
        /// data. A three-byte buffer gives an empty Data list.
        /// </summary>
        private MDBFtlSendBlockResponse(byte[] response) {
            _trace = new StringBuilder();
            _trace.Append(GetTag().ToString("X2")).Append(" FTL SEND BLOCK\n");

            DestinationAddress = response[1];
            _trace.Append("Destination Address: ").Append(DestinationAddress.ToString("X2")).Append("\n");
            BlockNumber = response[2];
            _trace.Append("Block Number: ").Append(BlockNumber.ToString("X2")).Append("\n");
            Data = new List<byte>();
            for (int i = 3; i < response.Length; i++) {
                Data.Add(response[i]);
            }
            // Data is traced as contiguous hex with no separators.
            _trace.Append("Data: ").Append(BitConverter.ToString(Data.ToArray()).Replace("-", string.Empty)).Append("\n");
        }


        public static MDBFtlSendBlockResponse Parse(byte[] response) {
            if (response != null && response[0] == Tag) {
                return new MDBFtlSendBlockResponse(response);
            }
            return null;
        }


        public string GetTrace() {
            return _trace.ToString();
        }


        public byte GetTag() {
            return Tag;
        }


        public byte DestinationAddress { get; private set; }
        public byte BlockNumber { get; private set; }
        public List<byte> Data { get; private set; }
    }
}
