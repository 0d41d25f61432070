/*
 * Supplier bank details written as attributes of the account element: account number, country,
 * bank code and name, IBAN and SWIFT code, all as strings.
 */
using System.Xml.Serialization;

namespace IxnoNo.Wrappers.Export.Datev
{
    public class SupplierAccount
    {
        [XmlAttribute("bank_account")]
        public string BankAccount { get; set; }
        [XmlAttribute("bank_country")]
        public string BankCountry { get; set; }
        [XmlAttribute("bank_code")]
        public string BankCode { get; set; }
        [XmlAttribute("bank_name")]
        public string BankName { get; set; }
        /// <summary>
        /// No format check happens here; IBAN and SWIFT values are written exactly as set.
        /// </summary>
        [XmlAttribute("iban")]
        public string Iban { get; set; }
        [XmlAttribute("swiftcode")]
        public string SwiftCode { get; set; }
    }
}
