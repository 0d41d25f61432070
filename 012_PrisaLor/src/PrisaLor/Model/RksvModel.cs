using IxnoNo.Wrappers;

namespace PrisaLor.Model
{
    /// <summary>
    /// Ansicht der RKSV-Einstellungen (/RksvSettingsVm): die Daten der Signaturkarte und der Zustand des Moduls
    /// </summary>
    public class RksvModel : RksvInfoWrapper
    {
        public bool UseRksvModule { get; set; }

        public bool RksvConfigured { get; set; }

        public bool AllowChanges { get; set; }
    }
}
