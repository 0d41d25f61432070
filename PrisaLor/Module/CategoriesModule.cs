/*
 * Serves HTTP routes that list, save and delete categories, keeping the in-memory lists on
 * SessionDispatcher.SharedSession in step with the persistence calls made through the LorsaLio
 * modules. The save routes update or create a category, link it to a printer and write a log
 * entry. The delete routes remove the category's products before the category itself. Each
 * "Single" route answers with the whole cached category list, while its counterpart answers with a
 * one-element InventoryModel array. The shared lists are changed only after the matching
 * persistence call reports success.
 */
using PrisaLor.Model;
using LorsaLio.Module;
using IxnoNo;
using Nancy;
using Nancy.ModelBinding;
using System.Linq;
using System.Threading.Tasks;

namespace PrisaLor.Module
{
    public sealed class CategoriesModule : NancyModule
    {
        /// <summary>
        /// Builds the list from the cached categories followed by one placeholder named "Alle" with
        /// Id 0 for each area, taking that area's mode; for example 3 categories and 2 areas give 5
        /// entries, the last two being placeholders.
        /// </summary>
        private async static Task<Category[]> GetPreppedCategoriesAsync()
        {
            // A fresh list is filled so the placeholders never enter the shared Categories cache.
            var result = new System.Collections.Generic.List<Category>();
            result.AddRange(SessionDispatcher.SharedSession.Categories);
            foreach (Area current in SessionDispatcher.SharedSession.Areas)
            {
                result.Add(new Category
                {
                    Name = "Alle",
                    Id = 0,
                    Color = "#FFFFF",
                    Mode = current.AreaMode
                });
            }
            return result.ToArray();
        }

        public CategoriesModule()
        {
            Get("/GetPreppedCategories", async _ =>
            {
                var result = await GetPreppedCategoriesAsync().ConfigureAwait(false);

                return Response.AsJson(result);
            });
            // Serializes the live cached list, without the per-area placeholders.
            Get("/GetCategories", _ => Response.AsJson(SessionDispatcher.SharedSession.Categories));
            Post("/SaveCategorySingle", async (param) =>
            {
                var category = this.Bind<Category>();

                // A nonzero Id is treated as an update of an existing category; Id 0 means a new
                // one.
                if (category.Id != 0)
                {
                    if (await LorsaLio.Module.CategoriesModule.SaveCategory(category).ConfigureAwait(false))
                    {
                        // Swaps the cached entry at the position of the first category with the
                        // same Id; First throws if the cache holds no such Id.
                        SessionDispatcher.SharedSession.Categories[SessionDispatcher.SharedSession.Categories.IndexOf(SessionDispatcher.SharedSession.Categories.First((Category x) => x.Id == category.Id))] = category;
                    }
                }
                else
                {
                    if (await LorsaLio.Module.CategoriesModule.SaveCategory(category).ConfigureAwait(false))
                    {
                        // The stored record is read back so that the steps below use the Id
                        // assigned on creation rather than the bound 0.
                        var createdCategory = await LorsaLio.Module.CategoriesModule.GetLastCreatedCategory().ConfigureAwait(false);
                        SessionDispatcher.SharedSession.Categories.Add(createdCategory);
                        // The posted printer choice is carried onto the created object, so the
                        // printer link below still uses it.
                        createdCategory.PrinterId = category.PrinterId;
                        category = createdCategory;
                    }
                }

                // A PrinterId of 0 falls back to the Id of the first entry returned by
                // GetAllPrinterDrivers, which must return at least one driver.
                if (category.PrinterId == 0)
                {
                    category.PrinterId = (await LorsaLio.Module.PrinterDriversModule.GetAllPrinterDrivers().ConfigureAwait(false))[0].Id;
                }
                // The link record is written whether or not the save above reported success, using
                // the category Id as it stands after any replacement.
                await LorsaLio.Module.PrintersInCategoryModule.SavePrintersInCategory(new PrintersInCategory
                {
                    Id = 0,
                    CategoryId = category.Id,
                    PrinterId = category.PrinterId
                }).ConfigureAwait(false);

                // This reads Id after the replacement above, so a successfully created category
                // has a nonzero Id and takes the else branch; Id is still 0 here only when the
                // create save failed.
                if (category.Id == 0)
                {
                    LorsaLio.Module.LogModule.SaveLog(new LogEntry
                    {
                        Comment = "OFFICE_CATEGORIES",
                        EntryType = "110",
                        OriginalValue = category.Id.ToString(),
                        ChangedValue = category.ToString()
                    });
                }
                else
                {
                    LorsaLio.Module.LogModule.SaveLog(new LogEntry
                    {
                        Comment = "OFFICE_CATEGORIES",
                        EntryType = "120",
                        OriginalValue = category.Id.ToString(),
                        ChangedValue = category.ToString()
                    });
                }
                // Returns the whole cached list so the caller sees the result of the save.
                return Response.AsJson(SessionDispatcher.SharedSession.Categories);
            });
            // Same steps as SaveCategorySingle, except for what it returns on the update path and
            // at the end.
            Post("/SaveCategory", async _ =>
            {
                var category = this.Bind<Category>();

                if (category.Id != 0)
                {
                    if (await LorsaLio.Module.CategoriesModule.SaveCategory(category).ConfigureAwait(false))
                    {
                        SessionDispatcher.SharedSession.Categories[SessionDispatcher.SharedSession.Categories.IndexOf(SessionDispatcher.SharedSession.Categories.First((Category x) => x.Id == category.Id))] = category;
                    }
                    // The update path returns here, so the printer link and log entry below are
                    // only written for new categories.
                    return new InventoryModel[]
                    {
                        new InventoryModel()
                    };
                }
                else
                {
                    if (await LorsaLio.Module.CategoriesModule.SaveCategory(category).ConfigureAwait(false))
                    {
                        var createdCategory = await LorsaLio.Module.CategoriesModule.GetLastCreatedCategory().ConfigureAwait(false);
                        SessionDispatcher.SharedSession.Categories.Add(createdCategory);
                        createdCategory.PrinterId = category.PrinterId;
                        category = createdCategory;
                    }
                }
                if (category.PrinterId == 0)
                {
                    category.PrinterId = (await LorsaLio.Module.PrinterDriversModule.GetAllPrinterDrivers().ConfigureAwait(false))[0].Id;
                }
                await LorsaLio.Module.PrintersInCategoryModule.SavePrintersInCategory(new PrintersInCategory
                {
                    Id = 0,
                    CategoryId = category.Id,
                    PrinterId = category.PrinterId
                }).ConfigureAwait(false);
                if (category.Id == 0)
                {
                    LorsaLio.Module.LogModule.SaveLog(new LogEntry
                    {
                        Comment = "OFFICE_CATEGORIES",
                        EntryType = "110",
                        OriginalValue = category.Id.ToString(),
                        ChangedValue = category.ToString()
                    });
                }
                else
                {
                    LorsaLio.Module.LogModule.SaveLog(new LogEntry
                    {
                        Comment = "OFFICE_CATEGORIES",
                        EntryType = "120",
                        OriginalValue = category.Id.ToString(),
                        ChangedValue = category.ToString()
                    });
                }
                return new InventoryModel[]
                {
                    new InventoryModel()
                };
            });
            // Products are deleted before the category; each cache list is pruned only if its own
            // delete call succeeds, and the log entry is written in every case.
            Post("/DeleteCategory", async _ =>
            {
                var category = this.Bind<Category>();

                if (await LorsaLio.Module.ProductsModule.DeleteProductsByCategoryId(category.Id).ConfigureAwait(false))
                {
                    // Replaces the cached product list with a filtered copy rather than editing it
                    // in place.
                    SessionDispatcher.SharedSession.Products = SessionDispatcher.SharedSession.Products.Where((Product x) => x.CategoryId != category.Id).ToList<Product>();
                }
                if (await LorsaLio.Module.CategoriesModule.DeleteCategory(category).ConfigureAwait(false))
                {
                    // RemoveAll drops every cached entry with this Id, including duplicates.
                    SessionDispatcher.SharedSession.Categories.RemoveAll((Category x) => x.Id == category.Id);
                }
                LorsaLio.Module.LogModule.SaveLog(new LogEntry
                {
                    Comment = "OFFICE_CATEGORIES",
                    EntryType = "130",
                    OriginalValue = category.Id.ToString(),
                    ChangedValue = category.ToString()
                });
                return new InventoryModel[]
                {
                    new InventoryModel()
                };
            });
            // Same steps as DeleteCategory, but the response is the remaining cached category
            // list.
            Post("/DeleteCategorySingle", async _ =>
            {
                var category = this.Bind<Category>();

                if (await LorsaLio.Module.ProductsModule.DeleteProductsByCategoryId(category.Id).ConfigureAwait(false))
                {
                    SessionDispatcher.SharedSession.Products = SessionDispatcher.SharedSession.Products.Where((Product x) => x.CategoryId != category.Id).ToList<Product>();
                }
                if (await LorsaLio.Module.CategoriesModule.DeleteCategory(category).ConfigureAwait(false))
                {
                    SessionDispatcher.SharedSession.Categories.RemoveAll((Category x) => x.Id == category.Id);
                }
                LorsaLio.Module.LogModule.SaveLog(new LogEntry
                {
                    Comment = "OFFICE_CATEGORIES",
                    EntryType = "130",
                    OriginalValue = category.Id.ToString(),
                    ChangedValue = category.ToString()
                });
                return Response.AsJson(SessionDispatcher.SharedSession.Categories);
            });
            Post("/SelectCategoryByMode", _ =>
            {
                // The request body is bound as a single int and compared with each cached
                // category's Mode; the result may be empty.
                var fromJson = this.Bind<int>();
                return Response.AsJson(SessionDispatcher.SharedSession.Categories.Where((Category x) => x.Mode == fromJson).ToArray<Category>());
            });
        }
    }
}
