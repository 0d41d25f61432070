/*
 * Builds the text that accompanies a signed transaction and turns it into printable QR image
 * bytes. One GetQrBytes overload encodes only the signature value. The other assembles a
 * semicolon-separated record from the receipt and encodes that; its fields are client, process
 * type, tax sums, gross total with payment mode, sequence, counter, start and end time, algorithm,
 * signature and public key. GetSignatureString builds the same record but returns it as text, so
 * the two must be changed together to stay identical.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using PrisaLor.Containers;
using LorsaLio.Print;
using LorsaLio.Utility;
using IxnoNo;
using QRCoder;

namespace PrisaLor.Utility.Tse;

public static class TseExtensions
{
    public static IEnumerable<byte> GetQrBytes(this TransactionResult result)
    {
        return PicturePrint.GetBytesFromQrObject(new QRCode(new QRCodeGenerator().CreateQrCode(result.SignatureValue, QRCodeGenerator.ECCLevel.Q)));
    }

    public static IEnumerable<byte> GetQrBytes(this TransactionResult result, Receipt receipt)
    {
        var qrGenerator = new QRCodeGenerator();
        // Any payment mode other than the exact string "Cash" is written as Unbar.
        var paymentMode = receipt.PaymentMode.Equals("Cash") ? "Bar" : "Unbar";
        // The gross total is the TotalBrutto sum of tax products at rate 19 plus those at rate 7;
        // products at any other rate are left out, so 11.90 at 19 and 5.35 at 7 give 17.25.
        var brutto = receipt.TaxProducts.Where(x => x.TaxValue == 19).Sum(y => y.TotalBrutto)
                     + receipt.TaxProducts.Where(x => x.TaxValue == 7).Sum(y => y.TotalBrutto);
        // The tax segment lists the rate-19 sum and then the rate-7 sum, each with two decimals in
        // invariant culture so the separator is always a dot, followed by three fixed 0.00 fields,
        // e.g. Beleg^11.90_5.35_0.00_0.00_0.00.
        var tax = "Beleg^" + receipt.TaxProducts.Where(x => x.TaxValue == 19).Sum(y => y.TotalBrutto).ToString("F2", CultureInfo.InvariantCulture)
                  + "_" + receipt.TaxProducts.Where(x => x.TaxValue == 7).Sum(y => y.TotalBrutto).ToString("F2", CultureInfo.InvariantCulture) + "_0.00_0.00_0.00";
        var data = "V0;" +
                   receipt.SecureElementClient + ";" + "Kassenbeleg-V1;" + tax + "^" + brutto.ToString("F2", CultureInfo.InvariantCulture) + ":" + paymentMode + ";"
                   + receipt.SecureElementSequence + ";"
                   + receipt.SecureElementCounter + ";"
                   + DateUtility.FromMillisecondEpoch(default(DateTime), receipt.SecureElementStartTime).ToString("yyyy-MM-ddTHH:mm:ss.fffZ") + ";"
                   + DateUtility.FromMillisecondEpoch(default(DateTime), receipt.SecureElementEndTime).ToString("yyyy-MM-ddTHH:mm:ss.fffZ") + ";"
                   + receipt.SecureElementAlgorithm + ";" + "unixTime;" + result.SignatureValue + ";"
                   + receipt.SecureElementPublicKey;
        var qrCode  = qrGenerator.CreateQrCode(data, QRCodeGenerator.ECCLevel.Q);

        return PicturePrint.GetBytesFromQrObject(new QRCode(qrCode));
    }

    public static string GetSignatureString(this TransactionResult result, Receipt receipt)
    {
        var paymentMode = receipt.PaymentMode.Equals("Cash") ? "Bar" : "Unbar";
        var brutto = receipt.TaxProducts.Where(x => x.TaxValue == 19).Sum(y => y.TotalBrutto)
                     + receipt.TaxProducts.Where(x => x.TaxValue == 7).Sum(y => y.TotalBrutto);
        var tax = "Beleg^" + receipt.TaxProducts.Where(x => x.TaxValue == 19).Sum(y => y.TotalBrutto).ToString("F2", CultureInfo.InvariantCulture)
                  + "_" + receipt.TaxProducts.Where(x => x.TaxValue == 7).Sum(y => y.TotalBrutto).ToString("F2", CultureInfo.InvariantCulture) + "_0.00_0.00_0.00";
        var data = "V0;" +
                   receipt.SecureElementClient + ";" + "Kassenbeleg-V1;" + tax + "^" + brutto.ToString("F2", CultureInfo.InvariantCulture) + ":" + paymentMode + ";"
                   + receipt.SecureElementSequence + ";"
                   + receipt.SecureElementCounter + ";"
                   + DateUtility.FromMillisecondEpoch(default(DateTime), receipt.SecureElementStartTime).ToString("yyyy-MM-ddTHH:mm:ss.fffZ") + ";"
                   + DateUtility.FromMillisecondEpoch(default(DateTime), receipt.SecureElementEndTime).ToString("yyyy-MM-ddTHH:mm:ss.fffZ") + ";"
                   + receipt.SecureElementAlgorithm + ";" + "unixTime;" + result.SignatureValue + ";"
                   + receipt.SecureElementPublicKey;
        return data;
    }
}
