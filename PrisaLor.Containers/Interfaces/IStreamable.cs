/*
 * Contract for a T item paired with an integer IdNext and a Send flag.
 */
namespace PrisaLor.Containers.Interfaces
{
    public interface IStreamable<T>
    {
        T Item { get; set; }
        int IdNext { get; set; }
        bool Send { get; set; }
    }
}
