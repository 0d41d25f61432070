/*
 * Decodes the four-byte file transfer retry/deny message tagged 0x1c into destination address,
 * source address and retry delay. Each is stored as a raw byte and echoed in a trace.
 */
using System.Linq;
using System.Text;
using QUALARA.Configuration;

namespace QUALARA.IO.Protocols.MDB.Commands.RequestResponse
{
    public class MDBFtlRetryDenyRequest : IMDBRequestResponse
    {
        #region properties

        #region private

        private StringBuilder _trace;

        #endregion

        #endregion

        #region static methods

        public static MDBFtlRetryDenyRequest Parse(byte[] response)
        {
            // Null input or any length other than four returns null, which guards the fixed index
            // reads in the constructor.
            if(response != null && response.Length == 4)
            {
                if (response[0] == MDBFtlRetryDenyRequest.Tag)
                {
                    return new MDBFtlRetryDenyRequest(response);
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
            return MDBFtlRetryDenyRequest.Tag;
        }

        #region properties

        #region public
        public byte DestinationAddress { get; private set; }
        public byte SourceAddress { get; private set; }
        /// <summary>
        /// Raw byte from index 3; no unit is applied here.
        /// </summary>
        public byte RetryDelay { get; private set;}


        #endregion

        #endregion

        #endregion
        #region private

         private MDBFtlRetryDenyRequest(byte[] response)
        {
            _trace = new StringBuilder();

            _trace.Append(GetTag().ToString("X2")).Append(" FTL RETRY/DENY\n");
            DestinationAddress = response[1];
            _trace.Append("Destination Address: ").Append(DestinationAddress.ToString("X2")).Append("\n");
            SourceAddress = response[2];
            _trace.Append("Source Address: ").Append(SourceAddress.ToString("X2")).Append("\n");
            RetryDelay = response[3];
            _trace.Append("Retry Delay: ").Append(RetryDelay.ToString("X2")).Append("\n");
      
      }

         /// <summary>
         /// Compared with the first byte of the frame in Parse.
         /// </summary>
         private static readonly byte Tag = 0x1c;

        #endregion
    }
}
