/*
 * Signs an order for fiscal purposes and attaches the result to the receipt wrapper. It uses the
 * RKSV module or a TSE, depending on configuration. Either path writes a signature and related
 * details onto the wrapper's order and produces QR bytes. A final configuration switch can then
 * suppress the QR code.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Nancy;
using Newtonsoft.Json;
 
using PrisaLor.Module;
using IxnoNo.Wrappers;
using PrisaLor.Containers;
using PrisaLor.ApplicationModule.Fiscalisation.Tse;
using LorsaLio.Module;
using PrisaLor.Utility.Tse;
using PrisaLor.Model;

namespace PrisaLor.ApplicationModule.Fiscalisation
{
    public static class Checkup
    {

        public static async Task HandleFiscalAsync(this ReceiptWrapper wrapper, CompositeSession session, string hostAddress = "127.0.0.1")
        {
            byte[] fiscalQr = null;
        if(SessionDispatcher.SharedSession.CurrentConfig.UseRksvModule)
        {
            Console.WriteLine("RKSV");
            // A collection receipt is created only when the module reports itself present and the
            // configuration marks one as pending, and it is issued before the new transaction.
            if (Rksv.RksvPresent() && SessionDispatcher.SharedSession.CurrentConfig.AwaitingCollectionReceipt)
            {
                await Rksv.CreateRksvCollectionReceiptAsync(session, hostAddress);
            }

            var result = await Rksv.RksvTransactionAsync(wrapper.OrderProducts, 3);

            // Key element 0 becomes the signature and elements 1 to 3 are joined with underscores
            // into the comment, so a key of "s", "a", "b", "c" gives the comment "a_b_c".
            wrapper.Order.Comment = string.Concat(result.Key[1], "_", result.Key[2], "_", result.Key[3]);
            wrapper.Order.ReceiptsSignature = result.Key[0];
            fiscalQr = result.Value;
        }
        else 
        {
            try
            {

                if(SessionDispatcher.SharedSession.CurrentConfig.SwissbitTse)
                { 
                    var myInit = TseModule.InitSwissStatus(!string.IsNullOrWhiteSpace(SessionDispatcher.SharedSession.CurrentConfig.TseIpAddress) ? SessionDispatcher.SharedSession.CurrentConfig.TseIpAddress : hostAddress);
                    wrapper.Order.SecureElementPublicKey = myInit.PublicKey;
                }
                else 
                {
                    TseStatus myInit = TseModule.InitTseStatus(!string.IsNullOrWhiteSpace(SessionDispatcher.SharedSession.CurrentConfig.TseIpAddress) ? SessionDispatcher.SharedSession.CurrentConfig.TseIpAddress : hostAddress);
                    wrapper.Order.SecureElementPublicKey = myInit.PublicKey;
                    wrapper.Order.SecureElementAlgorithm = myInit.SignatureAlgorithm;
                }




                var transactionData = TseHelpers.GenerateTransactionData(wrapper.OrderProducts, wrapper.Order.PaymentMode);
                var fiscalResult =
                    TseConnector.TseTransaction(transactionData, !string.IsNullOrWhiteSpace(SessionDispatcher.SharedSession.CurrentConfig.TseIpAddress) ? SessionDispatcher.SharedSession.CurrentConfig.TseIpAddress : hostAddress);

                // A nonzero result becomes an exception so that it reaches the catch below like
                // any other failure.
                if (fiscalResult.Result != 0)
                {
                    throw new Exception();
                }

                wrapper.Order.ReceiptsSignature = fiscalResult.SignatureValue;
                wrapper.Order.SecureElementSequence = fiscalResult.TransactionId;
                wrapper.Order.SecureElementClient = SessionDispatcher.SharedSession.CurrentConfig.TseClientId;
                wrapper.Order.SecureElementCounter = fiscalResult.SignatureCounter;
                wrapper.Order.SecureElementLogTime = fiscalResult.LogTime;
                wrapper.Order.SecureElementSerial = fiscalResult.SerialNumber;
                wrapper.Order.TransactionData = transactionData;

                // The receipt is built only after every secure-element field is set on the order,
                // and the QR bytes are computed from that receipt.
                var transactionReceipt = await ReceiptModule.MakeNewReceipt(wrapper.Order, wrapper.OrderProducts);
                fiscalQr = fiscalResult.GetQrBytes(transactionReceipt).ToArray();
            }
            catch (Exception ex)
            {
                    // Any failure in the TSE path leaves this marker text as the signature, and
                    // fiscalQr stays null because it is assigned only in the last step of the try.
                    wrapper.Order.ReceiptsSignature = "TSE ConnectionFailed";
            }
        }

            // This check applies to both paths, and QrCode is still overwritten below, with null
            // when printing is off.
            if(SessionDispatcher.SharedSession.CurrentConfig.PrintTseQr == false)
            {
                fiscalQr = null;
            }
            wrapper.QrCode = fiscalQr;
            }
    }
}
