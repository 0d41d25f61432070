using System.Xml.Serialization;

namespace QUALARA.IO.Protocols.OPI.Commands
{
    /// <summary>
    /// DeviceRequest des Terminals an die Kasse: Ausgabe auf Drucker/Anzeigen oder Eingabe des Kassierers.
    /// </summary>
    [XmlRoot("DeviceRequest")]
    public class OPIDeviceRequestCommand : OPIBaseCommand
    {
        public OutputClass Output { get; set; }

        public InputClass Input { get; set; }

        public class OutputClass
        {
            [XmlAttribute]
            public OutDeviceTarget OutDeviceTarget { get; set; }

            [XmlAttribute]
            public int TimeOut { get; set; }

            [XmlElement("TextLine")]
            public TextLine[] TextLines { get; set; }
        }

        public class TextLine
        {
            [XmlText]
            public string Text { get; set; }
        }

        public class InputClass
        {
            [XmlAttribute]
            public InDeviceTarget InDeviceTarget { get; set; }

            public CommandClass Command { get; set; }
        }

        public class CommandClass
        {
            [XmlText]
            public InputCommand Type { get; set; }
        }
    }

    /// <summary>
    /// DeviceResponse der Kasse auf einen DeviceRequest.
    /// </summary>
    [XmlRoot("DeviceResponse")]
    public class OPIDeviceResponseCommand : OPIBaseCommand
    {
        [XmlAttribute]
        public OverallResult OverallResult { get; set; }

        public OutputClass Output { get; set; }

        public InputClass Input { get; set; }

        public class OutputClass
        {
            [XmlAttribute]
            public OverallResult OutResult { get; set; }
        }

        public class InputClass
        {
            public InputClass()
            {
                InputValue = new InputValueClass();
            }

            [XmlAttribute]
            public OverallResult InResult { get; set; }

            public InputValueClass InputValue { get; set; }
        }

        public class InputValueClass
        {
            public string InString { get; set; }

            public string InNumber { get; set; }
        }
    }
}
