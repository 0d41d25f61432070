/*
 * Client address written as attributes of the address element under invoice_party; a null property
 * is left out of the XML rather than written empty.
 */
using System.Xml.Serialization;

namespace IxnoNo.Wrappers.Export.Datev
{
    public class InvoiceAddress
    {
        [XmlAttribute("street")]
        public string Street { get; set; }
        [XmlAttribute("name")]
        public string Name { get; set; }
        [XmlAttribute("zip")]
        public string Zip { get; set; }
        [XmlAttribute("city")]
        public string City { get; set; }
        [XmlAttribute("party_id")]
        public string PartyId { get; set; }
    }
}
