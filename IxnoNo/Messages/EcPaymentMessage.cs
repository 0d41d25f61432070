using IxnoNo.Wrappers;

namespace IxnoNo.Messages
{
    /// <summary>
    /// A container class acting as payload carrier for communication between different parts of the app
    /// </summary>
    public class EcPaymentMessage : BaseMessage
    {
        /// <summary>
        /// Does the device require a registration (EC device)
        /// </summary>
        public bool RegistrationRequired { get; set; }

        /// <summary>
        /// Is the device used in network mode
        /// </summary>
        public bool NetworkZvt { get; set; }

        /// <summary>
        /// The network address, which will be used in network mode
        /// </summary>
        public string ZvtIpAddress { get; set; }

        /// <summary>
        /// The network port, which will be used in network mode
        /// </summary>
        public int ZvtNetworkPort { get; set; }

        /// <summary>
        /// Is an embedded ZVT terminal present and shall the mobile client use the bluetooth adapter for printing
        /// </summary>
        public bool ZvtEmbeddedTerminal { get; set; }

        /// <summary>
        /// The port of the EC device
        /// </summary>
        public string EcPort { get; set; } = "COM1";

        /// <summary>
        /// How many stop bits the serial connection uses
        /// </summary>
        public string StopBits { get; set; } = "2";

        /// <summary>
        /// The baud rate, which will be used on the serial connection
        /// </summary>
        public string BaudRate { get; set; } = "9600";

        /// <summary>
        ///  the printable blob contains the card issuer, card holder name, card type...
        /// </summary>
        public string PrintableBlob { get; set; }
    }
}
