/*
 * Carries one account number, written as the bp_account_no XML attribute.
 */
using System.Xml.Serialization;

namespace IxnoNo.Wrappers.Export.Datev
{
    public class BookingInfoBp
    {
        [XmlAttribute("bp_account_no")]
        public string BpAccountNumber { get; set; }
    }
}
