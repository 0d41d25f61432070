/*
 * The database is probed by asking one module after another for the row count of its table, and a
 * count equal to Constants.NoFindIndex is treated as failure. CheckDatabase stops at the first
 * failing count, so later tables are not queried. Any exception, including one from an unreachable
 * server, also yields false. CheckSystemEnvironment runs that check synchronously by blocking on
 * its Result.
 */
using System;
using System.Threading.Tasks;
using IxnoNo;

namespace LorsaLio.Module
{

    /// <summary>
    /// This module can be used to check the functionality and the installation of the BlitzKasse application
    /// If you've encountered problems, any tool from this module could be useful
    /// </summary>
    public static class CheckModule
    {


        /// <summary>
        /// Calls all checks you can
        /// </summary>
        public static bool CheckSystemEnvironment()
        {
            // Blocks the calling thread until CheckDatabase finishes. Because CheckDatabase
            // catches every exception inside its body, the task ends with true or false.
            return CheckDatabase().Result;
        }

        /// <summary>
        /// Sixteen counts are taken in a fixed order, from areas through z part payments. The count
        /// values are not otherwise inspected; only equality with Constants.NoFindIndex fails the
        /// check.
        /// </summary>
        public static async Task<bool> CheckDatabase()
        {
            try
            {
                int areasCount = await AreasModule.GetAreasCount();
                if (areasCount == Constants.NoFindIndex)
                {
                    return false;
                }

                int additionCount = await ProductAdditionModule.GetProductAdditionsCount();
                if (additionCount == Constants.NoFindIndex)
                {
                    return false;
                }

                int categoriesCount = await CategoriesModule.GetCategoriesCount();
                if (categoriesCount == Constants.NoFindIndex)
                {
                    return false;
                }

                int parameterCount = await SettingsParameterModule.GetSettingsParameterCount();
                if (parameterCount == Constants.NoFindIndex)
                {
                    return false;
                }

                int happyHourCount = await HappyHoursModule.GetHappyHoursCount();
                if (happyHourCount == Constants.NoFindIndex)
                {
                    return false;
                }

                int levelDetailCount = await LevelsDetailModule.GetLevelDetailsCount();
                if (levelDetailCount == Constants.NoFindIndex)
                {
                    return false;
                }

                int levelCount = await LevelsModule.GetLevelsCount();
                if (levelCount == Constants.NoFindIndex)
                {
                    return false;
                }

                int printerDriverCount = await PrinterDriversModule.GetPrinterDriverCount();
                if (printerDriverCount == Constants.NoFindIndex)
                {
                    return false;
                }

                int printerCategoryCount = await PrintersInCategoryModule.GetPrintersInCategoryCount();
                if (printerCategoryCount == Constants.NoFindIndex)
                {
                    return false;
                }

                int productCount = await ProductsModule.GetProductsCount();
                if (productCount == Constants.NoFindIndex)
                {
                    return false;
                }

                int productSupplementCount = await ProductSupplementModule.GetProductSupplementsCount();
                if (productSupplementCount == Constants.NoFindIndex)
                {
                    return false;
                }

                int taxesCount = await TaxesModule.GetTaxesCount();
                if (taxesCount == Constants.NoFindIndex)
                {
                    return false;
                }

                int compositeOrderItemsCount = await CompositeOrderItemModule.GetCompositeOrderItemsCount();
                if (compositeOrderItemsCount == Constants.NoFindIndex)
                {
                    return false;
                }

                // Paid orders and sold products are both counted through PaymentModule.
                int paidOrdersCount = await PaymentModule.GetPaidOrdersCount();
                if (paidOrdersCount == Constants.NoFindIndex)
                {
                    return false;
                }

                int soldProductsCount = await PaymentModule.GetSoldProductsCount();
                if (soldProductsCount == Constants.NoFindIndex)
                {
                    return false;
                }

                int zPartPaymentsCount = await ReportsModule.GetZPartPaymentsCount();
                if (zPartPaymentsCount == Constants.NoFindIndex)
                {
                    return false;
                }
            }
            catch (Exception)
            {
                //THIS WILL OCCUR IF THE DATABASE IS NOT EVEN REACHABLE
                return false;
            }


            // Reached only when all sixteen counts have passed.
            return true;
        }
    }
}
