using System.Collections.Generic;

namespace QUALARA.IO.Protocols.ZVT.Commands
{
    /// <summary>
    /// Break (06 B0) has no fields of its own. Its bytes are the tag, the base fields and the
    /// length.
    /// </summary>
    public class ZVTBreakCommand: ZVTBaseCommand
    {
        public static readonly byte[] Tag = { 0x06,0xB0 };

        public ZVTBreakCommand()
        {
        }

        public override string GetTrace()
        {
            var sb = new System.Text.StringBuilder();
            sb.Append(System.BitConverter.ToString(GetTag()).Replace("-", string.Empty));
            sb.Append(" Break\n");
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
			package.AddRange(this.GetTag());
			package.AddRange(base.ToByteArray());
			// The length is added only after the tag and base fields are in the package.
			this.AddZVTLength(package);

			return package.ToArray();
		}

		/// <summary>
		/// Make sure that no busy is finished after this command was send.
		/// </summary>
		/// <value><c>true</c> if this instance is wait for conclusion; otherwise, <c>false</c>.</value>
		public override bool IsWaitForConclusion { get { return false; } }
    }
}
