/*
 * Adds smart card reader handling to the protocol base: SmartCardInitialize connects the reader
 * and flags the signature device as damaged when that fails, while Dispose disconnects the reader
 * and then hands off to base cleanup.
 */
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace RKSV
{
    public class RKSVCashBox : RKSVProtocol
    {
        private int OUT_FILE_PIXEL_PRESCALER;
        private int PIXEL_COLOR_R;
        private int PIXEL_COLOR_G;
        private int PIXEL_COLOR_B;

        public RKSVCashBox()
            : base()
        {
            OUT_FILE_PIXEL_PRESCALER = 3;
            PIXEL_COLOR_R = 0;
            PIXEL_COLOR_G = 0;
            PIXEL_COLOR_B = 0;
        }

        private void ReleaseSmartCardReader()
        {
            SmartCardReaderDisconnect();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool SmartCardInitialize()
        {
            if (!SmartCardReaderConnect())
            {
                // A failed connect is recorded before false is returned; a successful one leaves
                // the damaged flag untouched.
                SetCurrentSignatureDeviceDamaged(true);
                return false;
            }
            else
                return true;
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            try
            {
                // Only explicit disposal disconnects; the finally still runs base disposal if
                // disconnecting throws.
                if (disposing)
                    ReleaseSmartCardReader();
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    };
}
