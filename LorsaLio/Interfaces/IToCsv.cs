/*
 * Contract for writing an object as a CSV line and naming its fields.
 */
namespace LorsaLio.Interfaces
{
    public interface IToCsv
    {
        string ToCsv();
        string GetCsvFieldsName();
    }
}
