/*
 * Reuses the payment request unchanged except for the 06 31 tag and the configured password.
 * Amount, currency and all option tags are still built by the payment command.
 */
using QUALARA.Configuration.App;
using QUALARA.Error;
using QUALARA.Log;
using System.Text;
using QUALARA.Configuration;

namespace QUALARA.IO.Protocols.ZVT.Commands
{
    public class ZVTRefundCommand : ZVTPayCommand
    {
        public static readonly byte[] Tag = { 0x06, 0x31 };

        public ZVTRefundCommand(string amount)
            : base(amount)
        {
            password = AppConfig.getInstance().ZVTConfiguration.ZVTPassword;
        }

        public override string GetTrace()
        {
            var sb = new StringBuilder();

            sb.Append(GetTag().ConvertToHexString());
            sb.Append(" Refund\n");

            // The payment trace adds no Payment header here, since GetTag returns a different
            // array.
            sb.Append(base.GetTrace())
            ;

            return sb.ToString();
        }

        public override byte[] GetTag()
        {
            return Tag;
        }

    }
}
