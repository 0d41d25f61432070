/*
 * Contract for producing a shallow copy of a given object.
 */
namespace LorsaLio.Interfaces
{
    public interface IShallowCopy
    {
        object ShallowClone(object toCopy);
    }
}
