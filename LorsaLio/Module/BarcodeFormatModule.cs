/*
 * Barcode formats are loaded from BarcodeFormatDbAdapter and, for length-based lookups, combined
 * with their fields from BarcodeFormatFieldModule so that a scanned code can be matched to a
 * format. The scan path trims the input, fetches formats of the same length, attaches their
 * fields, and returns the first format whose prefix matches. Field attachment sets
 * BarcodeFormatFieldsList on the passed format objects themselves.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using LorsaLio.Data.DbAdapter;
using LorsaLio.Utility;
using IxnoNo;

namespace LorsaLio.Module
{
   public static class BarcodeFormatModule
   {

       /// <summary>
       /// Whitespace is trimmed first so that both the length query and the prefix check use the
       /// bare code. Each candidate's prefix is trimmed and compared, ordinally and
       /// case-sensitively, with the same number of leading characters. For example, '
       /// 2001234567890 ' becomes 13 characters, and a 13-length format with prefix '20' matches
       /// because Substring(0, 2) is '20'. The first match in the adapter's order wins; no match,
       /// or null or blank input, yields null.
       /// </summary>
       public static async Task<BarcodeFormat> SelectBarcodeFormatByScannedBarcode(string scannedBarcode)
       {
           if(string.IsNullOrWhiteSpace(scannedBarcode)) return null;
           scannedBarcode = scannedBarcode.Trim();
          List<BarcodeFormat> matchingBarcodeFormats = await GetAllBarcodeFormatsByLength(scannedBarcode.Length);
            foreach (BarcodeFormat format in matchingBarcodeFormats)
            {
                if (format != null)
                {
                    string barcodeFormatPrefix = format.BarcodeFormatPrefix;
                    barcodeFormatPrefix = barcodeFormatPrefix.Trim();
                    if (barcodeFormatPrefix.Equals(scannedBarcode.Substring(0, barcodeFormatPrefix.Length)))
                   {
                       return format; 
                   }
                }
            }

            return null;
       }

       public static async Task<int> GetBarcodeFormatsCount()
       {
           BarcodeFormatDbAdapter dba = new BarcodeFormatDbAdapter(Constants.MySqlConnection);
           return await dba.GetRowCount();
       }

       /// <summary>
       /// Getting all barcode formats without fields
       /// </summary>
       public static async Task<List<BarcodeFormat>> GetAllBarcodeFormats()
       {
           BarcodeFormatDbAdapter dba = new BarcodeFormatDbAdapter(Constants.MySqlConnection);
           return await dba.GetAllBarcodeFormats();
       }

       /// <summary>
       /// Loads fields with one query per non-null format and keeps only formats that have at least
       /// one field. A null or empty field list drops the format, so the result can be shorter than
       /// the input. Kept formats are the same instances, now carrying BarcodeFormatFieldsList;
       /// null input returns null.
       /// </summary>
       public static async Task<List<BarcodeFormat>> SetFieldsToBarcodeFormatList(List<BarcodeFormat> barcodeFormatsList)
       {
           if(barcodeFormatsList == null) return null;
            List<BarcodeFormat> barcodeFormatsWithFieldsList = new List<BarcodeFormat>();
           foreach (BarcodeFormat barcodeFormat in barcodeFormatsList)
           {
               if (barcodeFormat != null)
               {
                   List<BarcodeFormatField> fieldList = await BarcodeFormatFieldModule.GetAllBarcodeFormatFieldsByFormatId(barcodeFormat.Id);
                   if(fieldList == null || fieldList.Count == 0) continue;
                        barcodeFormat.BarcodeFormatFieldsList = fieldList;
                    barcodeFormatsWithFieldsList.Add(barcodeFormat);
                     } 
           }

           return barcodeFormatsWithFieldsList;
       }

       /// <summary>
       /// Unlike the list variant, this assigns the field list even when it is null or empty, and
       /// it returns the format whatever the field lookup returns.
       /// </summary>
       public static async Task<BarcodeFormat> SetFieldsToBarcodeFormat(BarcodeFormat barcodeFormat)
       {
           if(barcodeFormat == null) return null;
            List<BarcodeFormatField> fieldList = await BarcodeFormatFieldModule.GetAllBarcodeFormatFieldsByFormatId(barcodeFormat.Id);
            barcodeFormat.BarcodeFormatFieldsList = fieldList;
            return barcodeFormat;
       }

       /// <summary>
       /// Because fields are attached through SetFieldsToBarcodeFormatList, formats of this length
       /// that have no fields are left out. A null adapter result is passed through as null.
       /// </summary>
       public static async Task<List<BarcodeFormat>> GetAllBarcodeFormatsByLength(int barcodeFormatLength)
       {
           BarcodeFormatDbAdapter dba = new BarcodeFormatDbAdapter(Constants.MySqlConnection);
          List<BarcodeFormat> barcodesWithoutFieldsList = await dba.GetAllBarcodeFormatsByLength(barcodeFormatLength);
           if(barcodesWithoutFieldsList == null) return null;
          barcodesWithoutFieldsList =  await SetFieldsToBarcodeFormatList(barcodesWithoutFieldsList);
           return barcodesWithoutFieldsList;
                  
       }

       public static async Task<BarcodeFormat> GetBarcodeFormatById(int barcodeFormatId)
       {
           BarcodeFormatDbAdapter dba = new BarcodeFormatDbAdapter(Constants.MySqlConnection);
            return await dba.GetBarcodeFormatById(barcodeFormatId);
       }


        public static async Task<BarcodeFormat> GetBarcodeFormatById(string barcodeFormatId)
        {
            return await GetBarcodeFormatById(ParserUtility.GetIntFromString(barcodeFormatId));
        }

    }
}
