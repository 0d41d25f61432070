/*
 * Client side of the invoice, pairing its address element with its booking account element.
 */
using System.Xml.Serialization;

namespace IxnoNo.Wrappers.Export.Datev
{
    public class InvoiceParty
    {
        [XmlElement("address")]
        public InvoiceAddress Address { get; set; }
        [XmlElement("booking_info_bp")]
        public BookingInfoBp BookingInfo { get; set; }
    }
}
