/*
 * Contract for writing an object as an XML string.
 */
namespace LorsaLio.Interfaces
{
    public interface IToXml
    {
        string ToXml();
    }
}
