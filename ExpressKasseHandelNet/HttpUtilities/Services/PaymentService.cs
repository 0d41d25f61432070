/*
 * Plain settings holder for a payment amount plus serial-link values and network address values,
 * with the NetworkZvt flag between them.
 */
using System.Net.Http;

namespace ExpressKasseHandelNet.HttpUtilities.Services
{
    public class EcContainer
    {
        public int PaymentSum { get; set; }
        public string Port { get; set; } = "COM1";
        public int BaudRate { get; set; } = 9600;
        /// <summary>
        /// Stop bits are kept as text, unlike the numeric baud rate.
        /// </summary>
        public string StopBits { get; set; } = "1";
        public bool NetworkZvt { get; set; }
        public string ZvtIpAddress { get; set; }
        public int ZvtNetworkPort { get; set; }
    }
}
