/*
 * Lets a type produce its CSV text and the matching field-name header.
 */
namespace CyriLix.Interfaces
{
    public interface IToCsv
    {
        string ToCsv();

        string GetCsvFieldsName();
    }
}
