using System.Diagnostics;

namespace ExpressKasseHandelNet.Utilities
{
    public static class UiHelpers
    {
        /// <summary>
        /// Öffnet die Bildschirmtastatur von Windows (osk.exe); wo es sie nicht gibt, wirft Process.Start
        /// </summary>
        public static void ShowKeyboard()
        {
            Process.Start("osk.exe");
        }
    }
}
