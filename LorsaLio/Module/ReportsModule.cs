/*
 * Reads drawer-pull records and turns them into CSV text, one ToCsv line per record.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LorsaLio.Data.DbAdapter;
using IxnoNo;

namespace LorsaLio.Module
{
    public class ReportsModule
    {
        /// <summary>
        /// Returns the a list of all ZParts from the database!
        /// </summary>
        public static async Task<List<DrawerPull>> GetAllZPartPayment()
        {
            return await new DrawerPullDbAdapter(Constants.MySqlConnection).GetAllZPartPayments();
        }

        /// <summary>
        /// A null list gives an empty string, and null entries are skipped. Every line, including
        /// the last, ends with Constants.LineEnd. The text is built by repeated string
        /// concatenation.
        /// </summary>
        public static string GetCsvFromZPartPaymentVector(List<DrawerPull> zPartPaymentList)
        {
            var res = "";
            if (zPartPaymentList == null)
            {
                return res;
            }
            foreach (var zPartPayment in zPartPaymentList)
            {
                if (zPartPayment != null)
                {
                    res += zPartPayment.ToCsv() + Constants.LineEnd;
                }
            }
            return res;
        }

        public static async Task<int> GetZPartPaymentsCount()
        {
            return await new DrawerPullDbAdapter(Constants.MySqlConnection).GetRowCount();
        }
    }
}
