/*
 * Generic table shape in which rows are sequences of untyped column values and a TableWrapper is a
 * row with a name.
 */
using System.Collections.Generic;

namespace IxnoNo.Wrappers
{
	public class TableColumnWrapper
	{
		public object Value { get; set; }
	}

	public class TableRowWrapper
	{
		public IEnumerable<TableColumnWrapper> Columns { get; set; }
	}

	public class TableWrapper : TableRowWrapper
	{
		public string Name { get; set; }
	}
}
