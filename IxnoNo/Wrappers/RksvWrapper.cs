/*
 * Pairs a server Config with a KeyValuePair of an int key and a long array.
 */
using System.Collections.Generic;

namespace IxnoNo.Wrappers
{
	public class RksvWrapper
	{
		public Config ServerConfig { get; set; }
		public KeyValuePair<int, long[]> SignatureCreationData { get; set; }
	}
}
