/*
 * Builds order items for the till from products and the active session, then stores, moves and
 * deletes them through CompositeOrderItemModule. Products become items through
 * ProductOrderItemConverter after a percentage price deviation, a happy-hour floor on the price
 * and a generated OrderIdName. OrderItem values become CompositeOrderItem records stamped with the
 * session's user, its table (ActiveLevelDetail) and its customer. Removals delete the database
 * record first and then try to keep ActiveSessionModel.ShoppingCart in step. The only static state
 * is one lazily created Random used for id-name suffixes.
 */
using LorsaLio.Converter;
using LorsaLio.Data.DbAdapter;
using LorsaLio.Utility;
using IxnoNo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LorsaLio.Module
{
    public static class OrderItemsModule
    {
        /// <summary>
        /// Created on first use by Randomizer and then reused for every generated id name.
        /// </summary>
        private static Random _randomizer;

        private static Random Randomizer
        {
            get
            {
                return _randomizer ?? (_randomizer = new Random());
            }
        }
        /// <summary>
        /// True as soon as one non-null item has IsSaldo set; a null or empty list, or one holding
        /// only nulls, gives false.
        /// </summary>
        public static bool ContainsBalancedOrderItems(List<CompositeOrderItem> orderItems)
        {
            if(orderItems == null || orderItems.Count == 0)
            {
                return false;
            }
            bool ret = false;
            for(int i = 0; i < orderItems.Count; i++)
            {
                if(orderItems[i] != null && orderItems[i].IsSaldo == true)
                {
                    ret = true;
                    break;
                }
            }

            return ret;
        }

        /// <summary>
        /// Adds the requested count to the ProductCount of every active item for the same product
        /// and compares the total with stock. For example, ProductConsisted 5 with 3 already
        /// ordered allows count 2 (5 &gt;= 5) but not count 3.
        /// </summary>
        public static bool CheckAndShowMessagesProductConsisted(Product product, IEnumerable<CompositeOrderItem> activeOrders, int count)
        {
            int productCount = count + activeOrders.Where(x => x.ProductId == product.Id)
                    .Sum(x => x.ProductCount);
            return product.ProductConsisted >= productCount;
        }

        /// <summary>
        /// Returns null for a null product, or when the product has a category but the session's
        /// AllCategories is null; otherwise it returns a new item that has not been saved yet.
        /// </summary>
        public static async Task<CompositeOrderItem> AddOrderToListAsync(Product product, ActiveSessionModel activeSession, int productCount, string supplement = "", int count = 1, bool saldo = false)
        {
            // basic checks
            if (product == null)
            {
                return null;
            }
            User user = activeSession.ActiveUser;
            Level level = activeSession.ActiveLevel;

            // apply price deviation
            if (product.Price > 0 && level.PriceDeviation != 0)
            {
                // The deviation is a percentage of the price: 10.00 with 20 gives 12.00, and with
                // -10 gives 9.00. The new price is written back onto the product passed in, so the
                // caller's object changes too.
                float newProductPrice = product.Price + ((product.Price * level.PriceDeviation) / 100);
                product.Price = newProductPrice;
            }

            // convert product to item for detailed evaluation
            CompositeOrderItem newOrderItem = ProductOrderItemConverter.ToCompositeOrderItem(product, activeSession);

            // set name for item
            newOrderItem.OrderIdName = GenerateOrderItemIdName(productCount, activeSession.ActiveUser.Name, activeSession.ActiveLevelDetail.Id);

            // set additional categorization, tax and product info
            if (product.CategoryId > 0)
            {
                if (activeSession.AllCategories == null)
                {
                    return null;
                }
                // The mode comes from a fresh CategoriesModule.GetAllCategories call rather than
                // from AllCategories, and the converter's mode stays when no category has a
                // matching Id.
                newOrderItem.CategoryMode = (await CategoriesModule.GetAllCategories().ConfigureAwait(true)).FirstOrDefault(x => x.Id == product.CategoryId)?.Mode ?? newOrderItem.CategoryMode;
            }
            newOrderItem.ProductCount = count;
            newOrderItem.CategoryId = product.CategoryId;
            newOrderItem.StaticTax = product.StaticTax;
            newOrderItem.IsSaldo = saldo;
            newOrderItem.ProductId = product.Id;
            newOrderItem.ProductSupplementName = supplement;
            newOrderItem.UserId = activeSession.ActiveUser.Id;
            newOrderItem.UserName = activeSession.ActiveUser.Name;
            // A positive price below HappyHourPrice is raised to it, so 2.50 with a happy-hour
            // price of 3.00 becomes 3.00; a zero price is left alone.
            if(newOrderItem.ProductPrice < product.HappyHourPrice && newOrderItem.ProductPrice > 0)
            {
                newOrderItem.ProductPrice = product.HappyHourPrice;
            }

            return newOrderItem;
        }

        /// <summary>
        /// Returns a one-piece copy with Id reset to 0 and a fresh OrderIdName, which is also used
        /// as ItemIdName. The name is built from index, the active user name and the active table;
        /// null in gives null out.
        /// </summary>
        public static CompositeOrderItem RegenerateOrderItemId(this CompositeOrderItem toRenew, ActiveSessionModel activeSession, int index = 1)
        {
            if (toRenew == null)
            {
                return null;
            }
            CompositeOrderItem ret = MakeCompositeCopy(toRenew);
            ret.Id = 0;
            ret.OrderIdName = GenerateOrderItemIdName(index, activeSession.ActiveUser.Name, activeSession.ActiveLevelDetail.Id);
            ret.ItemIdName = ret.OrderIdName;
            ret.ProductCount = 1;
            return ret;
        }

        /// <summary>
        /// Copies the listed fields one by one but sets ProductCount to 1 and Date to the current
        /// time in epoch milliseconds. Id and ItemIdName are left at their defaults for callers
        /// such as RegenerateOrderItemId to set.
        /// </summary>
        public static CompositeOrderItem MakeCompositeCopy(CompositeOrderItem toCopy)
        {
            return new CompositeOrderItem()
            {
                Comment = toCopy.Comment,
                Plu = toCopy.Plu,
                CategoryId = toCopy.CategoryId,
                CategoryMode = toCopy.CategoryMode,
                CourseNumber = toCopy.CourseNumber,
                IsProcessed = toCopy.IsProcessed,
                IsSaldo = toCopy.IsSaldo,
                PlaceNumber = toCopy.PlaceNumber,
                ProductCount = 1,
                ProductDiscount = toCopy.ProductDiscount,
                ProductId = toCopy.ProductId,
                ProductName = toCopy.ProductName,
                ProductPrice = toCopy.ProductPrice,
                ProductTax = toCopy.ProductTax,
                StaticTax = toCopy.StaticTax,
                IsHappyHour = toCopy.IsHappyHour,
                MaxProductDiscount = toCopy.MaxProductDiscount,
                CustomerDiscount = toCopy.CustomerDiscount,
                OrderIdName = toCopy.OrderIdName,
                ProductAdditionsList = toCopy.ProductAdditionsList,
                ProductSupplementName = toCopy.ProductSupplementName,
                Date = DateUtility.ToMillisecondEpoch(DateTime.Now),
                Status = toCopy.Status,
                CustomerNumber = toCopy.CustomerNumber,
                IsDiscounted = toCopy.IsDiscounted,
                IsReturned = toCopy.IsReturned,
                OrderPrint = toCopy.OrderPrint,
                TableId = toCopy.TableId,
                TableName = toCopy.TableName,
                UserId = toCopy.UserId,
                UserName = toCopy.UserName,
                OrderTalonPrint = toCopy.OrderTalonPrint,
                ProductAdditionsString = toCopy.ProductAdditionsString,
                ProductKitchenName = toCopy.ProductKitchenName,
                ServerReadSuccessful = toCopy.ServerReadSuccessful
            };
        }

        /// <summary>
        /// Works on a shallow clone, so the price deviation does not change the caller's product as
        /// it does in AddOrderToListAsync; ProductId is still read from the original.
        /// </summary>
        public static OrderItem AddWebOrderItemToList(Product product, string userName, int detailId, int cartCount, string supplement = "", int count = 1, int priceDeviation = 0, bool saldo = false)
        {
            // create shallow clone
            Product clone = product.ShallowClone();
            if (clone == null)
            {
                return null;
            }
            // With an empty active list and count 1, this only checks ProductConsisted >= 1, so a
            // product with no stock gives null.
            if (!CheckAndShowMessagesProductConsisted(clone, new List<CompositeOrderItem>(), 1))
            {
                return null;
            }

            // apply price deviation
            if (clone.Price > 0 && priceDeviation != 0)
            {
                // priceDeviation is a whole-number percentage, and the float price keeps the
                // division fractional, so 9.99 with 10 gives about 10.99.
                float newProductPrice = clone.Price + ((clone.Price * priceDeviation) / 100);
                clone.Price = newProductPrice;
            }

            // convert product to orderItem for detailed evaluation
            OrderItem newOrderItem = ProductOrderItemConverter.ConvertProductToOrderItem(clone);

            // set name for item
            newOrderItem.OrderIdName = GenerateOrderItemIdName(cartCount, userName, detailId);

            // set additional categorization and product info
            newOrderItem.ProductCount = count;
            newOrderItem.CategoryId = clone.CategoryId;
            newOrderItem.StaticTax = clone.StaticTax;
            newOrderItem.IsSaldo = saldo;
            newOrderItem.ProductId = product.Id;
            newOrderItem.ProductSupplementName = supplement;

            return newOrderItem;
        }

        /// <summary>
        /// First deletes the item's record as built for the session's active table, leaving the
        /// cart untouched, then saves it again with transferDetail as its table. RemoveOrderItem
        /// builds its record from ActiveLevelDetail while the save uses transferDetail. Any
        /// exception from either step gives null.
        /// </summary>
        public static async Task<OrderItem> AddOrderItemToList(OrderItem transferOrderItem, ActiveSessionModel activeSession, LevelDetail transferDetail)
        {
            try
            {
                // remove fake the element and replace it with a real one
                await RemoveOrderItem(transferOrderItem, activeSession, true).ConfigureAwait(true);
                await SaveOrderItem(transferOrderItem, activeSession, transferDetail).ConfigureAwait(true);
                return transferOrderItem;
            }
            catch (Exception) // session was already reset
            {
                return null;
            }
        }

        /// <summary>
        /// Every item is converted against the session's active table before one batch save; a null
        /// item becomes a null entry in the batch.
        /// </summary>
        public static async Task<long> SaveOrderItems(List<OrderItem> toSave, ActiveSessionModel activeSession)
        {
            List<CompositeOrderItem> converted = new List<CompositeOrderItem>();
            foreach (OrderItem item in toSave)
            {
                converted.Add(MakeNewCompositeOrderItem(item, activeSession));
            }
            return await CompositeOrderItemModule.SaveCompositeOrderItems(converted).ConfigureAwait(true);
        }

        public static async Task<long> SaveOrderItems(List<CompositeOrderItem> toSave)
        {
            return await CompositeOrderItemModule.SaveCompositeOrderItems(toSave).ConfigureAwait(true);
        }

        /// <summary>
        /// Returns 0 without touching the database when orderItem is null. Otherwise the converted
        /// record is saved against transferDetail, or against the active table when transferDetail
        /// is null.
        /// </summary>
        public static async Task<long> SaveOrderItem(OrderItem orderItem, ActiveSessionModel activeSession, LevelDetail transferDetail = null)
        {
            CompositeOrderItem converted = MakeNewCompositeOrderItem(orderItem, activeSession, transferDetail);
            if (converted == null)
            {
                return 0;
            }
            return await CompositeOrderItemModule.SaveCompositeOrderItem(converted).ConfigureAwait(true);
        }

        /// <summary>
        /// Falls back to the session's ActiveLevelDetail when no table is given and takes the user
        /// and customer from the session.
        /// </summary>
        public static CompositeOrderItem MakeNewCompositeOrderItem(OrderItem orderItem, ActiveSessionModel activeSession, LevelDetail selectedTable = null)
        {
            if (orderItem == null)
            {
                return null;
            }
            if (selectedTable == null)
            {
                selectedTable = activeSession.ActiveLevelDetail;
            }
            User user = activeSession.ActiveUser;
            return ProductOrderItemConverter.ConvertOrderItemToCompositeOrderItem(orderItem, selectedTable, user, activeSession.ActiveCustomer);
        }

        /// <summary>
        /// listSize -1 stands for no index and becomes 1, while any other value, including 0, is
        /// used as is. For user "waiter", detail 7 and listSize 3 the result looks like
        /// "waiter_7_&lt;epoch ms&gt;_3_&lt;0-99&gt;", so two calls in the same millisecond with
        /// the same index differ only in the random suffix.
        /// </summary>
        public static string GenerateOrderItemIdName(int listSize, string userName, int levelDetailId)
        {
            int indx = 1;
            if (listSize != -1)
            {
                indx = listSize;
            }

            return $"{userName}_{levelDetailId}_{DateUtility.ToMillisecondEpoch(DateTime.Now)}_{indx}_{Randomizer.Next(100)}";
        }

        /// <summary>
        /// Deletes every non-null record stored for the active table one at a time, then clears the
        /// cart if there is one. It returns false only when the table query returns null, and
        /// delete results are not checked.
        /// </summary>
        public static async Task<bool> RemoveAllOrderItems(ActiveSessionModel activeSession)
        {
            List<CompositeOrderItem> allActiveCompositeItems = await CompositeOrderItemModule.GetAllCompositeOrderItemsByTableId(activeSession.ActiveLevelDetail.Id).ConfigureAwait(true);
            if(allActiveCompositeItems == null)
            {
                return false;
            }
            foreach (CompositeOrderItem compositeOrderItem in allActiveCompositeItems)
            {
                if (compositeOrderItem == null)
                {
                    continue;
                }

                await CompositeOrderItemModule.DeleteCompositeOrderItem(compositeOrderItem).ConfigureAwait(true);
            }
            activeSession.ShoppingCart?.Clear();
            return true;
        }

        /// <summary>
        /// When the cart is null, everything for the active table is removed and false is returned;
        /// a null item also gives false. Otherwise the record is deleted and true is returned
        /// whatever the delete or the cart removal did.
        /// </summary>
        public static async Task<bool> RemoveOrderItem(OrderItem toDelete, ActiveSessionModel activeSession, bool nocartremove = false)
        {
            if (activeSession.ShoppingCart == null)
            {
                // cart is null, this should never happen
                await RemoveAllOrderItems(activeSession).ConfigureAwait(true);
                return false;
            }

            // check for null just in case
            if (toDelete == null)
            {
                return false;
            }

            // delete from database 
            await CompositeOrderItemModule.DeleteCompositeOrderItem(MakeNewCompositeOrderItem(toDelete, activeSession)).ConfigureAwait(true);

            // remove from cart 
            // handle removal exceptions because its not that important
            try
            {
                if (!nocartremove)
                {
                    // If no cart item has the same Id, IndexOf(null) gives -1 and RemoveAt throws
                    // ArgumentOutOfRangeException, which the empty catch swallows; nocartremove
                    // skips this step entirely.
                    activeSession.ShoppingCart.RemoveAt(activeSession.ShoppingCart.IndexOf(activeSession.ShoppingCart.FirstOrDefault(x => x.Id == toDelete.Id)));
                }
            }
            catch (Exception)
            {

            }

            // always return true
            return true;
        }

        /// <summary>
        /// update all items for current customer in database
        /// </summary>
        /// <param name="activeSession"></param>
        public static void SetCustomerInfoToDb(ActiveSessionModel activeSession)
        {
            // read customer
            Customer customerInfoLocal = activeSession.ActiveCustomer;

            // abort if customer is not set
            if (customerInfoLocal.CustomerNumber == null)
            {
                return;
            }

            // get id for table
            int tableId = 0;
            // A missing ActiveLevelDetail leaves tableId at 0 and ends the call. Otherwise the
            // update runs through Task.Run and Wait, which blocks this thread until it finishes
            // and wraps any failure in an AggregateException.
            LevelDetail level = activeSession.ActiveLevelDetail;
            if (level != null)
                tableId = level.Id;

            // terminate on zero id
            if (tableId == 0)
                return;

            // make the change
            Task.Run(() => CompositeOrderItemModule.SetCustomersInfoToCompositeOrderItemsByTableId(tableId, customerInfoLocal)).Wait();
        }
    }
}
