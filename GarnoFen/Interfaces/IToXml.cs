/*
 * Contract for rendering an object as an XML string.
 */
namespace GarnoFen.Interfaces
{
  public interface IToXml
  {
    string ToXml();
  }
}
