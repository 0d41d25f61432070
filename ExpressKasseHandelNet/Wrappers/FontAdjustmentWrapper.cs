namespace ExpressKasseHandelNet.Wrappers
{
    /// <summary>
    /// Schriftgrößen der Verkaufsseite (~/BlitzKasseSettings/fontAdjustment.json)
    /// </summary>
    public class FontAdjustmentWrapper
    {
        public float CategoryFontSize { get; set; }
        public float ProductsFontSize { get; set; }
        public float ShoppingCartFontSize { get; set; }
    }
}
