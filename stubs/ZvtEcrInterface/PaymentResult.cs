// Stand-in für die Ergebnisklassen der Wiffzack CardTerminalLibrary (nicht erhältlich), geschrieben aus den Aufrufern
// (PosDeviceListener EcPaymentResponse_Feig.cs / EcPaymentResponse.cs, dort EcrExtensions.WrapResult): das Ergebnis eines
// Terminal-Kommandos, einer Zahlung mit ihren Statusinformationen (04 0F) und dem Belegtext des Terminals.
namespace Wiffzack.Devices.CardTerminals.Commands
{
    public class CommandResult
    {
        public bool Success { get; set; }
        public int ProtocolSpecificErrorCode { get; set; }
        public string ProtocolSpecificErrorDescription { get; set; }
    }

    public class PaymentResult : CommandResult
    {
        public StatusInformation StatusInformation { get; set; }

        /// <summary>Die Belegzeilen, die das Terminal zum Drucken an die Kasse geschickt hat (06 D1), je mit "\n".</summary>
        public string PrintDocument { get; set; } = string.Empty;
    }

    /// <summary>Felder der Statusinformation 04 0F (BMP-Nummer in Klammern).</summary>
    public class StatusInformation
    {
        public long Amount { get; set; }               // 04, Cent
        public long TraceNumber { get; set; }          // 0B
        public long ReceiptNumber { get; set; }        // 87
        public long TerminalId { get; set; }           // 29
        public int CardType { get; set; }              // 8A
        public string CardName { get; set; }           // 8B
        public int PaymentType { get; set; }           // 19
        public string ContractNumber { get; set; }     // 2A, VU-Nummer
        public string AdditionalText { get; set; }     // 3C
    }
}
