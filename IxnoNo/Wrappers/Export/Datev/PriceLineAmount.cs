/*
 * Tax, tax amount, gross and net amounts of one invoice line as float attributes, which
 * XmlSerializer writes with a dot as the decimal separator regardless of culture.
 */
using System.Xml.Serialization;

namespace IxnoNo.Wrappers.Export.Datev
{
    public class PriceLineAmount
    {
        [XmlAttribute("tax")]
        public float Tax { get; set; }
        [XmlAttribute("tax_amount")]
        public float TaxAmount { get; set; }
        [XmlAttribute("gross_price_line_amount")]
        public float GrossPriceLineAmount { get; set; }
        [XmlAttribute("net_price_line_amount")]
        public float NetPriceLineAmount { get; set; }
        [XmlAttribute("currency")]
        public string Currency { get; set; } = "EUR";
    }
}
