/*
 * Contract for producing a shallow copy of a given object.
 */
namespace GarnoFen.Interfaces
{
  public interface IShallowCopy
  {
    object ShallowClone(object toCopy);
  }
}
