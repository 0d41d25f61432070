using System.Xml.Serialization;

namespace QUALARA.IO.Protocols.OPI.Commands
{
    public class OPIBaseResponseCommand : OPIBaseCommand
    {
        [XmlAttribute]
        public OverallResult OverallResult { get; set; }
    }

    [XmlRoot("ServiceResponse")]
    public class OPIServiceResponseCommand : OPIBaseResponseCommand
    {
    }

    [XmlRoot("CardServiceResponse")]
    public class OPICardServiceResponseCommand : OPIBaseResponseCommand
    {
    }

    /// <summary>
    /// Abbruch der laufenden Anfrage (ServiceRequest, RequestType AbortRequest).
    /// </summary>
    [XmlRoot("ServiceRequest")]
    public class OPIAbortCommand : OPIBaseRequestCommand
    {
        public OPIAbortCommand()
        {
            RequestType = RequestType.AbortRequest;
        }
    }

    /// <summary>
    /// Freies Kommando: der XML-Inhalt wird unverändert gesendet.
    /// </summary>
    public class OPIUserCommand : IOPICommand
    {
        public string Content { get; set; }
    }
}
