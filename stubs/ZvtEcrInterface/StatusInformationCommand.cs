// Teil des ZVT-Client-Stand-ins (siehe ZvtCommunication.cs): liest die Felder der Statusinformation 04 0F, die
// QUALARAs ZVTStatusInfoCommand nur geschützt ablegt. Steht vorn in ZVTMessageFactory.CustomCommands.
using System.Linq;
using System.Text;
using QUALARA.IO.Protocols.ZVT;
using QUALARA.IO.Protocols.ZVT.Commands;
using Wiffzack.Devices.CardTerminals.Commands;

namespace ZvtEcrInterface
{
    internal class StatusInformationCommand : ZVTStatusInfoCommand
    {
        private static readonly Encoding Latin1 = Encoding.GetEncoding("ISO-8859-1");

        public override IZVTCommand Parse(byte[] command)
        {
            if (command.Length < 4 || command[0] != Tag[0] || command[1] != Tag[1])
                return null;
            var statusInfo = new StatusInformationCommand();
            statusInfo.Parse(command, 2);
            return statusInfo;
        }

        public StatusInformation ToStatusInformation()
        {
            return new StatusInformation
            {
                Amount = Bcd(amount),
                TraceNumber = Bcd(traceNumber),
                ReceiptNumber = Bcd(receiptNum),
                TerminalId = Bcd(tid),
                CardType = cardType?[0] ?? 0,
                CardName = Text(cardName),
                PaymentType = paymentType?[0] ?? 0,
                ContractNumber = Text(vuNumber),
                AdditionalText = Text(additionalData)
            };
        }

        internal static long Bcd(byte[] data)
        {
            return data?.Aggregate(0L, (value, b) => value * 100 + (b >> 4) * 10 + (b & 0x0F)) ?? 0;
        }

        private static string Text(byte[] data)
        {
            return data == null ? null : Latin1.GetString(data).TrimEnd('\0', ' ');
        }
    }
}
