/*
 * Stores and looks up printer-driver records through PrinterDriversDbAdapter, creating a new
 * adapter on Constants.MySqlConnection for every call. Saving chooses between insert and update by
 * first looking the driver up by Id. Names are pulled out of the full list into a plain array.
 * Write and delete results count as success when the adapter returns a value above 0.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using LorsaLio.Data.DbAdapter;
using LorsaLio.Utility;
using IxnoNo;

namespace LorsaLio.Module
{
    public static class PrinterDriversModule
    {
        /// <summary>
        /// Lookup by Id decides the write: a null result means insert, otherwise update, each on
        /// its own new adapter; printerDriver must not be null, and true means the chosen call
        /// returned above 0.
        /// </summary>
        public static async Task<bool> SavePrinterDriver(PrinterDriver printerDriver)
        {
            return
                (await
                    (await
                        new PrinterDriversDbAdapter(Constants.MySqlConnection).GetPrinterDriverById(printerDriver.Id) == null
                        ? new PrinterDriversDbAdapter(Constants.MySqlConnection).InsertPrinterDriver(printerDriver)
                        : new PrinterDriversDbAdapter(Constants.MySqlConnection).UpdatePrinterDriver(printerDriver))) >
                0;
        }

        public static async Task<bool> DeletePrinterDriver(PrinterDriver printerDriver)
        {
            return
                await
                    new PrinterDriversDbAdapter(Constants.MySqlConnection).DeletePrinterDriver(printerDriver) > 0;
        }

        /// <summary>
        /// True only when at least one row was removed, so an empty table gives false.
        /// </summary>
        public static async Task<bool> DeleteAllPrinterDrivers()
        {
            return
                await
                    new PrinterDriversDbAdapter(Constants.MySqlConnection).DeleteAllPrinterDrivers() > 0;
        }

        public static async Task<List<PrinterDriver>> GetAllPrinterDrivers()
        {
            return
                await
                    new PrinterDriversDbAdapter(Constants.MySqlConnection).GetAllPrinterDrivers();
        }

        public static async Task<string[]> GetAllPrinterDriverNamesArray()
        {
            return GetPrinterDriverNamesArrayFromPrinterDrivers(await GetAllPrinterDrivers());
        }

        /// <summary>
        /// Returns one slot per list entry in the same order, leaving null for null drivers, e.g.
        /// [Laser, null] gives ["Laser", null]; a null list gives an empty array.
        /// </summary>
        public static string[] GetPrinterDriverNamesArrayFromPrinterDrivers(List<PrinterDriver> printerDriverList)
        {
            var listCount = 0;
            if (printerDriverList != null)
            {
                listCount = printerDriverList.Count;
            }
            var result = new string[listCount];
            for (var i = 0; i < listCount; i++)
            {
                var printerDriver = printerDriverList?[i];
                if (printerDriver != null)
                {
                    result[i] = printerDriver.Name;
                }
            }

            return result;
        }

        public static async Task<PrinterDriver> GetPrinterDriverById(int printerDriverId)
        {
            return
                await
                    new PrinterDriversDbAdapter(Constants.MySqlConnection).GetPrinterDriverById(printerDriverId);
        }

        public static async Task<PrinterDriver> GetPrinterDriverByName(string printerDriverName)
        {
            return
                await
                    new PrinterDriversDbAdapter(Constants.MySqlConnection).GetPrinterDriverByName(printerDriverName);
        }

        /// <summary>
        /// String overload: parses the id with ParserUtility.GetIntFromString, then uses the int
        /// lookup.
        /// </summary>
        public static async Task<PrinterDriver> GetPrinterDriverById(string printerDriverId)
        {
            return await GetPrinterDriverById(ParserUtility.GetIntFromString(printerDriverId));
        }

        public static async Task<int> GetPrinterDriverCount()
        {
            return
                await
                    new PrinterDriversDbAdapter(Constants.MySqlConnection).GetRowCount();
        }
    }
}
