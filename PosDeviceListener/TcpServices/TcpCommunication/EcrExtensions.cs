using Cynox.ZvtEcrInterface;
using IxnoNo.Wrappers.Ecr;

namespace PosDeviceListener.TcpServices.TcpCommunication
{
    public static class EcrExtensions
    {
        /// <summary>
        /// Überträgt das Ergebnis einer ZVT-Zahlung (Statusinformation 04 0F, Belegzeilen des Terminals) in die Antwort an die Kasse.
        /// </summary>
        public static EcrZvtResponseWrapper WrapResult(this ZvtPaymentResult result)
        {
            var info = result.StatusInformation;

            return new EcrZvtResponseWrapper
            {
                Success = result.Success,
                Exception = result.Success ? string.Empty : result.ProtocolSpecificErrorDescription ?? string.Empty,
                TerminalReceiptId = info?.ReceiptNumber ?? 0,
                TerminalId = info?.TerminalId ?? 0,
                TraceNumber = info?.TraceNumber ?? 0,
                CardTypeId = info?.CardType ?? 0,
                CardTypeName = info?.CardName,
                PaymentType = info?.PaymentType ?? 0,
                CreditCardContractNumber = info?.ContractNumber,
                CreditCardAdditional = info?.AdditionalText,
                PrintableBlob = result.PrintDocument ?? string.Empty,
                // ZVT über den ZVT-Client (Cynox/Wiffzack); die Feig-Routen antworten mit EcrType 0
                EcrType = 1
            };
        }
    }
}
