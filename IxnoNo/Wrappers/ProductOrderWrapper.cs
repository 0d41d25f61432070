/*
 * Wraps a Product payload with a supplement string and an integer count.
 */
namespace IxnoNo.Wrappers
{
	public class ProductOrderWrapper
	{
		public Product Payload { get; set; }
		public string Supplement { get; set; }
		public int Count { get; set; }
	}
}
