using System.Collections.Generic;
using System.Linq;
using IxnoNo;

namespace CyriLix.Utility
{
	public static class SalesUtilities
	{
		/// <summary>
		/// true, wenn für eine der Positionen schon ein Saldo (Bon an die Küche) gemacht wurde.
		/// </summary>
		public static bool ContainsBalancedOrderItems(List<CompositeOrderItem> orderItems)
		{
			return orderItems.Any(orderItem => orderItem.IsSaldo);
		}
	}
}
