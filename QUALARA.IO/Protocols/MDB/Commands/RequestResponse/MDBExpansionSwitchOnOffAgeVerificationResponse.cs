/*
 * Decodes the age verification on/off reply, a frame of exactly nine bytes starting 0xff, 0x05,
 * 0x06, into a trace only. Byte 3 is shown as one raw feature byte, and bytes 4 to 8 as
 * run-together hex pairs. No property is set, so the inherited fields stay zero. The overridden
 * GetTrace returns this class's own trace.
 */
using System;
using System.Linq;
using System.Text;

namespace QUALARA.IO.Protocols.MDB.Commands.RequestResponse
{
    public class MDBExpansionSwitchOnOffAgeVerificationResponse : MDBDiagnosticResponse
    {
        #region properties

        #region private

        /// <summary>
        /// Hides the base class field of the same name; the overridden GetTrace reads this one.
        /// </summary>
        private StringBuilder _trace;

        #endregion
        #endregion

        #region static methods

        /// <summary>
        /// Checks the length first, so any frame that is not exactly nine bytes returns null before
        /// indexing.
        /// </summary>
        public static MDBExpansionSwitchOnOffAgeVerificationResponse Parse(byte[] response)
        {
            if (response.Length == 9)
            {
                if (response[0] == MDBExpansionSwitchOnOffAgeVerificationResponse.Tag && response[1] == 0x5 && response[2] == 0x06)
                {
                    return new MDBExpansionSwitchOnOffAgeVerificationResponse(response);
                }
            }

            return null;
        }
        #endregion

        #region methods

        public override string GetTrace()
        {
            return _trace.ToString();
        }

        public override byte GetTag()
        {
            return MDBExpansionSwitchOnOffAgeVerificationResponse.Tag;
        }

        #endregion

        #region private

        private MDBExpansionSwitchOnOffAgeVerificationResponse(byte[] response)
        {
          
            _trace = new StringBuilder();
            _trace.Append(GetTag().ToString("X2")).Append(" Diagnostic Response\n");
            _trace.Append(response[1].ToString("X2")).Append(": Age Verification on/off\n");
            _trace.Append(response[2].ToString("X2")).Append(": Length\n");
            _trace.Append(response[3].ToString("X2")).Append(": Feature Byte\n");
            _trace.Append(response[4].ToString("X2")).Append(response[5].ToString("X2")).Append(response[6].ToString("X2")).Append(response[7].ToString("X2")).Append(response[8].ToString("X2")).Append(": DRAVP in ASCII\n");
               
        }

        private static readonly byte Tag = 0xff;

        #endregion
    } 
}
