/*
 * Declares command-level read with an optional timeout and send with an async-break flag, plus raw
 * transparent read and send over a buffer slice, input clearing and trace events.
 */
using QUALARA.Error;
using QUALARA.IO.Protocols.ZVT.Commands;
using System;

namespace QUALARA.IO.Protocols.ZVT
{
    public interface IZVTProtocol
    {
        event Action<string> TraceEvent;        
        AppError ReadCommand(out IZVTCommand zvtCommand, int timeoutMs = 0);
        AppError SendCommand(IZVTCommand zvtCommand, bool isAsyncBreak = false);

        AppError ReadTransparent(byte[] data, int offset, ref int length, int timeoutMs = 0);
        AppError SendTransparent(byte[] data, int offset, int length);
        AppError ClearInputBuffer();
    }
}
