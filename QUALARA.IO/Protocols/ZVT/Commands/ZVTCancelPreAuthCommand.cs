using QUALARA.Configuration.App;
using System.Linq;
using QUALARA.Configuration;
namespace QUALARA.IO.Protocols.ZVT.Commands
{
    /// <summary>
    /// Command for Pre-Authorisation reversal (06 25h)
    /// This means that a Pre Authorisation is cancelled
    /// Like the normal pre authorisation, the card details are not known here
    /// </summary>
    public class ZVTCancelPreAuthCommand : ZVTCancellationCommand
    {
        private static readonly byte[] Tag = { 0x06, 0x25 };

        /// <summary>
        /// A null amount makes the base build a full cancellation.
        /// </summary>
        public ZVTCancelPreAuthCommand(ushort receiptNumber) : base(receiptNumber, null)
        {
            // This runs after the base constructor has loaded the configured password, and
            // replaces it with null for this reversal.
            this.password = null;
        }

        public override string GetTrace()
        {
            var sb = new System.Text.StringBuilder();
            sb.Append(this.GetTag().ConvertToHexString());
            sb.Append(" Pre-Authorisation Reversal\n");
            sb.Append(base.GetTrace());
            return sb.ToString();
        }

        public override byte[] GetTag()
        {
            return Tag;
        }
    }
}
