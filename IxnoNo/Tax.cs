using System.Globalization;

namespace IxnoNo
{
    /// <summary>
    /// A tax rate (settings.tbl_tax)
    /// </summary>
    public class Tax
    {
        /// <summary>Status of a tax that was deleted; such rows are kept for old receipts</summary>
        public const int TaxStatusDeleted = 2;

        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public float TaxValue { get; set; }
        public int Country { get; set; }
        public int Status { get; set; }
        public string DeviceId { get; set; }

        public string ToCsv()
        {
            var s = Constants.CsvSeparater;
            return Id + s + Name + s + Description + s + TaxValue.ToString(CultureInfo.InvariantCulture) + s + Country + s + Status + s;
        }
    }
}
