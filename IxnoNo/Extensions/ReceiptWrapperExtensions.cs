/*
 * Prepares a receipt for saving by stamping the order time and linking every order line to the
 * receipt.
 */
using System;
using IxnoNo.Utility;
using IxnoNo.Wrappers;

namespace IxnoNo.Extensions
{
    public static class ReceiptWrapperExtensions
    {
        /// <summary>
        /// WrappedOrder Extension
        /// </summary>
        public static void EnumerateOrders(this ReceiptWrapper wrapper)
        {
            // The date is the current local time in milliseconds since the epoch.
            wrapper.Order.Date = DateUtility.ToMillisecondEpoch(DateTime.Now);
            
            foreach (var wrappedOrder in wrapper.OrderProducts)
            {
                // Each line copies the receipt number the order already has.
                wrappedOrder.ReceiptNumber = wrapper.Order.ReceiptNumber;
            }
        }
    }
}
