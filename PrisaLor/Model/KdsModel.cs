/*
 * Builds the data for a kitchen display: order rows, those rows grouped per table, and the list of
 * selectable areas. The constructors block on the static async loaders through .Result and fill
 * the four properties. There are two kinds of source. "Current" rows come from composite order
 * items that are unprocessed and saldo-flagged. "Persistent" rows come from sold products joined
 * to their paid order by receipt number. An areaMode of 0 means no filter. Any other value keeps
 * only rows whose category belongs to that mode. A non-zero limit keeps the first N rows.
 */
using LorsaLio.Module;
using LorsaLio.Utility;
using IxnoNo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace PrisaLor.Model
{
    /// <summary>
    /// Holds one display state; each constructor fills the properties once, and nothing here
    /// refreshes them later.
    /// </summary>
    public class KdsModel
    {
        /// <summary>
        /// Table groups shown on the display, each carrying its own subset of Orders.
        /// </summary>
        public KdsLevelDetail[] LevelDetails { get; set; }
        /// <summary>
        /// Flat order rows, possibly cut to the first kdsLimit entries by a constructor.
        /// </summary>
        public KdsOrder[] Orders { get; set; }
        /// <summary>
        /// All areas with a synthetic "Alle" entry at index 0, whose AreaMode 0 stands for "no area
        /// filter".
        /// </summary>
        public Area[] Areas { get; set; }
        public Area SelectedArea { get; set; }
        /// <summary>
        /// Uses current (unprocessed, saldo) items for every area; a kdsLimit of 0 keeps every row,
        /// otherwise only Orders is shortened, and LevelDetails stays complete.
        /// </summary>
        public KdsModel(int kdsLimit = 0)
        {
            LevelDetails = GetCurrentLevel().Result;
            Orders = GetCurrentOrders().Result;
            var areas = AreasModule.GetAllAreas().Result;
            // The "Alle" entry goes first so that Areas[0] and any AreaMode 0 lookup resolve to
            // it.
            areas.Insert(0, new Area
            {
                AreaId = 0,
                AreaMode = 0,
                AreaName = "Alle"
            });
            Areas = areas.ToArray();
            SelectedArea = Areas[0];
            if (kdsLimit != 0)
            {
                this.Orders = this.Orders.Take(kdsLimit).ToArray();
            }
        }
        /// <summary>
        /// Same as the default constructor but filtered to one areaMode. The trim runs before
        /// SelectedArea is chosen, so a missing area throws only after Orders is already set.
        /// </summary>
        public KdsModel(int areaMode, int kdsLimit = 0)
        {
            LevelDetails = GetCurrentLevel(areaMode).Result;
            Orders = GetCurrentOrders(areaMode).Result;
            var areas = AreasModule.GetAllAreas().Result;
            areas.Insert(0, new Area
            {
                AreaId = 0,
                AreaMode = 0,
                AreaName = "Alle"
            });
            Areas = areas.ToArray();
            if (kdsLimit != 0)
            {
                this.Orders = this.Orders.Take(kdsLimit).ToArray();
            }
            // First throws InvalidOperationException when no area has this AreaMode; with 0 it
            // matches the inserted "Alle" entry.
            SelectedArea = Areas.First(x => x.AreaMode == areaMode);

        }
        /// <summary>
        /// Builds from paid sold products instead of open items. With persistent false it returns
        /// at once and leaves every property null. The fetch size always comes from the session
        /// config KdsLimit.
        /// </summary>
        public KdsModel(bool persistent, int areaMode = -1, int kdsLimit = 0)
        {
            if (!persistent)
            {
                return;
            }
            var areas = AreasModule.GetAllAreas().Result;
            areas.Insert(0, new Area
            {
                AreaId = 0,
                AreaMode = 0,
                AreaName = "Alle"
            });
            Areas = areas.ToArray();
            // Both -1 (the default) and 0 mean every area.
            if (areaMode == -1 || areaMode == 0)
            {
                LevelDetails = GetPersistentLevel(0, SessionDispatcher.SharedSession.CurrentConfig.KdsLimit).Result;
                Orders = GetPersistentOrders(0, SessionDispatcher.SharedSession.CurrentConfig.KdsLimit).Result;
                SelectedArea = Areas[0];
            }
            else if (areaMode != 0 && areaMode != -1)
            {
                LevelDetails = GetPersistentLevel(areaMode, SessionDispatcher.SharedSession.CurrentConfig.KdsLimit).Result;
                Orders = GetPersistentOrders(areaMode, SessionDispatcher.SharedSession.CurrentConfig.KdsLimit).Result;
                SelectedArea = Areas.First(x => x.AreaMode == areaMode);
                if (kdsLimit != 0)
                {
                    this.Orders = this.Orders.Take(kdsLimit).ToArray();
                }
            }
        }
        /// <summary>
        /// Merges both sources, persistent rows first and current rows after them. Both flags must
        /// be true, or every property stays null.
        /// </summary>
        public KdsModel(bool persistent, bool concentrate, int areaMode = -1, int kdsLimit = 0)
        {
            if (!persistent || !concentrate)
            {
                return;
            }
            var areas = AreasModule.GetAllAreas().Result;
            areas.Insert(0, new Area
            {
                AreaId = 0,
                AreaMode = 0,
                AreaName = "Alle"
            });
            Areas = areas.ToArray();
            if (areaMode == -1 || areaMode == 0)
            {
                // The level list is built the same way as the orders: persistent groups come
                // first, then the current table groups.
                var levels = GetPersistentLevel(0, SessionDispatcher.SharedSession.CurrentConfig.KdsLimit).Result.ToList();
                levels.AddRange(GetCurrentLevel(0, SessionDispatcher.SharedSession.CurrentConfig.KdsLimit).Result);
                LevelDetails = levels.ToArray();
                var orders = GetPersistentOrders(0, SessionDispatcher.SharedSession.CurrentConfig.KdsLimit).Result.ToList();
                orders.AddRange(GetCurrentOrders(0, SessionDispatcher.SharedSession.CurrentConfig.KdsLimit).Result);
                Orders = orders.ToArray();
                SelectedArea = Areas[0];
            }
            else if (areaMode != 0 && areaMode != -1)
            {
                var levels = GetPersistentLevel(areaMode, SessionDispatcher.SharedSession.CurrentConfig.KdsLimit).Result.ToList();
                levels.AddRange(GetCurrentLevel(areaMode, SessionDispatcher.SharedSession.CurrentConfig.KdsLimit).Result);
                LevelDetails = levels.ToArray();
                var orders = GetPersistentOrders(areaMode, SessionDispatcher.SharedSession.CurrentConfig.KdsLimit).Result.ToList();
                orders.AddRange(GetCurrentOrders(areaMode, SessionDispatcher.SharedSession.CurrentConfig.KdsLimit).Result);
                Orders = orders.ToArray();
                SelectedArea = Areas.First(x => x.AreaMode == areaMode);
                // As in the persistent constructor, only the area-specific branch trims the merged
                // Orders, so current rows beyond the limit are dropped first.
                if (kdsLimit != 0)
                {
                    this.Orders = this.Orders.Take(kdsLimit).ToArray();
                }
            }
        }

        /// <summary>
        /// Turns sold products into display rows. Each product's receipt number is used to look up
        /// its paid order, which supplies the table id, comment and receipt. A kdsLimit of 0 reads
        /// the not-processed products; any other value reads that many processed ones and then also
        /// cuts the result to kdsLimit.
        /// </summary>
        public static async Task<KdsOrder[]> GetPersistentOrders(int areaMode = 0, int kdsLimit = 0)
        {
            List<KdsOrder> orders = new List<KdsOrder>();
            // Loaded once before the loop so each row's table name is a lookup in memory, not a
            // call per product.
            List<LevelDetail> levelDetails = await LevelsDetailModule.GetAllLevelDetails();

            if (areaMode == 0)
            {
                List<SoldProduct> source;
                if (kdsLimit == 0)
                {
                    source = await PaymentModule.GetAllNotProcessedSoldProducts();
                }
                else
                {
                    source = await PaymentModule.TakeProcessedSoldProducts(kdsLimit);
                }
                // Each product is converted on its own, so one failing product is left out and
                // does not stop the rest.
                foreach (SoldProduct item in source)
                {
                    try
                    {
                        PaidOrders order = await PaymentModule.GetPaidOrdersByBonNumber(item.ReceiptNumber);
                        KdsOrder kdsOrder = new KdsOrder
                        {
                            LevelDetailId = order.LevelDetailId
                        };
                        // item.Date is a millisecond epoch value; only the short time of day is
                        // shown.
                        kdsOrder.OrderDate = DateUtility.FromMillisecondEpoch(default(DateTime), item.Date).ToShortTimeString();
                        kdsOrder.ProductCount = item.Count;
                        kdsOrder.ProductName = item.Name;
                        kdsOrder.ProductPrice = item.Price;
                        kdsOrder.WaiterName = item.UserName;
                        kdsOrder.OrderId = item.Id;
                        kdsOrder.Supplement = item.SupplementName;
                        // Splits the stored addition list on semicolons and drops blank parts.
                        // "Käse;;Speck;" becomes ["Käse", "Speck"].
                        kdsOrder.Additions = item.Additions.Split(';').Where((string x) => !string.IsNullOrWhiteSpace(x)).ToArray();
                        // Every row from this source is marked paid, unlike rows from
                        // GetCurrentOrders.
                        kdsOrder.Paid = true;
                        kdsOrder.Comment = order.Comment;
                        kdsOrder.ReceiptId = order.ReceiptNumber;
                        kdsOrder.Date = item.Date;
                        try
                        {
                            // -125 and -5000 are pseudo table ids given fixed labels;
                            // GetPersistentLevel adds matching synthetic entries so these rows can
                            // still be grouped.
                            if (order.LevelDetailId == -125)
                            {
                                kdsOrder.LevelDetailName = "Theke";
                            }
                            else if (order.LevelDetailId == -5000)
                            {
                                kdsOrder.LevelDetailName = "Terminal";
                            }
                            else
                            {
                                // An id with no matching level detail gets the fallback text
                                // rather than null.
                                kdsOrder.LevelDetailName = levelDetails.FirstOrDefault(x => x.Id == order.LevelDetailId)?.Name ?? "Tischname nicht vorhanden";
                            }
                        }
                        catch (Exception)
                        {
                            kdsOrder.LevelDetailName = "Tischname nicht vorhanden";
                        }
                        orders.Add(kdsOrder);
                    }
                    catch (Exception ex)
                    {
                        // The exception text is built but not stored or shown, so the product is
                        // simply missing from the result.
                        ex.ToString();
                    }
                }
            }
            else if (areaMode != 0)
            {
                // For a specific area, the categories of that mode decide which products are kept.
                List<Category> categories = await CategoriesModule.GetAllCategoriesByMode(areaMode);
                List<SoldProduct> soldProductsByCategory;
                if (kdsLimit == 0)
                {
                    soldProductsByCategory = await PaymentModule.GetAllNotProcessedSoldProducts();
                }
                else
                {
                    soldProductsByCategory = await PaymentModule.TakeProcessedSoldProducts(kdsLimit);
                }
                var soldProducts = new List<SoldProduct>();
                // Products are collected category by category, so the result is ordered by
                // category first and by source order within each category.
                foreach (var category in categories)
                {
                    soldProducts.AddRange(soldProductsByCategory.Where(x => x.CategoryId == category.Id));
                }
                foreach (SoldProduct item in soldProducts)
                {
                    try
                    {
                        PaidOrders order = await PaymentModule.GetPaidOrdersByBonNumber(item.ReceiptNumber);
                        // The name set here is replaced by the labelling block below, which also
                        // handles the pseudo ids.
                        KdsOrder kdsOrder = new KdsOrder
                        {
                            LevelDetailId = order.LevelDetailId,
                            LevelDetailName = levelDetails.FirstOrDefault(x => x.Id == order.LevelDetailId)?.Name
                        };
                        kdsOrder.OrderDate = DateUtility.FromMillisecondEpoch(default(DateTime), item.Date).ToShortTimeString();
                        kdsOrder.ProductCount = item.Count;
                        kdsOrder.ProductName = item.Name;
                        kdsOrder.ProductPrice = item.Price;
                        kdsOrder.WaiterName = item.UserName;
                        kdsOrder.OrderId = item.Id;
                        kdsOrder.Supplement = item.SupplementName;
                        kdsOrder.Additions = item.Additions.Split(';').Where((string x) => !string.IsNullOrWhiteSpace(x)).ToArray();
                        kdsOrder.Comment = order.Comment;
                        kdsOrder.Paid = true;
                        kdsOrder.ReceiptId = order.ReceiptNumber;
                        kdsOrder.Date = item.Date;
                        try
                        {
                            if (order.LevelDetailId == -125)
                            {
                                kdsOrder.LevelDetailName = "Theke";
                            }
                            else if (order.LevelDetailId == -5000)
                            {
                                kdsOrder.LevelDetailName = "Terminal";
                            }
                            else
                            {
                                kdsOrder.LevelDetailName = levelDetails.FirstOrDefault(x => x.Id == order.LevelDetailId)?.Name ?? "Tischname nicht vorhanden";
                            }
                        }
                        catch (Exception)
                        {
                            kdsOrder.LevelDetailName = "Tischname nicht vorhanden";
                        }
                        orders.Add(kdsOrder);
                    }
                    catch (Exception) { }
                }
            }
            // Applies the limit again after conversion, since skipped products and category
            // filtering change the count.
            if (kdsLimit != 0)
            {
                orders = orders.Take(kdsLimit).ToList();
            }
            return orders.ToArray();
        }
        /// <summary>
        /// Builds rows from composite order items that are still unprocessed and flagged IsSaldo.
        /// ReceiptId and Paid are left unset here. Unlike the persistent rows, table id and name
        /// come straight from the item.
        /// </summary>
        public static async Task<KdsOrder[]> GetCurrentOrders(int areaMode = 0, int kdsLimit = 0)
        {
            List<KdsOrder> orders = new List<KdsOrder>();
            if (areaMode == 0)
            {
                orders.AddRange(from x in await CompositeOrderItemModule.GetAllCompositeOrderItems()
                                where x.IsProcessed == 0 && x.IsSaldo == true
                                select new KdsOrder
                                {
                                    LevelDetailId = x.TableId,
                                    LevelDetailName = x.TableName,
                                    OrderDate = DateUtility.FromMillisecondEpoch(default(DateTime), x.Date).ToShortTimeString(),
                                    ProductCount = x.ProductCount,
                                    ProductName = x.ProductName,
                                    ProductPrice = x.ProductPrice,
                                    WaiterName = x.UserName,
                                    OrderId = x.Id,
                                    Supplement = x.ProductSupplementName,
                                    Additions = x.ProductAdditionsList.Select(addition => addition.Name + " " + addition.Price).ToArray(),
                                    Comment = x.Comment
                                });
            }
            else
            {
                // All matching items are loaded first and then filtered by category. This mirrors
                // the persistent path, so rows are ordered by category.
                List<Category> categories = await CategoriesModule.GetAllCategoriesByMode(areaMode);
                List<CompositeOrderItem> items = (from x in await CompositeOrderItemModule.GetAllCompositeOrderItems()
                                                  where x.IsSaldo == true &&
                                                  x.IsProcessed == 0
                                                  select x).ToList();
                List<CompositeOrderItem> appliedItems = new List<CompositeOrderItem>();
                foreach(var category in categories)
                {
                    appliedItems.AddRange(items.Where(x => x.CategoryId == category.Id));
                }
                foreach (var x in appliedItems)
                {
                    orders.Add(new KdsOrder
                    {
                        LevelDetailId = x.TableId,
                        LevelDetailName = x.TableName,
                        OrderDate = DateUtility.FromMillisecondEpoch(default(DateTime), x.Date).ToShortTimeString(),
                        ProductCount = x.ProductCount,
                        ProductName = x.ProductName,
                        ProductPrice = x.ProductPrice,
                        WaiterName = x.UserName,
                        OrderId = x.Id,
                        Supplement = x.ProductSupplementName,
                        Additions = x.ProductAdditionsList.Select(addition => addition.Name + " " + addition.Price).ToArray(),
                        Comment = x.Comment
                    });
                }
            }
            // A kdsLimit of 0 returns every row; otherwise the first kdsLimit rows in the order
            // built above.
            if (kdsLimit != 0)
            {
                orders = orders.Take(kdsLimit).ToList();
            }
            return orders.ToArray();
        }

        /// <summary>
        /// Groups persistent rows into one entry per table and receipt, so two receipts at the same
        /// table become two entries. Rows are fetched with the session config KdsLimit.
        /// </summary>
        public static async Task<KdsLevelDetail[]> GetPersistentLevel(int areaMode = 0, int kdsLimit = 0)
        {
            List<KdsLevelDetail> kdsLevelDetails = new List<KdsLevelDetail>();
            if (kdsLimit == 0)
            {
                _ = await PaymentModule.GetAllNotProcessedSoldProducts();
            }
            else
            {
                _ = await PaymentModule.TakeProcessedSoldProducts(kdsLimit);
            }
            _ = await LevelsDetailModule.GetAllLevelDetails();
            List<Level> levels = await LevelsModule.GetAllLevels();
            // Synthetic levels for the pseudo ids -5000 and -125, so their rows get a level name
            // instead of failing the lookup.
            levels.AddRange(new Level[2]
            {
                new Level
                {
                    Id = -5000,
                    Name = "Terminal",
                    Description = "Terminal"
                },
                new Level
                {
                    Id = -125,
                    Name = "Theke",
                    Description = "Theke"
                }
            });
            List<LevelDetail> levelDetails = await LevelsDetailModule.GetAllLevelDetails();
            // Matching synthetic level details whose LevelId points at the synthetic levels above,
            // closing the chain from pseudo id to level.
            levelDetails.AddRange(new LevelDetail[2]
            {
                new LevelDetail
                {
                    Id = -5000,
                    Name = "Terminal",
                    Description = "Terminal",
                    LevelId = -5000
                },
                new LevelDetail
                {
                    Id = -125,
                    Name = "Theke",
                    Description = "Theke",
                    LevelId = -125
                }
            });
            List<KdsOrder> orders = (await GetPersistentOrders(areaMode, SessionDispatcher.SharedSession.CurrentConfig.KdsLimit)).ToList();
            // The group key includes ReceiptId. For example, table 7 with receipts 12 and 15
            // yields two entries, each holding only its own receipt's rows.
            foreach (var group in (from item in orders
                                    group item by new
                                    {
                                        LevelDetailId = item.LevelDetailId,
                                        LevelDetailName = item.LevelDetailName,
                                        ReceiptId = item.ReceiptId
                                    }).Select(relation => new
                                    {
                                        LevelDetailId = relation.Key.LevelDetailId,
                                        LevelDetailName = relation.Key.LevelDetailName,
                                        ReceiptNumber = relation.Key.ReceiptId
                                    }))
            {
                // If the level detail id is unknown, the inner FirstOrDefault yields null and
                // reading LevelId throws. The catch then drops that group without logging.
                try
                {
                    // The ?? fallbacks cover only a found level with a null Name or Description,
                    // not a missing level.
                    kdsLevelDetails.Add(new KdsLevelDetail
                    {
                        LevelDetailName = group.LevelDetailName,
                        LevelName = levels.FirstOrDefault((Level x) => x.Id == levelDetails.FirstOrDefault((LevelDetail y) => y.Id == group.LevelDetailId).LevelId).Name ?? string.Empty,
                        LevelDetailText = levels.FirstOrDefault((Level x) => x.Id == levelDetails.FirstOrDefault((LevelDetail y) => y.Id == group.LevelDetailId).LevelId).Description ?? string.Empty,
                        Orders = orders.Where((KdsOrder x) => x.LevelDetailId == group.LevelDetailId && x.ReceiptId == group.ReceiptNumber).ToArray(),
                        LastOrderDate = DateUtility.FromMillisecondEpoch(default(DateTime), orders.Where((KdsOrder x) => x.LevelDetailId == group.LevelDetailId && x.ReceiptId == group.ReceiptNumber).OrderByDescending((KdsOrder x) => x.Date).First().Date).ToShortTimeString(),
                        LevelDetailId = group.LevelDetailId,
                        ReceiptId = group.ReceiptNumber
                    });
                }
                catch (Exception) { }
            }
            return kdsLevelDetails.ToArray();
        }
        /// <summary>
        /// Groups current rows by table id. Only items that survived GetCurrentOrders' area filter
        /// start a group, and the table's display name is the first name seen in the group.
        /// </summary>
        public static async Task<KdsLevelDetail[]> GetCurrentLevel(int areaMode = 0, int kdsLimit = 0)
        {
            List<KdsLevelDetail> levelDetails = new List<KdsLevelDetail>();
            List<CompositeOrderItem> items = (from x in await CompositeOrderItemModule.GetAllCompositeOrderItems()
                                              where x.IsSaldo == true &&
                                              x.IsProcessed == 0
                                              select x).ToList();
            List<Level> levels = await LevelsModule.GetAllLevels();
            List<LevelDetail> levelDetailsNorm = await LevelsDetailModule.GetAllLevelDetails();

            // Fetched without a limit, so every current row for the area is available to the
            // groups.
            List<KdsOrder> orders = (await GetCurrentOrders(areaMode)).ToList();

            // Keeps only items that became rows, then groups their table names by TableId; one
            // entry is produced per table.
            foreach (var group in items.Where(i => orders.Any(o => o.OrderId == i.Id)).GroupBy(o => o.TableId, o => o.TableName, (key, o) => new { TableName = o, TableId = key })
                .ToList())
            {
                try
                {
                    levelDetails.Add(new KdsLevelDetail
                    {
                        LevelDetailName = group.TableName.First(),
                        LevelName = levels.First(x => x.Id == levelDetailsNorm.First(y => y.Id == group.TableId).LevelId).Name,
                        LevelDetailId = group.TableId,
                        LastOrderDate = DateUtility.FromMillisecondEpoch(default(DateTime), items.Where(x => x.TableId == group.TableId).OrderByDescending(x => x.Date).First().Date).ToShortTimeString(),
                        Orders = orders.Where(x => x.LevelDetailId == group.TableId).ToArray()
                    });
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.ToString());
                }
            }
            return levelDetails.ToArray();
        }
    }
}
