/*
 * Plain holder for the register id, AES key and checksum, pin and receipt id, all strings.
 */
namespace IxnoNo.Wrappers
{
	public class ActivateRksvWrapper
	{
		public string RegisterId { get; set; }
		public string AesKey { get; set; }
		public string AesChecksum { get; set; }
		public string Pin { get; set; }
		public string ReceiptId { get; set; }
	}
}
