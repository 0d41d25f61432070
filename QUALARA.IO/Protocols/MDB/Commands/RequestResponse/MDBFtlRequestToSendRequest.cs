/*
 * Decodes the six-byte file transfer request tagged 0x1f, copying each of the five bytes after the
 * tag into a property and a trace line.
 */
using System.Linq;
using System.Text;
using QUALARA.Configuration;

namespace QUALARA.IO.Protocols.MDB.Commands.RequestResponse
{
    public class MDBFtlRequestToSendRequest : IMDBRequestResponse
    {
        #region properties

        #region private

        private StringBuilder _trace;

        #endregion

        #endregion

        #region static methods

        public static MDBFtlRequestToSendRequest Parse(byte[] response)
        {
            // Null input or any length other than six returns null, so the constructor can read
            // indexes 1 to 5 directly.
            if(response != null && response.Length == 6)
            {
                if (response[0] == MDBFtlRequestToSendRequest.Tag)
                {
                    return new MDBFtlRequestToSendRequest(response);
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
            return MDBFtlRequestToSendRequest.Tag;
        }

        #region properties

        #region public

        public byte DestinationAddress { get; private set;}
        public byte SourceAddress { get; private set;}
        public byte FileID { get; private set; }
        /// <summary>
        /// A single byte, so the value ranges from 0 to 255.
        /// </summary>
        public byte MaximumLength { get; private set; }
        public byte Control { get; private set; }
        #endregion

        #endregion

        #endregion
        #region private

        /// <summary>
        /// Byte order is destination 1, source 2, file ID 3, maximum length 4 and control 5; each
        /// is stored as a raw byte without interpretation.
        /// </summary>
        private MDBFtlRequestToSendRequest(byte[] response)
        {
            _trace = new StringBuilder();

            _trace.Append(GetTag().ToString("X2")).Append(" FTL REQ TO SEND\n");

            DestinationAddress = response[1];
            _trace.Append("Destination Address: ").Append(DestinationAddress.ToString("X2")).Append("\n");
            SourceAddress = response[2];
            _trace.Append("Source Address: ").Append(SourceAddress.ToString("X2")).Append("\n");
            FileID = response[3];
            _trace.Append("File ID: ").Append(FileID.ToString("X2")).Append("\n");
            MaximumLength = response[4];
            _trace.Append("Maximum Length: ").Append(MaximumLength.ToString("X2")).Append("\n");
            Control = response[5];
            _trace.Append("Control: ").Append(Control.ToString("X2")).Append("\n");
        }

        private static readonly byte Tag = 0x1f;

        #endregion
    }
}
