namespace PosDeviceListener.Properties
{
    /// <summary>
    /// Zugriff auf die Texte aus Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager =>
            resourceMan ?? (resourceMan = new global::System.Resources.ResourceManager("PosDeviceListener.Properties.Resources", typeof(Resources).Assembly));

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>
        /// Sucht eine lokalisierte Zeichenfolge ähnlich wie "Der Listener konnte nicht gestartet werden: ".
        /// </summary>
        internal static string GrapeListener_StartListener_Catch_Log => ResourceManager.GetString("GrapeListener_StartListener_Catch_Log", Culture);
    }
}
