/*
 * Barcode format fields are counted and fetched through thin static wrappers. Each wrapper creates
 * its own BarcodeFormatFieldsDbAdapter on Constants.MySqlConnection and returns the adapter's
 * result unchanged. BarcodeFormatModule uses the per-format lookup to attach fields to formats.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using LorsaLio.Data.DbAdapter;
using LorsaLio.Utility;
using IxnoNo;

namespace LorsaLio.Module
{
    public static class BarcodeFormatFieldModule
    {
        public static async Task<int> GetBarcodeFormatFieldsCount()
        {
            BarcodeFormatFieldsDbAdapter dba = new BarcodeFormatFieldsDbAdapter(Constants.MySqlConnection);
            return await dba.GetRowCount();
        }

        public static async Task<List<BarcodeFormatField>> GetAllBarcodeFormatFields()
        {
            BarcodeFormatFieldsDbAdapter dba = new BarcodeFormatFieldsDbAdapter(Constants.MySqlConnection);
            return await dba.GetAllBarcodeFormatFields();
        }

        /// <summary>
        /// The argument is passed to the adapter as a barcode format id, so the result is the
        /// fields stored for that one format.
        /// </summary>
        public static async Task<List<BarcodeFormatField>> GetAllBarcodeFormatFieldsByFormatId(int barcodeFormatFieldId)
        {
            BarcodeFormatFieldsDbAdapter dba = new BarcodeFormatFieldsDbAdapter(Constants.MySqlConnection);
            return await dba.GetAllBarcodeFormatFieldsByBarcodeFormatId(barcodeFormatFieldId);
        }

        public static async Task<BarcodeFormatField> GetBarcodeFormatFieldById(int barcodeFormatFieldId)
        {
            BarcodeFormatFieldsDbAdapter dba = new BarcodeFormatFieldsDbAdapter(Constants.MySqlConnection);
            return await dba.GetBarcodeFormatFieldById(barcodeFormatFieldId);
        }

        /// <summary>
        /// Parses with ParserUtility.GetIntFromString, then delegates to the int overload.
        /// </summary>
        public static async Task<BarcodeFormatField> GetBarcodeFormatFieldById(string barcodeFormatFieldId)
        {
            return await GetBarcodeFormatFieldById(ParserUtility.GetIntFromString(barcodeFormatFieldId));
        }

    }
}
