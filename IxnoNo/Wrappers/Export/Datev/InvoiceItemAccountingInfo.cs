/*
 * Per-item account number and booking text, emitted as attributes of the item's accounting_info
 * element.
 */
using System.Xml.Serialization;

namespace IxnoNo.Wrappers.Export.Datev
{
    public class InvoiceItemAccountingInfo
    {
        [XmlAttribute("account_no")]
        public string AccountNumber { get; set; }
        [XmlAttribute("booking_text")]
        public string BookingText { get; set; }
    }
}
