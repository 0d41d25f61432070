/*
 * Turns products into order items for the active session and stores or removes them as composite
 * order items through CompositeOrderItemModule. The product-based builders work on a shallow
 * clone, check stock against the cart in some cases, scale a positive price by the active level's
 * percentage deviation, attach an id name from GenerateOrderItemIdName and look up the category
 * mode. MakeNewCompositeOrderItem is the shared conversion for the save and remove paths,
 * defaulting to the session's active table and customer. Removal deletes from the database first
 * and then from ActiveSessionModel.ShoppingCart, which the builders also read for stock and index
 * values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GarnoFen.Converter;
using GarnoFen.Utility;
using IxnoNo;

namespace GarnoFen.Module
{
    public static class OrderItemsModule
    {
        /// <summary>
        /// Returns true as soon as one non-null item is flagged IsSaldo; a null or empty list
        /// yields false.
        /// </summary>
        public static bool ContainsBalancedOrderItems(List<CompositeOrderItem> orderItems)
        {
            if (orderItems == null || orderItems.Count == 0)
                return false;

            var hasBalanceOrder = false;
            for (var i = 0; i < orderItems.Count; i++)
            {
                if (orderItems[i] != null && orderItems[i].IsSaldo)
                {
                    hasBalanceOrder = true;
                    break;
                }
            }

            return hasBalanceOrder;
        }

        /// <summary>
        /// Sums every item in activeOrders, not only those of this product: with ProductConsisted
        /// 5, cart counts 2 and 2 and count 1, 5 &gt;= 5 passes, while count 2 gives 6 and fails.
        /// Only the bool is returned.
        /// </summary>
        public static bool CheckAndShowMessagesProductConsisted(Product product, IEnumerable<CompositeOrderItem> activeOrders, int count)
        {
            var countOfCurrentOrder = activeOrders.Sum(x => x.ProductCount) + count;
            return product.ProductConsisted >= countOfCurrentOrder;
        }

        public static async Task<OrderItem> AddOrderItemToList(Product product, ActiveSessionModel activeSession, string supplement = "",
            int count = 1, bool saldo = false)
        {
            //work on a clone, do not change original product
            var newProduct = product.ShallowClone();
            if (newProduct == null)
                return null;

            if (!CheckAndShowMessagesProductConsisted(newProduct, activeSession.ShoppingCart, count))
                return null;

            var activeUser = activeSession.ActiveUser;
            // A negative price is refused only when a user is active and their settings flag at
            // Constants.UserSettingsArrayDiscountIndex is false; with no active user it passes.
            if (newProduct.Price < 0 && activeUser != null && !activeUser.Settings[Constants.UserSettingsArrayDiscountIndex])
                return null;

            var activeLevel = activeSession.ActiveLevel;
            //adjust price
            if (newProduct.Price > 0 && activeLevel.PriceDeviation != 0)
            {
                // The deviation is a percentage of the price: 10 with deviation 20 becomes 12, and
                // with -10 becomes 9. Only positive prices are scaled.
                float newPrice = newProduct.Price + (newProduct.Price*activeLevel.PriceDeviation)/100;
                newProduct.Price = newPrice;
            }

            var newOrderItem = ProductOrderItemConverter.ConvertProductToOrderItem(newProduct);
            // The cart size feeds both the timestamp offset and the index of the id name;
            // ActiveUser and ActiveLevelDetail are dereferenced here, so both must be set.
            newOrderItem.OrderIdName = GenerateOrderItemIdName(activeSession.ShoppingCart.Count,
                activeSession.ActiveUser.Name,
                activeSession.ActiveLevelDetail.Id);
            //Kategorie einlesen
            if (product.CategoryId > 0)
            {
                // Returns null when the session holds no category list; the category itself is
                // then looked up in a fresh CategoriesModule fetch, and an unknown id leaves
                // CategoryMode as the converter set it.
                if (activeSession.AllCategories == null)
                    return null;
                var category = (await CategoriesModule.GetAllCategories()).FirstOrDefault(x => x.Id == product.CategoryId);
                if (category != null)
                    newOrderItem.CategoryMode = category.Mode;
            }
            newOrderItem.ProductCount = count;
            newOrderItem.CategoryId = newProduct.CategoryId;
            newOrderItem.StaticTax = newProduct.StaticTax;
            newOrderItem.IsSaldo = saldo;
            // ProductId is taken from the original product, while price and the other copied
            // fields come from the adjusted clone.
            newOrderItem.ProductId = product.Id;
            newOrderItem.ProductSupplementName = supplement;
            return newOrderItem;
        }

        public static async Task<CompositeOrderItem> AddOrderToListAsync(Product product, ActiveSessionModel activeSession, string supplement = "",
            int count = 1, bool saldo = false)
        {
            // Unlike AddOrderItemToList, this variant does no stock or discount-permission check
            // and turns a null product into a null result.
            product = product?.ShallowClone();
            if (product == null)
                return null;

            var activeUser = activeSession.ActiveUser;
            var activeLevel = activeSession.ActiveLevel;
            //adjust price
            if (product.Price > 0 && activeLevel.PriceDeviation != 0)
            {
                float newPrice = product.Price + (product.Price*activeLevel.PriceDeviation)/100;
                product.Price = newPrice;
            }

            var newOrderItem = ProductOrderItemConverter.ToCompositeOrderItem(product, activeSession);
            newOrderItem.OrderIdName = GenerateOrderItemIdName(activeSession.ShoppingCart.Count,
                activeSession.ActiveUser.Name,
                activeSession.ActiveLevelDetail.Id);
            //Kategorie einlesen
            if (product.CategoryId > 0)
            {
                if (activeSession.AllCategories == null)
                    return null;
                var category = (await CategoriesModule.GetAllCategories()).FirstOrDefault(x => x.Id == product.CategoryId);
                if (category != null)
                    newOrderItem.CategoryMode = category.Mode;
            }
            newOrderItem.ProductCount = count;
            newOrderItem.CategoryId = product.CategoryId;
            newOrderItem.StaticTax = product.StaticTax;
            newOrderItem.IsSaldo = saldo;
            newOrderItem.ProductId = product.Id;
            newOrderItem.ProductSupplementName = supplement;
            newOrderItem.UserId = activeSession.ActiveUser.Id;
            newOrderItem.UserName = activeSession.ActiveUser.Name;
            // A positive price below HappyHourPrice is raised to it: price 3 with HappyHourPrice 4
            // becomes 4, while a HappyHourPrice at or below the price changes nothing.
            if(newOrderItem.ProductPrice < product.HappyHourPrice && newOrderItem.ProductPrice > 0)
                newOrderItem.ProductPrice = product.HappyHourPrice;
            return newOrderItem;
        }

        /// <summary>
        /// Extension that returns a new item rather than altering toRenew; Id is reset to 0 and
        /// OrderIdName and ItemIdName get a fresh name built from index.
        /// </summary>
        public static CompositeOrderItem RegenerateOrderItemId(this CompositeOrderItem toRenew, ActiveSessionModel activeSession, int index = 1)
        {
            if (toRenew == null)
                return null;
            var copy = MakeCompositeCopy(toRenew);
            copy.Id = 0;
            copy.OrderIdName = GenerateOrderItemIdName(index,
                            activeSession.ActiveUser.Name,
                            activeSession.ActiveLevelDetail.Id);
            copy.ItemIdName = copy.OrderIdName;
            copy.ProductCount = 1;
            return copy;
        }

        public static CompositeOrderItem MakeCompositeCopy(CompositeOrderItem toCopy)
        {
            // Fields are copied one by one, except ProductCount, forced to 1, and Date, set to now
            // in epoch milliseconds; Id and ItemIdName are not copied and keep their defaults.
            var copy = new CompositeOrderItem
            {
                CustomerDiscount = toCopy.CustomerDiscount,
                ProductCount = 1,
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
                ServerReadSuccessful = toCopy.ServerReadSuccessful,
                Comment = toCopy.Comment,
                Plu = toCopy.Plu,
                CategoryId = toCopy.CategoryId,
                CategoryMode = toCopy.CategoryMode,
                CourseNumber = toCopy.CourseNumber,
                IsProcessed = toCopy.IsProcessed,
                IsSaldo = toCopy.IsSaldo,
                PlaceNumber = toCopy.PlaceNumber,
                ProductDiscount = toCopy.ProductDiscount,
                ProductId = toCopy.ProductId,
                ProductName = toCopy.ProductName,
                ProductPrice = toCopy.ProductPrice,
                ProductTax = toCopy.ProductTax,
                StaticTax = toCopy.StaticTax,
                IsHappyHour = toCopy.IsHappyHour,
                MaxProductDiscount = toCopy.MaxProductDiscount,
                ProductSupplementName = toCopy.ProductSupplementName,
                OrderIdName = toCopy.OrderIdName,
                ProductAdditionsList = toCopy.ProductAdditionsList,
            };
            return copy;
        }

        public static OrderItem AddWebOrderItemToList(Product product, string userName, int detailId, int cartCount, string supplement = "",
            int count = 1, int priceDeviation = 0, bool saldo = false)
        {
            //work on a clone, do not change original product
            var newProduct = product.ShallowClone();
            if (newProduct == null)
                return null;

            // Checks one unit against an empty cart, so it only requires a ProductConsisted of at
            // least 1, whatever count is.
            if (!CheckAndShowMessagesProductConsisted(newProduct, new List<CompositeOrderItem>(), 1))
                return null;

            #region Preisableitung berücksichtigen
            //adjust price

            if (newProduct.Price > 0 && priceDeviation != 0)
            {
                float newPrice = newProduct.Price + (newProduct.Price*priceDeviation)/100;
                newProduct.Price = newPrice;
            }

            #endregion

            var newOrderItem = ProductOrderItemConverter.ConvertProductToOrderItem(newProduct);
            // The caller supplies what the session would otherwise provide: cart size, user name
            // and table id.
            newOrderItem.OrderIdName = GenerateOrderItemIdName(cartCount, userName,
                detailId);
            newOrderItem.ProductCount = count;
            newOrderItem.CategoryId = newProduct.CategoryId;
            newOrderItem.StaticTax = newProduct.StaticTax;
            newOrderItem.IsSaldo = saldo;
            newOrderItem.ProductId = product.Id;
            newOrderItem.ProductSupplementName = supplement;
            return newOrderItem;
        }

        public static async Task<OrderItem> AddOrderItemToList(OrderItem transferOrderItem, ActiveSessionModel activeSession,
            LevelDetail transferDetail)
        {
            // Transfer to another table: the stored item is deleted while the session cart is left
            // alone, then saved again with transferDetail as its table. An exception from either
            // step is swallowed and reported as null.
            try
            {
                await RemoveOrderItem(transferOrderItem, activeSession, true).ConfigureAwait(false);
                await SaveOrderItem(transferOrderItem, activeSession, transferDetail).ConfigureAwait(false);
                return transferOrderItem;
            }
            catch (Exception)
            {
            }
            return null;
        }

        public static async Task<long> SaveOrderItems(List<OrderItem> toSave, ActiveSessionModel activeSession)
        {
            var whatToSave = new List<CompositeOrderItem>();
            foreach (var item in toSave)
            {
                // Each item becomes a composite on the session's active table; a null item adds a
                // null entry to the list.
                whatToSave.Add(MakeNewCompositeOrderItem(item, activeSession));
            }

            var success = await CompositeOrderItemModule.SaveCompositeOrderItems(whatToSave).ConfigureAwait(false);
            return success;
        }

        public static async Task<long> SaveOrderItems(List<CompositeOrderItem> toSave)
        {
            var success = await CompositeOrderItemModule.SaveCompositeOrderItems(toSave).ConfigureAwait(false);
            return success;
        }

        public static async Task<long> SaveOrderItem(OrderItem orderItem, ActiveSessionModel activeSession, LevelDetail transferDetail = null)
        {
            var whatToSave = MakeNewCompositeOrderItem(orderItem, activeSession, transferDetail);
            // A null order item is reported as 0 without touching the database.
            if (whatToSave == null)
                return 0;
            var success = await CompositeOrderItemModule.SaveCompositeOrderItem(whatToSave).ConfigureAwait(false);
            return success;
        }

        public static CompositeOrderItem MakeNewCompositeOrderItem(OrderItem orderItem, ActiveSessionModel activeSession,
            LevelDetail selectedTable = null)
        {
            if (orderItem == null)
                return null;
            // Without an explicit table the active level detail is used, which is how transfers
            // pass their target table.
            if (selectedTable == null)
                selectedTable = activeSession.ActiveLevelDetail;

            var activeUser = activeSession.ActiveUser;

            var newItem = ProductOrderItemConverter.ConvertOrderItemToCompositeOrderItem(orderItem, selectedTable, activeUser, activeSession.ActiveCustomer);
            return newItem;
        }



        public static string GenerateOrderItemIdName(int listSize, string userName, int levelDetailId)
        {
            var detailId = levelDetailId;
            // Example: user "u1", detail 7 and listSize 3 at epoch T ms give "u1_7_(T+3)_3".
            // Adding listSize to the timestamp keeps names apart when several are built in the
            // same millisecond with different sizes; -1 yields index 1 and T-1.
            var index = listSize == -1 ? 1 : listSize;
            return userName + "_" + detailId + "_" + (DateUtility.ToMillisecondEpoch(DateTime.Now) + listSize) + "_" + index;
        }

        public static async Task<bool> RemoveAllOrderItems(ActiveSessionModel activeSession)
        {
            // Returns false only when the fetch gives null, and then the cart is left as it is;
            // otherwise every stored item of the active table is deleted and the cart cleared.
            var allItems = await CompositeOrderItemModule.GetAllCompositeOrderItemsByTableId(activeSession.ActiveLevelDetail.Id).ConfigureAwait(false);
            if (allItems == null)
                return false;

            foreach (var item in allItems)
            {
                //no server message because we delete the whole table
                if (item != null)
                    await CompositeOrderItemModule.DeleteCompositeOrderItem(item).ConfigureAwait(false);
            }
            activeSession.ShoppingCart?.Clear();
            return true;
        }

        public static async Task<bool> RemoveOrderItem(OrderItem toDelete, ActiveSessionModel activeSession,
            bool nocartremove = false)
        {
            // With no cart, the whole active table is cleared from the database and false is
            // returned, whatever toDelete is.
            if (activeSession.ShoppingCart == null)
            {
                await RemoveAllOrderItems(activeSession);
                return false;
            }
            if (toDelete == null)
                return false;
            // The database row goes first, through a composite rebuilt from the item on the active
            // table.
            await CompositeOrderItemModule.DeleteCompositeOrderItem(MakeNewCompositeOrderItem(toDelete, activeSession)).ConfigureAwait(false);
            try
            {
                if (!nocartremove)
                {
                    // Removes the first cart entry with the same Id; when none matches,
                    // IndexOf(null) is -1 and RemoveAt throws, which the catch absorbs, so the
                    // method still returns true.
                    activeSession.ShoppingCart.RemoveAt(activeSession.ShoppingCart.IndexOf(activeSession.ShoppingCart.FirstOrDefault(x => x.Id == toDelete.Id)));
                }
            }
            catch (Exception)
            {
            }
            return true;
        }

        public static void SetCustomerInfoToDb(ActiveSessionModel activeSession)
        {
            //Bons bei kunden anlegen
            var customer = activeSession.ActiveCustomer;
            // Nothing is written when the customer has no number, or when there is no active table
            // or its id is 0.
            if (customer.CustomerNumber == null)
                return;

            var tableId = 0;
            var detail = activeSession.ActiveLevelDetail;
            if (detail != null)
                tableId = detail.Id;
            if (tableId == 0)
                return;
            // Runs the update on the thread pool and blocks the caller until it finishes.
            Task.Run(() => CompositeOrderItemModule.SetCustomersInfoToCompositeOrderItemsByTableId(tableId, customer)).Wait();
        }
    }
}
