/*
 * Bundles print and receipt-kind flags, a shipment address, the paid order, the active customer,
 * the sold products, composite order items and QR code bytes into one object.
 */
namespace IxnoNo.Wrappers
{
	public class ReceiptWrapper
	{
		public bool NoPrint { get; set; }
		public bool AllowanceReceipt { get; set; }
		public bool ShipmentReceipt { get; set; }
		/// <summary>
		/// Starts as an empty string, while the other references start null.
		/// </summary>
		public string ShipmentAddress { get; set; } = string.Empty;

		public PaidOrders Order { get; set; }
		public Customer ActiveCustomer { get; set; }

		public System.Collections.Generic.List<SoldProduct> OrderProducts { get; set; }

		public System.Collections.Generic.List<CompositeOrderItem> OrderPrecursors { get; set; }

		public byte[] QrCode { get; set; }
	}
}
