/*
 * Supplier block: the VAT id as an attribute, with address and bank account as child elements.
 */
using System.Xml.Serialization;

namespace IxnoNo.Wrappers.Export.Datev
{
    public class SupplierParty
    {
        [XmlAttribute("vat_id")]
        public string VatId { get; set; }
        [XmlElement("address")]
        public SupplierAddress Address { get; set; }
        [XmlElement("account")]
        public SupplierAccount Account { get; set; }
    }
}
