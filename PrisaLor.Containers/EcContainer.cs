/*
 * Carries connection settings for either a serial link or a network address and port, plus an
 * integer payment sum. The serial link defaults to COM1, 9600 baud and stop bits "1".
 */
namespace PrisaLor.Containers;

public class EcContainer
{
    public string Port { get; set; } = "COM1";
    public int BaudRate { get; set; } = 9600;
    public string StopBits { get; set; } = "1";

    public int PaymentSum { get; set; }
    public bool NetworkZvt { get; set; }

    public string ZvtIpAddress { get; set; } = string.Empty;

    public int ZvtNetworkPort { get; set; }
}
