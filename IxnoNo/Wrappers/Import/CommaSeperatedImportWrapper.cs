/*
 * Import holder with a string-to-int Mapping and DataLoad rows of untyped objects;
 * CommaSeparatedColumn has no members.
 */
using System.Collections.Generic;

namespace IxnoNo.Wrappers.Import
{
	public class CommaSeparatedColumn
	{
	}

	public class CommaSeparatedImport
	{
		public Dictionary<string, int> Mapping { get; set; }
		public List<List<object>> DataLoad { get; set; }
	}
}
