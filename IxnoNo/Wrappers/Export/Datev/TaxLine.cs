/*
 * Carries one tax line's rate with its net, gross and tax amounts, each written by XmlSerializer
 * as an XML attribute.
 */
using System.Xml.Serialization;

namespace IxnoNo.Wrappers.Export.Datev
{
    public class TaxLine
    {
        [XmlAttribute("tax")]
        public float Tax { get; set; }
        [XmlAttribute("net_price_line_amount")]
        public float NetPrice { get; set; }
        [XmlAttribute("gross_price_line_amount")]
        public float GrossPrice { get; set; }
        [XmlAttribute("tax_amount")]
        public float TaxValue { get; set; }
        /// <summary>
        /// Stays EUR unless a caller sets another currency.
        /// </summary>
        [XmlAttribute("currency")]
        public string Currency { get; set; } = "EUR";
    }
}
