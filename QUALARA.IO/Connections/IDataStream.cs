/*
 * Declares a byte-level send and receive contract over a caller-supplied buffer slice, with each
 * operation returning an AppError.
 */
using QUALARA.Error;

namespace QUALARA.IO.Connections
{
    public interface IDataStream
    {
        AppError Send(byte[] data, int offset, int length);
        AppError Receive(byte[] data, int offset, ref int length, int timeoutMs = 0);
        AppError ClearInputBuffer();
        string ConnectionName { get; }
    }
}
