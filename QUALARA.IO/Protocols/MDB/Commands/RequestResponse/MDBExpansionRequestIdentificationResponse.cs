/*
 * Decodes the age verification status reply, a frame of exactly ten bytes starting 0xff, 0x06,
 * 0x07. The private constructor turns it into a trace only. The trace lists the two feature bytes
 * with one line per set bit, then bytes 5 to 9 as hex. No properties are filled, so the inherited
 * reconciliation and error fields stay zero. GetTrace and GetTag are overridden, so callers
 * holding the base type get this class's trace.
 */
using System;
using System.Linq;
using System.Text;

namespace QUALARA.IO.Protocols.MDB.Commands.RequestResponse
{
    public class MDBExpansionRequestAgeVerificationStatusResponse : MDBDiagnosticResponse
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
        /// The length is checked first, so a frame of any other length returns null without being
        /// indexed.
        /// </summary>
        public static MDBExpansionRequestAgeVerificationStatusResponse Parse(byte[] response)
        {
            if (response.Length == 10)
            {
                if (response[0] == MDBExpansionRequestAgeVerificationStatusResponse.Tag && response[1] == 0x6 && response[2] == 0x07)
                {
                    return new MDBExpansionRequestAgeVerificationStatusResponse(response);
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
            return MDBExpansionRequestAgeVerificationStatusResponse.Tag;
        }

        #endregion

        #region private

        private MDBExpansionRequestAgeVerificationStatusResponse(byte[] response)
        {
          
            _trace = new StringBuilder();
            // Uses the same header text as the base diagnostic response.
            _trace.Append(GetTag().ToString("X2")).Append(" Diagnostic Response\n");
            _trace.Append(response[1].ToString("X2")).Append(": Age Verification Status\n");
            _trace.Append(response[2].ToString("X2")).Append(": Length\n");
            // Byte 3 is a bit field. Each set bit adds one line, tested from bit 7 down to bit 0,
            // so 0x81 adds the b7 and b0 lines.
            _trace.Append(response[3].ToString("X2")).Append(": Feature Byte 1\n");
            if ((response[3] & 0x80) == 0x80)
            {
                _trace.Append("      b7: A customer card is inserted, but may not be in reading position(refer to b0)\n");
            }
            if ((response[3] & 0x40) == 0x40)
            {
                _trace.Append("      b6: Age verification information is invalid and set to 0\n");
            }
            if ((response[3] & 0x20) == 0x20)
            {
                _trace.Append("      b5: Reserved, should be set to zero\n");
            }
            if ((response[3] & 0x10) == 0x10)
            {
                _trace.Append("      b4: The customer is allowed to buy the product\n");
            }
            if ((response[3] & 0x08) == 0x08)
            {
                _trace.Append("      b3: The age level from DRAVP command (or a higher value) can be checked\n");
            }
            if ((response[3] & 0x04) == 0x04)
            {
                _trace.Append("      b2: Age verification is possible (MSAM ok and present)\n");
            }
            if ((response[3] & 0x02) == 0x02)
            {
                _trace.Append("      b1: Age information is available on the customer card\n");
            }
            if ((response[3] & 0x01) == 0x01)
            {
                _trace.Append("      b0: A customer card is in reading position\n");
            }
            // Byte 4 is tested the same way. Bits 7 to 4 name a verification source, and bits 3 to
            // 0 add reserved-bit lines.
            _trace.Append(response[4].ToString("X2")).Append(": Feature Byte 2\n");
            if ((response[4] & 0x80) == 0x80)
            {
                _trace.Append("      b7: Age verification done by public cash card\n");
            }
            if ((response[4] & 0x40) == 0x40)
            {
                _trace.Append("      b6: Age verification done by driving license reader\n");
            }
            if ((response[4] & 0x20) == 0x20)
            {
                _trace.Append("      b5: Age verification done by private ident media 2\n");
            }
            if ((response[4] & 0x10) == 0x10)
            {
                _trace.Append("      b4: Age verification done by private ident media 1\n");
            }
            if ((response[4] & 0x08) == 0x08)
            {
                _trace.Append("      b3: Reserved, should be set to 0\n");
            }
            if ((response[4] & 0x04) == 0x04)
            {
                _trace.Append("      b2: Reserved, should be set to 0\n");
            }
            if ((response[4] & 0x02) == 0x02)
            {
                _trace.Append("      b1: Reserved, should be set to 0\n");
            }
            if ((response[4] & 0x01) == 0x01)
            {
                _trace.Append("      b0: Reserved, should be set to 0\n");
            }
            // The five bytes are written as hex pairs with no separators; they are not converted
            // to characters.
            _trace.Append(response[5].ToString("X2")).Append(response[6].ToString("X2")).Append(response[7].ToString("X2")).Append(response[8].ToString("X2")).Append(response[9].ToString("X2")).Append(": DRAVS in ASCII\n");
               
        }

        /// <summary>
        /// Same value as the base tag; Parse tells this reply apart by its length and bytes 1 and
        /// 2.
        /// </summary>
        private static readonly byte Tag = 0xff;

        #endregion
    }
}
