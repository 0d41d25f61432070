/*
 * Contract for exporting a receipt or the log asynchronously, each as a string.
 */
using System.Threading.Tasks;
using IxnoNo;

namespace GarnoFen.Interfaces
{
  public interface IExport
  {
    Task<string> ExportReceiptAsync(Receipt receipt);

    Task<string> ExportLogAsync();
  }
}
