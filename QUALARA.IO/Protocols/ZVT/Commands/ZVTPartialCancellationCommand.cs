/*
 * Cancellation variant that carries an amount and no password. It does not override ToByteArray,
 * so serialization is left to ZVTCancellationCommand; only the tag and the trace title change
 * here.
 */
using System;
using System.Linq;
using System.Text;
using QUALARA.Configuration;
using QUALARA.Configuration.App;
using QUALARA.Configuration.App.Sections.ZVT;

namespace QUALARA.IO.Protocols.ZVT.Commands
{
    public class ZVTPartialCancellationCommand : ZVTCancellationCommand
    {
        /// <summary>
        /// Private field, so references to ZVTPartialCancellationCommand.Tag from outside this
        /// class do not resolve to it. GetTag below returns it.
        /// </summary>
        private static readonly byte[] Tag = { 0x06, 0x23 };

        /// <summary>
        /// Sets password to null after the base constructor has run, so whatever the base assigned
        /// is overwritten.
        /// </summary>
        public ZVTPartialCancellationCommand(string amount, ushort receiptNum) : base(receiptNum, null)
        {
            this.password = null;
            this.Amount = amount;
        }

        public override string GetTrace()
        {
            StringBuilder builder = new StringBuilder();
            if (GetTag().Equals(Tag))
            {
                builder.Append(BitConverter.ToString(GetTag()).Replace("-", string.Empty));
                builder.Append(" Partial Cancellation\n");

            }

            builder.Append(base.GetTrace());

            return builder.ToString();
        }

        public override byte[] GetTag()
        {
            return Tag;
        }
    }
}
