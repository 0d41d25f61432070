/*
 * Contract for rendering an object as CSV text and naming its CSV fields.
 */
namespace GarnoFen.Interfaces
{
  public interface IToCsv
  {
    string ToCsv();

    string GetCsvFieldsName();
  }
}
