/*
 * Builds the 06 0C tip-booking command from amount, card number, expiry and receipt number, and
 * takes currency and payment type from the ZVT configuration. ToByteArray writes the tag, then the
 * fields serialized by the base class, then adds the length; GetTrace puts the hex tag and a label
 * before the base trace.
 */
using System;
using QUALARA.Configuration.App;
using System.Collections.Generic;
using QUALARA.Configuration.App.Sections;
using QUALARA.Configuration.App.Sections.ZVT;
using QUALARA.Configuration;
namespace QUALARA.IO.Protocols.ZVT.Commands
{
    public class ZVTBookTipCommand : ZVTBaseCommand
    {
        /// <summary>
        /// Two-byte command code returned by GetTag and written first in the package.
        /// </summary>
        static readonly byte[] Tag = {0x06, 0x0C};

        private ZVTConfiguration _zvtConfig;

        /// <summary>
        /// Tag: 06 0C
        /// Receipt Number: n2 = 2 Bytes (BCD)
        /// Amount: n6 = 6 Bytes (BCD)
        /// </summary>
        public ZVTBookTipCommand(String amount, String pan, String expiryDateMMJJ, ushort receiptNumber)
        {
            this._zvtConfig = QUALARA.Configuration.App.AppConfig.getInstance().ZVTConfiguration;

            this.Amount = amount;
            // Formats the number as four decimal digits first, so 12 becomes "0012" before it is
            // turned into bytes.
            this.receiptNum = receiptNumber.ToString("0000").ConvertHexStringToByteArray();
            // An odd digit count cannot be split into whole byte pairs, so padding with F turns
            // 12345 into 12345F.
            if (pan.Length % 2 != 0)
            {
                //Hack: Fehlt der letzte Buchstabe (F) bricht server im Terminal hart ab...
                this.pan = (pan + "F").ConvertHexStringToByteArray();
            }
            else
            {
                this.pan = pan.ConvertHexStringToByteArray();
            }
            // Swaps the month and year pairs, so 1225 becomes 2512; any other length leaves
            // expiryDate unset.
            if (expiryDateMMJJ.Length == 4)
            {
                var sb = new System.Text.StringBuilder();
                sb.Append(expiryDateMMJJ[2]);
                sb.Append(expiryDateMMJJ[3]);
                sb.Append(expiryDateMMJJ[0]);
                sb.Append(expiryDateMMJJ[1]);
                this.expiryDate = sb.ToString().ConvertHexStringToByteArray();
            }

            cc = this._zvtConfig.Currency;
            paymentType = new byte[] { this._zvtConfig.PaymentType };
        }

        public override String GetTrace()
        {
            var sb = new System.Text.StringBuilder();
            sb.Append(BitConverter.ToString(GetTag()).Replace("-", string.Empty));
            sb.Append(" Book Tip\n");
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
            // Called last, once the tag and the base fields are already in the list.
            AddZVTLength(package);

            return package.ToArray();
        }
    }

}
