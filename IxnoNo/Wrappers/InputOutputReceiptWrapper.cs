/*
 * Sum, comment and session id, with two independent bool flags, Input and Output.
 */
namespace IxnoNo.Wrappers
{
	public class InputOutputReceiptWrapper
	{
		public float Sum { get; set; }
		public string Comment { get; set; }
		public string SessionId { get; set; }
		public bool Input { get; set; }
		public bool Output { get; set; }
	}
}
