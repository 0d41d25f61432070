/*
 * One invoice line: quantity and short description as attributes, with price and accounting
 * details as child elements.
 */
using System.Xml.Serialization;

namespace IxnoNo.Wrappers.Export.Datev
{
    public class InvoiceItemList
    {
        /// <summary>
        /// Quantity defaults to 1, so a line that never sets it is exported as one unit.
        /// </summary>
        [XmlAttribute("quantity")]
        public float Quantity { get; set; } = 1;
        [XmlAttribute("description_short")]
        public string DescriptionShort { get; set; }
        [XmlElement("price_line_amount")]
        public PriceLineAmount PriceLine {get;set; }
        [XmlElement("accounting_info")]
        public InvoiceItemAccountingInfo AccountingInfo { get; set; }

    }
}
