/*
 * Defines the XML shape of OPI messages. OPIBaseCommand holds the header attributes that the
 * request types share. OPIBaseRequestCommand fills them with defaults and configuration values
 * when a request is constructed, and POSData is the nested point-of-sale element. XmlSerializer
 * writes the [XmlAttribute] properties as attributes of the element and the other properties as
 * child elements.
 */
using System;
using System.Xml.Serialization;
using QUALARA.Configuration.App;

namespace QUALARA.IO.Protocols.OPI.Commands
{
    public class OPIBaseCommand : IOPICommand
    {
        [XmlAttribute]
        public RequestType RequestType { get; set; }

        [XmlAttribute]
        public string ApplicationSender { get; set; }

        [XmlAttribute]
        public int WorkstationID { get; set; }

        [XmlAttribute]
        public int POPID { get; set; }

        [XmlAttribute]
        public int RequestID { get; set; }

        public OPIBaseCommand()
        {
        }
    }

    public class OPIBaseRequestCommand : OPIBaseCommand
    {
        /// <summary>
        /// Shared by all request types. Each constructor call takes the current value and then
        /// increments it, so the first request built in the process gets RequestID 1, the next gets
        /// 2, and so on.
        /// </summary>
        private static int requestID = 1;

        [XmlAttribute]
        public string IPAddress { get; set; }

        public POSData POSData { get; set; }
     
        [XmlAttribute]
        public Boolean DeviceCallbackOverPosChannel { get; set; }


        protected OPIBaseRequestCommand()
        {
            ApplicationSender = "IFSFClient";
            this.WorkstationID = 0;
            this.POPID = 0;
            this.POSData = new POSData();
            this.POSData.ShiftNumber = 1; 
            this.POSData.LanguageCode = AppConfig.getInstance().OPIConfiguration.OPILogInConfiguration.Language;
            this.POSData.ClerkID = AppConfig.getInstance().OPIConfiguration.OPILogInConfiguration.ClerkID;
            this.POSData.POSTimeStamp = DateTime.Now;
            this.RequestID = requestID++;
            this.DeviceCallbackOverPosChannel = AppConfig.getInstance().OPIConfiguration.OPILogInConfiguration.DeviceCallbackOverPosChannel;
        }
    }

    public class POSData
    {
        [XmlAttribute]
        public string LanguageCode { get; set; }

        [XmlAttribute]
        public string TerminalID { get; set; }

        public DateTime POSTimeStamp { get; set; }
        
        public int? ShiftNumber { get; set; }
        
        public int? ClerkID { get; set; }
    }
}
