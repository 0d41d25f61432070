/*
 * Minimal reply contract: a one-byte tag plus trace text.
 */
namespace QUALARA.IO.Protocols.MDB
{
    public interface IMDBRequestResponse
    {
        string GetTrace();
        byte GetTag();
    }
}
