/*
 * Declares asynchronous operations for a customer display, a user report, receipt reprints and the
 * cash drawer; every member returns a Task<bool> for callers to await.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ExpressKasseHandelNet.HttpUtilities
{
    public interface IDeviceService
    {
        Task<bool> PrintCustomerDisplayGreetingAsync();
        Task<bool> PrintToCustomerDisplayClosedAsync();
        /// <summary>
        /// Takes the display text as a list of strings.
        /// </summary>
        Task<bool> PrintToCustomerDisplayAsync(List<string> toSend);
        Task<bool> PrintUserReportAsync(string sessionId);
        Task<bool> ReprintLastReceiptAsync();
        Task<bool> ReprintLastBusinessReceiptAsync();
        Task<bool> OpenCashDrawerAsync();
    }
}
