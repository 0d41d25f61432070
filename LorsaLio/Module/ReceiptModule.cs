/*
 * Builds, numbers, stores and reverses receipts on top of the paid-orders and sold-products
 * tables. GetNextReceiptNumber creates receipt numbers: it reads the last paid order, adds one and
 * copies the result into the LAST_BONID setting. Input/output entries and reversals call it before
 * they build their receipt. A receipt is assembled by converting a PaidOrders row, attaching its
 * SoldProduct items and the full tax list, then calling CalculateReceipt with the INSTANT_SALE
 * flag and the default product tax setting. Storage goes through a ReceiptDbAdapter created for
 * each call from Constants.MySqlConnection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LorsaLio.Converter;
using LorsaLio.Data.DbAdapter;
using LorsaLio.Utility;
using IxnoNo;

namespace LorsaLio.Module
{
    public class ReceiptModule
    {
        /// <summary>
        /// Is used to update the last bonId in the config and returns the bonId, that is to use for the next bon. Use this method to get a bonId
        /// </summary>
        public static async Task<string> GetNextReceiptNumberFromConfig()
        {
            // The LAST_BONID row must exist, and its value is the last number handed out, not the
            // next one.
            var lastReceiptNumber = await SettingsParameterModule.GetSettingsParameterByName("LAST_BONID");

            // Example: a stored "41" becomes 42 here, which is written back and returned as "42".
            var lastBon = lastReceiptNumber.GetSettingsIntValue();
            lastBon++;

            var receiptNumber = "" + lastBon;

            // update the last used bonId
            lastReceiptNumber.Value = receiptNumber;
            // The value is written back before returning, so two calls in a row hand out 42 and
            // then 43.
            await SettingsParameterModule.UpdateSettingsParameter(lastReceiptNumber);

            return receiptNumber;
        }

        /// <summary>
        /// Is used to update the last bonId in the paid orders table and return the bonId that is to use for the next bon. Use this method to get a bonId.
        /// </summary>
        public static async Task<string> GetNextReceiptNumber()
        {
            // Starting at 0 means an empty paid-orders table yields receipt number "1".
            var lastBon = 0;
            var lastPaidOrder = await PaymentModule.GetLastPaidOrders();
            if (lastPaidOrder != null)
            {
                // The number comes from the newest paid order, not from LAST_BONID, so here the
                // setting is only a copy and is overwritten on each call.
                lastBon = ParserUtility.GetIntFromString(lastPaidOrder.ReceiptNumber);
            }

            lastBon++;

            // The number is kept as plain decimal text with no padding.
            var receiptNumber = "" + lastBon;

            // update the last used bonId
            await SettingsParameterModule.UpdateSettingsParameter(
                new SettingsParameter("LAST_BONID", receiptNumber));

            if (string.IsNullOrWhiteSpace(receiptNumber))
            {
                receiptNumber = "1";
            }

            return receiptNumber;
        }

        /// <summary>
        /// Builds a Receipt from an order and items that are already loaded, without querying items
        /// again. The tax list is passed through Distinct before it is set.
        /// </summary>
        public static async Task<Receipt> MakeNewReceipt(PaidOrders paidOrders, List<SoldProduct> soldProductsList)
        {
            // make a bon tax taxProducts list from all article taxes
            var receiptTaxProductsList = ProductOrderItemConverter.ConvertTaxesToBonTaxProductsList(await TaxesModule.GetAllTaxes()).Distinct().ToList();

            // convert paid orders to bon
            var receipt = ProductOrderItemConverter.ConvertPaidOrderToReceipt(paidOrders);
            // Items and taxes must be set before CalculateReceipt, which computes totals from
            // them.
            receipt.ReceiptItems = soldProductsList;
            receipt.SetBonTaxProductsList(receiptTaxProductsList);

            var isInstantSale = false;
            // A missing or unreadable INSTANT_SALE setting leaves isInstantSale false and does not
            // fail the receipt. The flag selects which price CalculateReceipt uses.
            try
            {
                var returnSetting = await SettingsParameterModule.GetSettingsParameterByName("INSTANT_SALE");
                isInstantSale = returnSetting.GetSettingsBooleanValue();

            }
            catch (Exception)
            {
                // ignored
            }

            // If the default tax setting is absent, GetSettingsParameterFloatValueByName returns
            // float.MinValue, and that value is passed on unchanged.
            receipt.CalculateReceipt(isInstantSale,
                await SettingsParameterModule.GetSettingsParameterFloatValueByName(Constants
                    .ConfigProductTaxDefaultValueSettingsName));
            
            return receipt;
        }

        /// <summary>
        /// Same assembly as MakeNewReceipt, except that the items are loaded by the order's
        /// ReceiptNumber and the tax list is not passed through Distinct.
        /// </summary>
        public static async Task<Receipt> GetReceiptFromPaidOrders(PaidOrders paidOrders)
        {
            var taxDescriptions = await TaxesModule.GetAllTaxes();
            
            
            // make a bon tax taxProducts list fromall article taxes
            var receiptTaxProductsList = ProductOrderItemConverter.ConvertTaxesToBonTaxProductsList(taxDescriptions);
            
            var receiptItems = await PaymentModule.GetSoldProductsByBonNumber(paidOrders.ReceiptNumber);
            // convert paid orders to bon
            var receipt = ProductOrderItemConverter.ConvertPaidOrderToReceipt(paidOrders);
            
            receipt.ReceiptItems = receiptItems;
            receipt.SetBonTaxProductsList(receiptTaxProductsList);

            var isInstantSale = false;
            try
            {
                var settingsParameter = await SettingsParameterModule.GetSettingsParameterByName("INSTANT_SALE");
                isInstantSale = settingsParameter.GetSettingsBooleanValue();

            }
            catch (Exception)
            {
                // ignored
            }
            
            receipt.CalculateReceipt(isInstantSale,
                await SettingsParameterModule.GetSettingsParameterFloatValueByName(Constants
                    .ConfigProductTaxDefaultValueSettingsName));
            
            return receipt;
        }

        /// <summary>
        /// A null receipt returns false without touching the database. Otherwise the receipt is
        /// converted back to a PaidOrders row and stored with its items through the overload below.
        /// </summary>
        public static async Task<bool> InsertReceipt(Receipt receipt)
        {
            if (receipt == null)
            {
                return false;
            }
            var paidOrder = ProductOrderItemConverter.ConvertBonToPaidOrders(receipt);
            var items = receipt.ReceiptItems;
            return await InsertReceipt(paidOrder, items);
            
        }

        /// <summary>
        /// Loads the paid orders in the number range, with the bounds as PaymentModule interprets
        /// them, and rebuilds each receipt. Each order costs an item query plus the tax and setting
        /// queries in MakeNewReceipt, and these run one after another.
        /// </summary>
        public static async Task<IEnumerable<Receipt>> GetReceiptsByNumbersAsync(long startNumber, long endNumber)
        {
            var toReturn = new List<Receipt>();
            var paidOrdersResults = await PaymentModule.GetPaidOrdersByNumbersAsync(startNumber, endNumber);

            foreach (var paidOrder in paidOrdersResults)
            {
                var receiptItems = await PaymentModule.GetSoldProductsByBonNumber(paidOrder.ReceiptNumber);
                toReturn.Add(await MakeNewReceipt(paidOrder, receiptItems));
            }

            return toReturn;
        }

        public static async Task<bool> InsertReceiptAsync(Receipt receipt)
        {
            // Task.Run with an async lambda unwraps to Task<bool>, so the result is the insert's
            // own result, run on a thread-pool thread.
            return await Task.Run(() => InsertReceipt(receipt));
        }

        public static async Task<bool> InsertInputOutputReceiptAsync(float sum, string comment, User activeUser, bool input = false, bool output = false)
        {
            return await Task.Run(() => InsertInputOutputReceipt(sum, comment, activeUser, input, output));
        }
        
        /// <summary>
        /// Records a cash deposit or withdrawal as a receipt with one item. A zero sum returns
        /// false and stores nothing. The order and the item share a millisecond-epoch
        /// PaymentOrdersNumber, and the value -20 in LevelDetailId, ProductId and CategoryId marks
        /// them as input/output entries.
        /// </summary>
        public static async Task<bool> InsertInputOutputReceipt(float sum, string comment, User activeUser, bool input = false, bool output = false)
        {
            if (sum == 0)
            {
                return false;
            }

            // DateTime.Now is read separately here and for both Date fields, so the three values
            // can differ by a few milliseconds.
            var paymentOrdersNumber = DateUtility.ToMillisecondEpoch(DateTime.Now).ToString();

            var paidOrder = new PaidOrders
            {
                Comment = comment,
                Paid = false,
                IsReversal = false,
                ProductCount = 1,
                PaymentOrdersNumber = paymentOrdersNumber,
                Date = DateUtility.ToMillisecondEpoch(DateTime.Now),
                Summ = sum,
                PersonnelId = activeUser.Id,
                PersonnelName = activeUser.Name,
                LevelDetailId = -20, 
                LevelDetailText = "Input//Output",
                ReceiptNumber = await GetNextReceiptNumber()
            };

            // input wins when both flags are set. With neither set, InputMoney and OutputMoney
            // both stay empty and only Summ carries the amount.
            if (input) // eingabe
            {
                paidOrder.InputMoney = sum;
            }
            else if (output) // auslagerung
            {
                paidOrder.OutputMoney = sum;
            }
            
            var sold = new List<SoldProduct>
            {
                new SoldProduct
                {
                    // Tax is fixed at 0 with StaticTax true, so this entry carries no tax.
                    PaymentOrderNumber = paymentOrdersNumber,
                    Count = 1,
                    Date = DateUtility.ToMillisecondEpoch(DateTime.Now),
                    Plu = "Input//Output",
                    Name = comment,
                    Price = sum,
                    StaticTax = true,
                    Tax = 0.0f,
                    UserName = activeUser.Name,
                    UserId = activeUser.Id,
                    ReceiptNumber = paidOrder.ReceiptNumber,
                    ProductId = -20,
                    CategoryId = -20,
                    CategoryName = "Einlagen / Entnahmen"
                }
            };
            
            var dbAdapter = new ReceiptDbAdapter(Constants.MySqlConnection);

            // The entry is stored with InsertBon rather than InsertReceipt. The receipt number was
            // already consumed by GetNextReceiptNumber, which has updated LAST_BONID even if this
            // insert fails.
            return await dbAdapter.InsertBon(paidOrder, sold);
            
        }
        
        /// <summary>
        /// Returns false for a null order. The positions are handed to the adapter exactly as
        /// given.
        /// </summary>
        public static async Task<bool> InsertReceipt(PaidOrders order, List<SoldProduct> positions)
        {
            if (order == null)
            {
                return false;
            }
            var dbAdapter = new ReceiptDbAdapter(Constants.MySqlConnection);

            return await dbAdapter.InsertReceipt(order, positions);
        }

        /// <summary>
        /// Turns the given receipt into its reversal in place: the same Receipt and SoldProduct
        /// objects are changed and returned, so the caller's object no longer describes the sale.
        /// It takes a new receipt number, stamps the current time, negates Summ, ReturnMoney and
        /// each item price, clears MoneyGiven and then recalculates.
        /// </summary>
        public static async Task<Receipt> MakeReversalReceipt(Receipt receipt)
        {
            var newBonNumber = await GetNextReceiptNumber();
            var returnsTime = DateUtility.ToMillisecondEpoch(DateTime.Now);

            receipt.ReceiptNumber = newBonNumber;
            receipt.Date = returnsTime;
            receipt.IsReversal = true;
            receipt.MoneyGiven = 0;
            // Example: Summ 12.50 and ReturnMoney 7.50 become -12.50 and -7.50.
            receipt.ReturnMoney = -receipt.ReturnMoney;
            receipt.Summ = -receipt.Summ;
            
            var newSoldProductsList = new List<SoldProduct>();
            foreach (var productsItem in receipt.ReceiptItems)
            {
                var toAdd = productsItem;
                // Null items are dropped, so the reversal can have fewer positions than the sale.
                if (toAdd != null)
                {
                    // An empty comment leaves each item name unchanged.
                    toAdd = MakeReversalSoldProduct(toAdd, returnsTime, newBonNumber, "");
                    newSoldProductsList.Add(toAdd);
                }
            }

            receipt.ReceiptItems = newSoldProductsList;

            
            // get information on which price to use when calculation
            var isInstantSale = false;
            try
            {
                var returnSetting = await SettingsParameterModule.GetSettingsParameterByName("INSTANT_SALE");
                isInstantSale = returnSetting.GetSettingsBooleanValue();

            }
            catch (Exception ex)
            {   // error on getting instant sale is not important
                isInstantSale = false;
                Console.WriteLine(ex);
            }
            
            receipt.CalculateReceipt(isInstantSale,
                await SettingsParameterModule.GetSettingsParameterFloatValueByName(Constants
                    .ConfigProductTaxDefaultValueSettingsName));
            
            return receipt;
        }

        /// <summary>
        /// Changes and returns the same item. The comment is put in front of the name, so "Return:
        /// " and "Cola" give "Return: Cola".
        /// </summary>
        private static SoldProduct MakeReversalSoldProduct(SoldProduct productsItem, long returnsTime, string newBonNumber, string returnsComment)
        {
            if (productsItem == null)
            {
                return null;
            }
            productsItem.ReceiptNumber = newBonNumber;
            productsItem.Reversal = true;
            productsItem.Price = -productsItem.Price;
            productsItem.Date = returnsTime;
            productsItem.Name = returnsComment + productsItem.Name;
            return productsItem;
        }
    }
}
