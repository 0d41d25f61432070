namespace PrisaLor.Containers
{
    public class Printer
    {
        public string PrinterName { get; set; }

        public Printer(string printerName)
        {
            PrinterName = printerName;
        }
    }
}
