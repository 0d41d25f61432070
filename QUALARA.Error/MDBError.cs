/*
 * Wraps AppError with an "[MDB]: " message prefix and an optional 16-bit device code.
 */
namespace QUALARA.Error
{
// ReSharper disable once InconsistentNaming
    public class MDBError : AppError
    {
        public MDBError(AppError baseError, string msg)
            : base(baseError, "[MDB]: " + msg)
        {
        }

        public MDBError(AppError baseError, string msg, ushort errorCode)
            : this(baseError, msg)
        {
            ErrorCode = errorCode;
            // Appends the code as four uppercase hex digits; code 10 gives " (Code 000A)".
            Msg += " (Code " + errorCode.ToString("X4") + ")";
        }

        public ushort ErrorCode { get; private set; }
    }
}
