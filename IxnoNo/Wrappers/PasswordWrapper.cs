/*
 * Single-string holder whose only property is PotzWord.
 */
namespace IxnoNo.Wrappers
{
	public class PassWrapper
	{
		public string PotzWord { get; set; }
	}
}
