/*
 * State holder with activation and training flags, AES key and checksum, and certificate, public
 * key and serial number. It also keeps the pin, receipt prefix, last receipt id and last
 * signature, a turnover count, and the damaged-device start date with first and last
 * damaged-receipt signatures.
 */
namespace IxnoNo.Wrappers
{
	public class RksvInfoWrapper
	{
		public bool IsActive { get; set; }
		public string AesKey { get; set; }
		public string AesChecksum { get; set; }
		public string Cin { get; set; }

		public string Certificate { get; set; }

		public string CertificatePublicKey { get; set; }

		public string CertificateSerialNumber { get; set; }

		public int LastReceiptId { get; set; }

		public string Pin { get; set; }

		public string ReceiptPrefix { get; set; }

		public bool AwaitingCollectionReceipt { get; set; }

		public string FirstDamagedReceiptSignature { get; set; }

		public string LastDamagedReceiptSignature { get; set; }

		/// <summary>
		/// A long, so it holds whole numbers only.
		/// </summary>
		public long Turnover { get; set; }

		public string Uid { get; set; }

		public string DeviceDamagedStartDate { get; set; }

		public string RegisterName { get; set; }

		public string LastSignature { get; set; }

		public bool StartReceiptPrinted { get; set; }

		public bool TrainingMode { get; set; }


	}
}
