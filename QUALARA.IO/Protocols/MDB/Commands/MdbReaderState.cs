/*
 * Reader states with implicit values from zero to two, in the order disable, enable, cancel.
 */
namespace QUALARA.IO.Protocols.MDB.Commands
{
    public enum ReaderState
    {
        ReaderDisable,
        ReaderEnable,
        ReaderCancel
    }
}
