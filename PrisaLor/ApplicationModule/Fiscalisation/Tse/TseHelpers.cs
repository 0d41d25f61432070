/*
 * Builds the process-data string for a TSE transaction. It holds the word Beleg, then gross sums
 * for the rates 16, 5, 10.7, 5.5 and 0 joined by underscores, then the payment type, with ^
 * between these three parts.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using IxnoNo;

namespace PrisaLor.ApplicationModule.Fiscalisation.Tse
{
    public class TseHelpers
    {
        /// <summary>
        /// Separates the three parts; the underscore constant separates the five sums.
        /// </summary>
        private const string TseSeparator = "^";
        private const string TseTaxSeparator = "_";

        /// <summary>
        /// Generate Tse Transaction Packet
        /// </summary>
        /// <param name="billingItems">product list</param>
        /// <param name="paymentType"></param>
        /// <returns></returns>
        public static string GenerateTransactionData(IEnumerable<SoldProduct> billingItems, string paymentType)
        {
            var transactionData = new StringBuilder();

            transactionData.Append("Beleg" + TseSeparator);
            // For example, two items at 1.50 with Tax 16 and one at 4.00 with Tax 0 give
            // Beleg^3.00_0.00_0.00_0.00_4.00^ followed by paymentType. F2 with the invariant
            // culture writes a dot and no thousands separator.
            transactionData.Append(billingItems.Where(product => product.Tax == 16f).Sum(product => product.Count * product.Price).ToString("F2", CultureInfo.InvariantCulture)
                                    + TseTaxSeparator);
            transactionData.Append(billingItems.Where(product => product.Tax == 5.0f).Sum(product => product.Count * product.Price).ToString("F2", CultureInfo.InvariantCulture)
                                    + TseTaxSeparator);
            // Tax is compared by exact float equality with 10.7f and 5.5f, and items with any
            // other rate are left out. The sequence is enumerated once per rate.
            transactionData.Append(billingItems.Where(product => product.Tax == 10.7f).Sum(product => product.Count * product.Price).ToString("F2", CultureInfo.InvariantCulture)
                                    + TseTaxSeparator);
            transactionData.Append(billingItems.Where(product => product.Tax == 5.5f).Sum(product => product.Count * product.Price).ToString("F2", CultureInfo.InvariantCulture)
                                   + TseTaxSeparator);
            transactionData.Append(billingItems.Where(product => product.Tax == 0f).Sum(product => product.Count * product.Price).ToString("F2", CultureInfo.InvariantCulture)
                                   + TseSeparator);
            transactionData.Append(paymentType);

            return transactionData.ToString();
        }
    }
}
