// Stand-in für Wiffzack.Devices.CardTerminals.Commands.PaymentResult (Wiffzack CardTerminalLibrary, nicht erhältlich),
// geschrieben aus den Aufrufern (014 EcPaymentResponse_Feig.cs / EcPaymentResponse.cs): das Ergebnis einer Zahlung.
namespace Wiffzack.Devices.CardTerminals.Commands
{
    public class PaymentResult
    {
        public bool Success { get; set; }
        public int ProtocolSpecificErrorCode { get; set; }
        public string ProtocolSpecificErrorDescription { get; set; }
    }
}
