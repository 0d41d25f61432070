/*
 * Pairs a target printer name with the raw bytes to send. DeviceModule posts it as JSON.
 */
namespace PrisaLor.Containers
{
    public class PrintRequest
    {
        public string PrinterName { get; set; }
        public byte[] Payload { get; set; }
    }
}
