/*
 * Header element whose attributes carry generator information plus fixed defaults for the
 * generating system, description, version 3.0 and a German note; any setter overrides them.
 */
using System.Xml.Serialization;

namespace IxnoNo.Wrappers.Export.Datev
{
    public class Invoice
    {
        /// <summary>
        /// GeneratorInfo has no default; if it is left null, XmlSerializer omits the attribute.
        /// </summary>
        [XmlAttribute("generator_info")]
        public string GeneratorInfo { get; set; }
        [XmlAttribute("generating_system")]
        public string GeneratingSystem { get; set; } = "FenviZa Export";
        [XmlAttribute("description")]
        public string Description { get; set; } = "DATEV Import Invoices";
        [XmlAttribute("version")]
        public string Version { get; set; } = "3.0";
        [XmlAttribute("xml_data")]
        public string XmlData { get; set; } = "Kopie nur zur Verbuchung nicht zum Vorsteuerbetrag";
    }
}
