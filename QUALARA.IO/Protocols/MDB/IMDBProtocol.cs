/*
 * Declares the MDB state names and a protocol contract that exchanges a command for a response
 * with an optional timeout, wakes the link, sets the reader level and raises trace text.
 */
using QUALARA.Configuration.App.Sections.MDB;
using QUALARA.Error;
using System;

namespace QUALARA.IO.Protocols.MDB
{
    public enum MdbState
    {
        Sleep,
        Reset,
        Initializing,
        Enabled,
        Idle,
        Vend,
        AlwaysIdle
    }

    public interface IMDBProtocol
    {
        event Action<string> TraceEvent;
        AppError SendReceiveCommand(IMDBCommand command, out IMDBRequestResponse receiveCommand, int timeoutMs = 0);
        AppError Wake();
        void SetReaderLevel(ReaderLevelType readerLevel);
    }
}
