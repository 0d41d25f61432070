/*
 * Invoice-level attributes; the dates are plain strings, so their format is whatever the caller
 * supplies.
 */
using System.Xml.Serialization;

namespace IxnoNo.Wrappers.Export.Datev
{
    public class InvoiceInfo
    {
        [XmlAttribute("invoice_date")]
        public string Date { get; set; }
        [XmlAttribute("invoice_type")]
        public string InvoiceType { get; set; }
        [XmlAttribute("delivery_date")]
        public string DeliveryDate { get; set; }
        /// <summary>
        /// InvoiceId and DraweeNo are value types and are always written, as 0 when unset.
        /// </summary>
        [XmlAttribute("invoice_id")]
        public int InvoiceId { get; set; }
        [XmlAttribute("drawee_no")]
        public int DraweeNo { get; set; } //Rechnungs-Empfängernummer
    }
}
