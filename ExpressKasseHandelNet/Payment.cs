/*
 * Turns a cart into a paid order or a provisional receipt, working on a ReceiptWrapper and the
 * shared state in Program.DataService. AcceptPayment and TempReceipt follow the same steps: stamp
 * the order with the current time and active user, copy in the active customer, default the
 * payment mode to cash, and push the customer discount onto every product. Then AcceptPayment
 * sends the receipt, while TempReceipt prints it. PreparePayment builds the SoldProduct list these
 * methods consume from composite order items. AcceptPayment clears
 * Program.DataService.ActiveCustomer, but TempReceipt leaves it set, so the customer carries over
 * from a provisional receipt to the final payment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxnoNo;
using IxnoNo.Utility;
using IxnoNo.Wrappers;

namespace ExpressKasseHandelNet
{
    public static class Payment
    {
        public static bool Retry { get; set; }

        /// <summary>
        /// Returns true only when the data service answers with a nonzero PersonnelId. An empty
        /// cart returns false before any order field or shared state is touched.
        /// </summary>
        public static bool AcceptPayment(ReceiptWrapper toSend)
        {

            if (toSend.OrderProducts.Count == 0) return false;

            if (Program.DataService
                            .ExpressSettings.AlwaysPrintShipmentReceipt)
            {
                toSend.ShipmentReceipt = true;
            }


            toSend.Order.Date = DateUtility.ToMillisecondEpoch(DateTime.Now);
            toSend.Order.PersonnelId = Program.DataService.ActiveUser.Id;
            toSend.Order.PersonnelName = Program.DataService.ActiveUser.Name;
            // PaymentOrdersNumber is same as OrderDate
            toSend.Order.PaymentOrdersNumber = DateUtility.ToMillisecondEpoch(DateTime.Now).ToString();
            toSend.Order.Paid = true;

            // Compared against Summ as it stands before the recalculation below, so the amount
            // given is never below the incoming total.
            if (toSend.Order.MoneyGiven < toSend.Order.Summ)
                toSend.Order.MoneyGiven = toSend.Order.Summ;


            if (Program.DataService.ActiveCustomer != null)
            {
                toSend.Order.CustomerDiscount = Program.DataService.ActiveCustomer.CustomerDiscount;
                toSend.Order.CustomerNumber = Program.DataService.ActiveCustomer.CustomerId.ToString();
                toSend.Order.CustomerText = Program.DataService.ActiveCustomer.CustomerComment;
                // Consuming the customer here means a later sale starts without this customer's
                // discount.
                Program.DataService.ActiveCustomer = null;
            }

            if (string.IsNullOrWhiteSpace(toSend.Order.PaymentMode))
            {
                toSend.Order.PaymentMode = PaidOrders.PaymentModeCasch;
            }

            var countProducts = 0;
            var sumWithoutDiscount = 0.0f;

            // Each product gets the order's PaymentOrdersNumber, replacing the per-item timestamp
            // that PreparePayment set.
            foreach (var product in toSend.OrderProducts)
            {
                if (toSend.Order.CustomerDiscount > 0)
                {
                    // Undiscounted line total, summed only when a discount applies. For example,
                    // price 10, additions 2 and count 3 add 36.
                    sumWithoutDiscount += ((product.Price + product.AdditionsPrice) * product.Count);
                    product.Discount = toSend.Order.CustomerDiscount;
                }

                product.PaymentOrderNumber = toSend.Order.PaymentOrdersNumber;
                countProducts += product.Count;
            }
            if(toSend.Order.CustomerDiscount > 0)
            {
                try
                {
                    // The discount is a percentage of the undiscounted sum. For example, 36 at 10
                    // gives a DiscountSum of 3.6. With no customer discount, DiscountSum keeps
                    // whatever value it already had.
                    toSend.Order.DiscountSum = sumWithoutDiscount * toSend.Order.CustomerDiscount / 100f;
                }
                catch (System.Exception) { }
            }


            // recalc summ
            toSend.Order.Summ = (float)(toSend.OrderProducts.Sum(product => product.Count * (product.Price + product.AdditionsPrice)) - toSend.Order.DiscountSum);

            toSend.Order.ProductCount = countProducts;

            var result = Program.DataService.SendReceipt(toSend);


            // The reprint happens only for EC card payments, when the setting is on and the send
            // succeeded. Int32.Parse needs ReceiptNumber to be a plain integer string.
            if (toSend.Order.PaymentMode.Equals(PaidOrders.PaymentModeEcCard) && Program.DataService.ExpressSettings.ReprintReceiptOnCardPayment && result.PersonnelId != 0)
            {
                Program.DataService.ReprintReceiptByReceiptNumber(Int32.Parse(result.ReceiptNumber));
            }

            Program.DataService.ActiveCustomer = null;

            return result.PersonnelId != 0;
        }

        /// <summary>
        /// Prints a provisional receipt instead of sending a payment, and returns the print call's
        /// result.
        /// </summary>
        public static bool TempReceipt(ReceiptWrapper toSend)
        {

            if (toSend.OrderProducts.Count == 0) return false;


            toSend.Order.Date = DateUtility.ToMillisecondEpoch(DateTime.Now);
            toSend.Order.PersonnelId = Program.DataService.ActiveUser.Id;
            toSend.Order.PersonnelName = Program.DataService.ActiveUser.Name;
            // PaymentOrdersNumber is same as OrderDate
            toSend.Order.PaymentOrdersNumber = DateUtility.ToMillisecondEpoch(DateTime.Now).ToString();
            toSend.Order.Paid = true;
            // A fixed marker in place of a real receipt number.
            toSend.Order.ReceiptNumber = "ZWISCHENRECHNUNG";

            if (toSend.Order.MoneyGiven < toSend.Order.Summ)
                toSend.Order.MoneyGiven = toSend.Order.Summ;


            // ActiveCustomer is read but not cleared, so the customer is still active for the
            // later AcceptPayment.
            if (Program.DataService.ActiveCustomer != null)
            {               
                toSend.Order.CustomerDiscount = Program.DataService.ActiveCustomer.CustomerDiscount;
                toSend.Order.CustomerNumber = Program.DataService.ActiveCustomer.CustomerId.ToString();
                toSend.Order.CustomerText = Program.DataService.ActiveCustomer.CustomerComment;

            }

            if (string.IsNullOrWhiteSpace(toSend.Order.PaymentMode))
            {
                toSend.Order.PaymentMode = PaidOrders.PaymentModeCasch;
            }

            var countProducts = 0;
            var sumWithoutDiscount = 0.0f;
            foreach (var product in toSend.OrderProducts)
            {
                if (toSend.Order.CustomerDiscount > 0)
                {
                    sumWithoutDiscount += ((product.Price + product.AdditionsPrice) * product.Count);
                    product.Discount = toSend.Order.CustomerDiscount;
                }

                product.PaymentOrderNumber = toSend.Order.PaymentOrdersNumber;
                countProducts += product.Count;
            }

            if (toSend.Order.CustomerDiscount > 0)
            {
                try
                {
                    // Unlike AcceptPayment, the discount is taken as the undiscounted sum minus
                    // the current Summ, and Summ itself is not recalculated. For example, an
                    // undiscounted sum of 36 against a Summ of 32.4 gives 3.6.
                    toSend.Order.DiscountSum = (sumWithoutDiscount - toSend.Order.Summ);
                }
                catch (System.Exception) { }
            }
            toSend.Order.ProductCount = countProducts;

            return Program.DataService.PrintTempReceipt(toSend);
        }


        /// <summary>
        /// Builds one SoldProduct per item, in input order. A CategoryId with no match in
        /// Program.DataService.Categories gets the name "Diverse". Date and PaymentOrderNumber are
        /// stamped per item from the clock.
        /// </summary>
        public static List<SoldProduct> PreparePayment(List<CompositeOrderItem> items)
        {
            var list = new List<SoldProduct>();

            foreach (var compositeOrderItem in items)
            {
                list.Add(new SoldProduct
                {
                    Additions = string.Empty,
                    CategoryId = compositeOrderItem.CategoryId,
                    CategoryName = Program.DataService.Categories.FirstOrDefault(x => x.Id == compositeOrderItem.CategoryId) == null ? "Diverse" : Program.DataService.Categories.FirstOrDefault(x => x.Id == compositeOrderItem.CategoryId)?.Name,
                    Count = compositeOrderItem.ProductCount,
                    Date = DateUtility.ToMillisecondEpoch(DateTime.Now),
                    Discount = compositeOrderItem.ProductDiscount,
                    Mode = compositeOrderItem.CategoryMode,
                    Name = compositeOrderItem.ProductName,
                    PaymentOrderNumber = DateUtility.ToMillisecondEpoch(DateTime.Now).ToString(),
                    Plu = compositeOrderItem.Plu,
                    Price = compositeOrderItem.ProductPrice,
                    AdditionsPrice = compositeOrderItem.ProductAdditionsPrice,
                    ProductId = compositeOrderItem.ProductId,
                    SupplementName = compositeOrderItem.ProductSupplementName,
                    Tax = compositeOrderItem.ProductTax,
                    StaticTax = compositeOrderItem.StaticTax,
                    UserId = Program.DataService.ActiveUser.Id,
                    UserName = Program.DataService.ActiveUser.Name,
                    IsProcessed = compositeOrderItem.IsProcessed,
                    OrderIdName = compositeOrderItem.OrderIdName,
                });
            }

            return list;
        }

        /// <summary>
        /// The list is checked only for being empty. Its contents are not passed on, and
        /// ExecuteBalanceReceipt runs only when at least one order exists.
        /// </summary>
        public static void RunReceipts(List<CompositeOrderItem> orders)
        {
            if (orders.Count == 0)
                return;

            Program.DataService.ExecuteBalanceReceipt();
        }
    }
}
