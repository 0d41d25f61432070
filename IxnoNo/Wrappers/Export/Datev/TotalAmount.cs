/*
 * Carries the gross and net totals, which XmlSerializer writes as XML attributes.
 */
using System.Xml.Serialization;

namespace IxnoNo.Wrappers.Export.Datev
{
    public class TotalAmount
    {
        /// <summary>
        /// Hyphens are valid in XML attribute names.
        /// </summary>
        [XmlAttribute("total_gross_amount_excluding_third-party_collection")]
        public float TotalGross { get; set; }
        [XmlAttribute("net_total_amount")]
        public float NetAmount { get; set; }
        /// <summary>
        /// Defaults to EUR, like TaxLine.
        /// </summary>
        [XmlAttribute("currency")]
        public string Currency { get; set; } = "EUR";
    }
}
