/*
 * Generic IStreamable chunk holding one item, an integer IdNext and a Send flag.
 */
using PrisaLor.Containers.Interfaces;

namespace PrisaLor.Containers
{
    public class StreamChunk<T> : IStreamable<T>
    {
        public T Item { get; set; }
        public int IdNext { get; set; }
        public bool Send { get; set; }
    }
}
