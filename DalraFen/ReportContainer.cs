/*
 * Plain data holders. ReportContainer keeps per-rate totals, tax, a booking counter and two flags.
 * ReceiptContainer holds the decimal gross, net, tax and percentage that Transaction fills for
 * each receipt line.
 */
namespace DalraFen
{
    public class ReportContainer
    {
        public long Turnover { get; set; }
        public long NegativeTurnover { get; set; }
        public long ValueAddedTax { get; set; }
        public uint ValueAddedTaxRate { get; set; }
        public uint BookingsCounter { get; set; }
        public bool FlagTurnoverOverflow { get; set; }
        public bool FlagChangeAddedTaxRate { get; set; }
    }

    public class ReceiptContainer
    {
        public double TaxPercentage { get; set; }
        public double Gross { get; set; }
        public double Net { get; set; }
        public double TaxValue { get; set; }
    }
}
