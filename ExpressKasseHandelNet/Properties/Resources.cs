namespace ExpressKasseHandelNet.Properties
{
    /// <summary>
    /// Ressourcen der Express-Kasse; die Bilder der Formulare stehen in deren eigenen .resx
    /// </summary>
    internal static class Resources
    {
    }
}
