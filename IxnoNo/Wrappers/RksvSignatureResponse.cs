/*
 * Result of a signature: OCR code, two log entries and the receipt signature as strings, plus
 * FiscalQr bytes.
 */
namespace IxnoNo.Wrappers
{
	public class RksvSignatureResponse
	{
		public string OcrCode { get; set; }
		public byte[] FiscalQr { get; set; }
		public string DepLogEntry { get; set; }
		public string SignLogEntry { get; set; }
		public string ReceiptSignature { get; set; }
	}
}
