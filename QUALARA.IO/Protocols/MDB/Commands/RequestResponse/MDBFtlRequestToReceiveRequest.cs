/*
 * Recognises the six-byte file transfer request tagged 0x1b. The constructor keeps nothing from
 * the frame and writes only a one-line trace header, so the five bytes after the tag are ignored.
 */
using System.Linq;
using System.Text;
using QUALARA.Configuration;

namespace QUALARA.IO.Protocols.MDB.Commands.RequestResponse
{
    /// <summary>
    /// Has no access modifier, so the class is internal to its assembly.
    /// </summary>
    class MDBFtlRequestToReceiveRequest : IMDBRequestResponse
    {

        #region properties

        #region private

        private StringBuilder _trace;

        #endregion

        #endregion


        #region static methods

        public static MDBFtlRequestToReceiveRequest Parse(byte[] response)
        {
            // Null input and lengths other than six return null.
            if (response != null && response.Length == 6)
            {
                if (response[0] == MDBFtlRequestToReceiveRequest.Tag)
                {
                    return new MDBFtlRequestToReceiveRequest(response);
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
            return MDBFtlRequestToReceiveRequest.Tag;
        }

        #endregion

        #region private

        private MDBFtlRequestToReceiveRequest(byte[] response)
        {
            _trace = new StringBuilder();

            _trace.Append(GetTag().ToString("X2")).Append(" FTL REQ TO RCV\n");
        }

        private static readonly byte Tag = 0x1b;

        #endregion
    }
}
