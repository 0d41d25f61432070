using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ExpressKasseHandelNet.Controls
{
    public class CustomTabControl : TabControl
    {
        private const int TCM_ADJUSTRECT = 0x1328;

        // Step 1. Declare the structure used on the interface, "RECT"
        private struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        // Step 2. Intercept calls with the TCM_ADJUSTRECT message sent
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == TCM_ADJUSTRECT)
            {
                // Step 3. Recover the RECT object
                RECT rc = (RECT)m.GetLParam(typeof(RECT));

                // Step 4. Calculate your own values.
                rc.Left = -this.Margin.Left;
                rc.Right = this.ClientSize.Width + this.Margin.Right;
                rc.Top = -this.Margin.Top;
                rc.Bottom = this.ClientSize.Height + this.Margin.Bottom;

                // Step 5. Update the RECT object and let it go.
                Marshal.StructureToPtr(rc, m.LParam, true);
            }

            base.WndProc(ref m);
        }
    }
}
