/*
 * Static entry points for stored EcrZvtResponseWrapper records. Each call builds a fresh
 * EcrPaymentDataAdapter over the shared MySQL connection setting and the storage.ecrpayments
 * table, then awaits a single adapter call.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using LorsaLio.Data.DbAdapter;
using IxnoNo;
using IxnoNo.Wrappers.Ecr;

namespace LorsaLio.Module
{
    public class EcrPaymentModule
    {
        public static async Task<List<EcrZvtResponseWrapper>> GetAllEcrPayments()
        {
            return await new EcrPaymentDataAdapter(Constants.MySqlConnection, "storage.ecrpayments").GetAlEcrPayments();
        }

        /// <summary>
        /// The argument goes straight to the adapter as the receipt id, whatever its parameter name
        /// suggests.
        /// </summary>
        public static async Task<EcrZvtResponseWrapper> GetEcrPaymentByReceiptId(int productSupplementId)
        {
            return await new EcrPaymentDataAdapter(Constants.MySqlConnection, "storage.ecrpayments").GetEcrPaymentByReceiptId(productSupplementId);
        }

        public static async Task<bool> Insert(EcrZvtResponseWrapper toInsert)
        {
            // Success means a nonzero insert result; zero maps to false.
            return await new EcrPaymentDataAdapter(Constants.MySqlConnection, "storage.ecrpayments").InsertEcrPayment(toInsert) != 0;
        }
    }
}
