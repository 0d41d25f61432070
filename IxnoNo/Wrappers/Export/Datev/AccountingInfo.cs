/*
 * Serializes as an element whose single booking_text attribute carries the booking text.
 */
using System.Xml.Serialization;

namespace IxnoNo.Wrappers.Export.Datev
{
    public class AccountingInfo
    {
        [XmlAttribute("booking_text")]
        public string BookingText { get; set; }
    }
}
