using IxnoNo.Wrappers;

namespace PrisaLor.Model
{
    /// <summary>
    /// RKSV-Einstellungen für die Seite RksvSettings: die Daten der Signatureinheit (RksvInfoWrapper) aus der Konfiguration.
    /// </summary>
    public class RksvModel : RksvInfoWrapper
    {
        public bool UseRksvModule { get; set; }
        public bool RksvConfigured { get; set; }
        public bool AllowChanges { get; set; }
    }
}
