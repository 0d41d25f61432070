/*
 * Contract for exporting a receipt, or the log, asynchronously as a string.
 */
using System.Threading.Tasks;
using IxnoNo;

namespace LorsaLio.Interfaces
{
    public interface IExport
    {
        Task<string> ExportReceiptAsync(Receipt receipt);
        Task<string> ExportLogAsync();
    }
}
