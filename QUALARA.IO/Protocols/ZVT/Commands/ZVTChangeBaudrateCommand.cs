using QUALARA.Configuration;
using System.Collections.Generic;

namespace QUALARA.IO.Protocols.ZVT.Commands
{
	public class ZVTChangeBaudrateCommand : ZVTBaseCommand
	{
		/// <summary>
		/// The values are the codes written as the data byte. Codes 2 to 5 have no member.
		/// </summary>
		public enum BaudRate : int
		{
			Baud9600 = 0,
			Baud19200 = 1,
			Baud57600 = 0x06,
			Baud115200 = 0x07,
			Unknown = 0xFF
		};

		public static readonly byte[] Tag = { 0x08, 0x40 };

		ZVTChangeBaudrateCommand.BaudRate _baudRate;

		/// <summary>
		/// Tag: 08 40
		/// Data field:
		///		0 - 9600 
		///		1 - 19200 
		///		6 - 57600 
		///		7 - 115200 
		/// </summary>
		public ZVTChangeBaudrateCommand(ZVTChangeBaudrateCommand.BaudRate baudRate)
		{
			this._baudRate = baudRate;
		}

		public override string GetTrace()
		{
			var sb = new System.Text.StringBuilder();
			sb.Append(Util.ConvertToHexString(this.GetTag()));
			sb.Append(" Change Baudrate\n");
			// The byte cast gives the code as hex and "G" gives the member name, e.g. "07:
			// Baud115200".
			sb.Append(((byte)this._baudRate).ToString("X2")).Append(": ").Append((this._baudRate).ToString("G"));

			sb.Append(base.GetTrace());
			return sb.ToString();
		}

		public override byte[] GetTag()
		{
			return Tag;
		}

		/// <summary>
		/// No base fields are included. The package is the tag and one code byte, e.g. 08 40 06 for
		/// 57600, before the length is added.
		/// </summary>
		public override byte[] ToByteArray()
		{
			var package = new List<byte>();
			package.AddRange(GetTag());
			package.Add((byte)this._baudRate);

			AddZVTLength(package);

			return package.ToArray();
		}

		/// <summary>
		/// Make sure that no busy is finished after this command was send.
		/// </summary>
		/// <value><c>true</c> if this instance is wait for conclusion; otherwise, <c>false</c>.</value>
		public override bool IsWaitForConclusion { get { return false; } }
	}

}
