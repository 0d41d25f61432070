namespace IxnoNo
{
    /// <summary>
    /// The printer the orders of a category go to (settings.tbl_printers_in_categories)
    /// </summary>
    public class PrintersInCategory
    {
        public int Id { get; set; }
        public int CategoryId { get; set; }
        public int PrinterId { get; set; }
        public Category AssignedCategory { get; set; }
        public PrinterDriver AssignedPrinterDriver { get; set; }
    }
}
