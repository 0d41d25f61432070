namespace ExpressKasseHandelNet.Wrappers
{
    /// <summary>
    /// Name eines Druckers, einer Kundenanzeige oder eines Ports (Server: WrappedPrinterName)
    /// </summary>
    public class WrapedPrinterName
    {
        public string PrinterName { get; set; }
    }
}
