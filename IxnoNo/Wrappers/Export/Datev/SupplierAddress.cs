/*
 * Supplier address as attributes of the address element under supplier_party.
 */
using System.Xml.Serialization;

namespace IxnoNo.Wrappers.Export.Datev
{
    public class SupplierAddress
    {
        [XmlAttribute("street")]
        public string Street { get; set; }
        [XmlAttribute("zip")]
        public string Zip { get; set; }
        [XmlAttribute("city")]
        public string City { get; set; }
        [XmlAttribute("name")]
        public string Name { get; set; }
        [XmlAttribute("country")]
        public string Country { get; set; }
        /// <summary>
        /// Unlike the other attribute names, this one is Phone with a capital P, and XML attribute
        /// names are case-sensitive.
        /// </summary>
        [XmlAttribute("Phone")]
        public string Phone { get; set; }
    }
}
