using PrisaLor.Containers;
using PrisaLor.Model;
using PrisaLor.Utility;

namespace PrisaLor.Module
{
    /// <summary>
    /// Schickt die Fertig-Meldung des KDS an den Drucker des Absenders (KDS_PRINTER_HANDLE am Geräte-Listener des Aufrufers)
    /// </summary>
    public static class BackToSenderModule
    {
        public static bool PrintBackToSender(string host, byte[] payload)
        {
            return new PrintRequest
            {
                PrinterName = SessionDispatcher.SharedSession.CurrentConfig.KdsPrinterHandle,
                Payload = payload
            }.PrintToHttp(host);
        }
    }
}
