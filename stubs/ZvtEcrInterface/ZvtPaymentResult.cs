// Stand-in für Cynox.ZvtEcrInterface.ZvtPaymentResult (Cynox ZvtEcrInterface, nicht erhältlich), geschrieben aus den
// Aufrufern (PosDeviceListener EcPaymentResponse_Feig.cs baut es aus einem PaymentResult und schickt es als JSON; Fenviza EcModal liest
// Success und ProtocolSpecificErrorDescription; PosDeviceListener EcrExtensions.WrapResult liest die Statusinformation und den Beleg).
using Newtonsoft.Json;
using Wiffzack.Devices.CardTerminals.Commands;

namespace Cynox.ZvtEcrInterface
{
    public class ZvtPaymentResult
    {
        private readonly PaymentResult _result;

        public ZvtPaymentResult(PaymentResult result)
        {
            _result = result;
        }

        public bool Success => _result.Success;
        public int ProtocolSpecificErrorCode => _result.ProtocolSpecificErrorCode;
        public string ProtocolSpecificErrorDescription => _result.ProtocolSpecificErrorDescription;

        [JsonIgnore]
        public StatusInformation StatusInformation => _result.StatusInformation;

        [JsonIgnore]
        public string PrintDocument => _result.PrintDocument;
    }
}
