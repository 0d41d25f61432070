/*
 * Static gateway for tax records and for the default tax kept in settings. Each database call
 * builds a new TaxesDbAdapter on Constants.MySqlConnection, so calls share no connection or state.
 * The default tax is stored as two settings parameters, one for a tax id and one for its value.
 * They are written in that order and read back together to decide whether a default exists and
 * whether a given tax is that default. The remaining helpers turn lists of taxes into name arrays,
 * value arrays or CSV text without touching the database.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using LorsaLio.Data.DbAdapter;
using IxnoNo;

namespace LorsaLio.Module
{
    public class TaxesModule
    {
        public static void ExecSql(string sqlString)
        {
            TaxesDbAdapter taxesDbAdapter = new TaxesDbAdapter(Constants.MySqlConnection);
            taxesDbAdapter.ExecSql(sqlString);
        }


        public static async Task<List<Tax>> GetAllTaxes()
        {
            TaxesDbAdapter taxesDbAdapter = new TaxesDbAdapter(Constants.MySqlConnection);
            return await taxesDbAdapter.GetAllTaxes();
        }

        public static async Task<int> DeleteTax(int id)
        {
            TaxesDbAdapter taxesDbAdapter = new TaxesDbAdapter(Constants.MySqlConnection);
            // Deletes from settings.tbl_tax with the id placed into the condition; the returned
            // int comes unchanged from the adapter.
            int result = await taxesDbAdapter.DeleteByIdAsync("settings.tbl_tax", 
                $"ID = {id}");
            return result;
        }

        public static async Task<Tax> GetTaxById(int taxId)
        {
            TaxesDbAdapter taxesDbAdapter = new TaxesDbAdapter(Constants.MySqlConnection);
            return await taxesDbAdapter.GetTaxById(taxId);
        }

        public static async Task<Tax> GetTaxByName(string taxName)
        {
            TaxesDbAdapter taxesDbAdapter = new TaxesDbAdapter(Constants.MySqlConnection);
            return await taxesDbAdapter.GetTaxByName(taxName);
        }

        public static async Task<bool> IsDefaultTaxInConfigSet()
        {
            // The int and float reads are compared below against MinValue, which marks a missing
            // parameter; the result is true only when both parameters are present.
            var configDefaultTaxId = await SettingsParameterModule.GetSettingsParameterIntValueByName(Constants.ConfigProductTaxIdDefaultValueSettingsName);
            var configDefaultTaxValue =
                await SettingsParameterModule.GetSettingsParameterFloatValueByName(Constants.ConfigProductTaxDefaultValueSettingsName);

            return configDefaultTaxId != int.MinValue && configDefaultTaxValue != float.MinValue;
        }

        public static async Task<long> SetConfigDefaultTax()
        {
            // Writes the id parameter first and the value second; only the second save's result is
            // returned, so a failed first save does not show in it.
            await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter(
                Constants.ConfigProductTaxIdDefaultValueSettingsName, $"{Constants.DefaultInHouseTaxId}"));
            return await SettingsParameterModule.SaveSettingsParameter(
                new SettingsParameter(Constants.ConfigProductTaxDefaultValueSettingsName,
                    $"{Constants.DefaultInHouseTaxValue}"));
        }

        public static async Task<long> SetInHouseTaxInConfig(Tax tax)
        {
            // A null tax writes nothing and reports 0.
            if (tax == null)
                return 0;

            await SettingsParameterModule.SaveSettingsParameter(new SettingsParameter(
                Constants.ConfigProductTaxIdDefaultValueSettingsName, $"{tax.Id}"));
            return await SettingsParameterModule.SaveSettingsParameter(
                new SettingsParameter(Constants.ConfigProductTaxDefaultValueSettingsName,
                    $"{tax.TaxValue}"));
        }

        public static async Task<bool> IsInHouseTax(Tax tax)
        {
            if (tax == null)
                return false;

            var defaultTaxFlag = false;

            var configDefaultTaxId = await SettingsParameterModule.GetSettingsParameterIntValueByName(Constants.ConfigProductTaxIdDefaultValueSettingsName);
            var configDefaultTaxValue =
                await SettingsParameterModule.GetSettingsParameterFloatValueByName(Constants.ConfigProductTaxDefaultValueSettingsName);

            // Both the id and the value must match the stored defaults, and the value check is
            // exact float equality; a tax with id 3 and value 19 is not in-house if the settings
            // hold id 3 and value 7.
            if (tax.Id == configDefaultTaxId && tax.TaxValue == configDefaultTaxValue)
            {
                defaultTaxFlag = true;
            }

            return defaultTaxFlag;
        }

        public static async Task<bool> SaveTax(Tax tax)
        {
            TaxesDbAdapter taxesDbAdapter = new TaxesDbAdapter(Constants.MySqlConnection);
            long value;

            // Chooses insert or update depending on whether a row with this Id already exists; the
            // result is true only when the adapter returns a positive count.
            if (await taxesDbAdapter.GetTaxById(tax.Id) == null)
            {
                value = await taxesDbAdapter.InsertAsyncTax(tax);
            }
            else
            {
                value = await taxesDbAdapter.UpdateTax(tax);
            }

            return value > 0;
        }

        public static async Task<Tax> GetLastCreatedTax()
        {
            TaxesDbAdapter taxesDbAdapter = new TaxesDbAdapter(Constants.MySqlConnection);
            return await taxesDbAdapter.GetLastCreated();
        }

        public static async Task<string[]> GetAllTaxesNamesArray()
        {
            var taxesList = await GetAllTaxes();
            return GetTaxNamesArrayFromTaxes(taxesList);
        }

        public static string[] GetTaxNamesArrayFromTaxes(List<Tax> taxesList)
        {
            if (taxesList == null)
            {
                // A null list yields an empty array rather than null.
                return new string[] {};
            }

            string[] _taxesStringArray = new string[taxesList.Count];
            for (var i = 0; i < taxesList.Count; i++)
            {
                var tax = taxesList[i];
                if (tax != null)
                {
                    // Each entry is the value with a leading space, such as " 19" for 19; a null
                    // tax leaves a null slot, so indexes stay aligned with the list.
                    _taxesStringArray[i] = $" {tax.TaxValue}";
                }
            }
            return _taxesStringArray;
        }

        public static float[] GetTaxValuesArrayFromTaxes(List<Tax> taxesList)
        {
            if (taxesList == null)
            {
                return new float[] { };
            }

            float[] taxesFloatsArray = new float[taxesList.Count];
                for (var i = 0; i < taxesList.Count; i++)
                {
                    var tax = taxesList[i];
                    if (tax != null)
                    {
                        // A null tax leaves 0 at its index, which keeps positions aligned with the
                        // list.
                        taxesFloatsArray[i] = tax.TaxValue;
                    }
                }

                return taxesFloatsArray;
        }

        public static string GetCsvFromTaxesList(List<Tax> taxesList)
        {
            var csv = "";
            if (taxesList == null)
            {
                return string.Empty;
            }

            foreach (var tax in taxesList)
            {
                // Null entries are skipped, and every written tax line ends with
                // Constants.LineEnd, so two taxes give two terminated lines.
                if (tax == null) continue;
                csv = csv + tax.ToCsv() + Constants.LineEnd;
            }

            return csv;
        }

        public static async Task<int> GetTaxesCount()
        {
            TaxesDbAdapter dbAdapter = new TaxesDbAdapter(Constants.MySqlConnection);
            return await dbAdapter.GetRowCount();
        }

        public static async Task<bool> CheckTaxesTableStructure()
        {
            TaxesDbAdapter dbAdapter = new TaxesDbAdapter(Constants.MySqlConnection);
            return await dbAdapter.CheckTableStructureFromTaxes();
        }
    }
}
