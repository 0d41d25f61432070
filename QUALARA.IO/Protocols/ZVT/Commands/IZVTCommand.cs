/*
 * Command contract: a multi-byte tag, serialisation, parsing bytes into a command, and a
 * wait-for-conclusion flag.
 */
namespace QUALARA.IO.Protocols.ZVT.Commands
{
    public interface IZVTCommand
    {
        string GetTrace();
        byte[] GetTag();
        byte[] ToByteArray();
        IZVTCommand Parse(byte[] command);
        bool IsWaitForConclusion { get; }
    }
}
