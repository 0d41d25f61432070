/*
 * Decodes the three-byte file transfer reply tagged 0x1e, keeping its destination and source
 * address bytes as properties and in a trace.
 */
using System.Linq;
using System.Text;
using QUALARA.Configuration;

namespace QUALARA.IO.Protocols.MDB.Commands.RequestResponse
{
    public class MDBFtlOkToSendResponse : IMDBRequestResponse
    {

        #region properties

        #region private

        private StringBuilder _trace;

        #endregion

        #endregion

        #region static methods

        public static MDBFtlOkToSendResponse Parse(byte[] response)
        {
            // Null input and any length other than three return null; only after that is the tag
            // checked.
            if(response != null && response.Length == 3)
            {
                if (response[0] == MDBFtlOkToSendResponse.Tag)
                {
                    return new MDBFtlOkToSendResponse(response);
                }
            }

            return null;
        }

        #endregion

        #region methods

        public string GetTrace()
        {
            return _trace.ToString();
        }

        public byte GetTag()
        {
            return MDBFtlOkToSendResponse.Tag;
        }

        #region properties

        #region public

        public byte DestinationAddress { get; private set; }
        public byte SourceAddress { get; private set; }

        #endregion

        #endregion
        #endregion

        #region private

        private MDBFtlOkToSendResponse(byte[] response)
        {
            _trace = new StringBuilder();

            _trace.Append(GetTag().ToString("X2")).Append(" FTL OK TO SEND\n");
            // Byte 1 is the destination and byte 2 the source; both are stored unchanged.
            DestinationAddress = response[1];
            _trace.Append("Destination Address: ").Append(DestinationAddress.ToString("X2")).Append("\n");
            SourceAddress = response[2];
            _trace.Append("Source Address: ").Append(SourceAddress.ToString("X2")).Append("\n");
        }

        /// <summary>
        /// Compared against the first byte of the frame by Parse.
        /// </summary>
        private static readonly byte Tag = 0x1e;

        #endregion

    }
}
