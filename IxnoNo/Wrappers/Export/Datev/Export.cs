/*
 * Root object for XmlSerializer: with no XmlRoot attribute the document element is named Export,
 * and each child object becomes one of the snake_case elements below.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace IxnoNo.Wrappers.Export.Datev
{
    public class Export
    {
        [XmlElement("invoice")]
        public Invoice InvoiceHeader { get; set; }
        [XmlElement("invoice_info")]
        public InvoiceInfo InvoiceData { get; set; }
        [XmlElement("accounting_info")]
        public AccountingInfo AccountingData { get; set; }
        [XmlElement("invoice_party")]
        public InvoiceParty ClientData { get; set; }
        [XmlElement("supplier_party")]
        public SupplierParty SupplierData { get; set; }
        /// <summary>
        /// XmlElement on a list flattens it, so each item appears as a repeated invoice_item_list
        /// element with no wrapping element around them.
        /// </summary>
        [XmlElement("invoice_item_list")]
        public List<InvoiceItemList> InvoiceItems { get; set; }
        [XmlElement("total_amount")]
        public TotalAmount Total { get; set; }
    }
}
