/*
 * Builds the 06 30 cancellation command, which is full when no amount is given and partial
 * otherwise. The constructor encodes the receipt number and reads currency, payment type and
 * password from the ZVT configuration. ToByteArray puts the tag before the base bytes and then
 * adds the length.
 */
using System;
using QUALARA.Configuration.App;
using System.Collections.Generic;
using System.Linq;
using QUALARA.Configuration;
namespace QUALARA.IO.Protocols.ZVT.Commands
{
    public class ZVTCancellationCommand : ZVTBaseCommand
    {
        static readonly byte[] Tag = { 0x06, 0x30 };

        private Configuration.App.Sections.ZVT.ZVTConfiguration _zvtConfig;

        /// <summary>
        /// Amount = NULL inits a full Cancellation
        /// Amount = n != NULL inits a partial cancellation
        /// </summary>
        public ZVTCancellationCommand(ushort receiptNumber, String amount = null)
        {
            this._zvtConfig = QUALARA.Configuration.App.AppConfig.getInstance().ZVTConfiguration;

            var sReceiptNum = receiptNumber.ToString("0000");
            // Reads the four digits in pairs parsed as hex, so 42 gives "0042" and the bytes 0x00,
            // 0x42; a value above 9999 has a fifth digit, and Substring(4, 2) then throws.
            this.receiptNum = Enumerable.Range(0, sReceiptNum.Length)
                .Where(x => x % 2 == 0)
                .Select(x => Convert.ToByte(sReceiptNum.Substring(x, 2), 16))
                .ToArray();
            // Without an amount, the Amount property is never set.
            if (amount != null)
            {
                this.Amount = amount;
            }
            cc = this._zvtConfig.Currency;
            paymentType = new byte[] { this._zvtConfig.PaymentType };

            password = QUALARA.Configuration.App.AppConfig.getInstance().ZVTConfiguration.ZVTPassword;
        }

        public override String GetTrace()
        {
            var sb = new System.Text.StringBuilder();
            // This is a reference comparison. A subclass that overrides GetTag returns its own
            // array, so only this class writes the Cancellation label and subclasses write their
            // own.
            if (GetTag().Equals(Tag))
            {
                sb.Append(System.BitConverter.ToString(GetTag()).Replace("-", string.Empty));
                sb.Append(" Cancellation\n");
            }
            sb.Append(base.GetTrace());
            return sb.ToString();
        }

        public override byte[] GetTag()
        {
            return Tag;
        }

        public override byte[] ToByteArray()
        {
            var package = new List<byte>();
            package.AddRange(GetTag());
            package.AddRange(base.ToByteArray());
            AddZVTLength(package);

            return package.ToArray();
        }
    }
}
