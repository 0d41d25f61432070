/*
 * Turns the two header bytes plus data of a received ZVT message into a command object by trying
 * parsers in turn and returning the first that accepts the bytes. Parsers registered in
 * CustomCommands are tried first, in list order, so they take over any message the built-in
 * commands would otherwise match. A null result means nothing matched.
 */
using QUALARA.IO.Protocols.ZVT.Commands;
using System.Collections.Generic;

namespace QUALARA.IO.Protocols.ZVT
{
    public static class ZVTMessageFactory
    {
        /// <summary>
        /// Starts CustomCommands as an empty list so ParseCommand works before anything is
        /// registered.
        /// </summary>
        static ZVTMessageFactory()
        {
            ZVTMessageFactory.CustomCommands = new List<IZVTCommand>();
        }
        /// <summary>
        /// Each entry acts as a parser: its Parse is called with the raw bytes and has to return
        /// null for messages it does not handle, or the search stops there. The setter replaces the
        /// whole list.
        /// </summary>
        public static List<IZVTCommand> CustomCommands { get; set; }
    
        public static IZVTCommand ParseCommand(byte[] command)
        {
            IZVTCommand zvtCommand = null;
            //先进行匹配用户服务器端自定义的客户短业务协议，
            foreach (var item in CustomCommands)
            {
                zvtCommand = item.Parse(command);
                if (zvtCommand != null)
                {
                    return zvtCommand;
                }
            }


            // Built-in parsers run in this fixed order and the first non-null result wins, so when
            // two could match the same bytes the earlier one takes them.
            zvtCommand = ZVTAckCommand.ParseStatic(command);
            if (zvtCommand != null)
            {
                return zvtCommand;
            }

            zvtCommand = ZVTCompletionCommand.ParseStatic(command);
            if (zvtCommand != null)
            {
                return zvtCommand;
            }

            zvtCommand = ZVTAbortCommand.ParseStatic(command);
            if (zvtCommand != null)
            {
                return zvtCommand;
            }

            zvtCommand = ZVTIntermediateStatusCommand.ParseStatic(command);
            if (zvtCommand != null)
            {
                return zvtCommand;
            }

            zvtCommand = ZVTPrintTextBlockCommand.ParseStatic(command);
            if (zvtCommand != null)
            {
                return zvtCommand;
            }

            zvtCommand = ZVTPrintLineCommand.ParseStatic(command);
            if (zvtCommand != null)
            {
                return zvtCommand;
            }

            zvtCommand = ZVTStatusInfoCommand.ParseStatic(command);
            if (zvtCommand != null)
            {
                return zvtCommand;
            }

            zvtCommand = ZVTRequestFileCommand.ParseStatic(command);
            if (zvtCommand != null)
            {
                return zvtCommand;
            }

            zvtCommand = ZVTDialUpCommand.ParseStatic(command);
            if (zvtCommand != null)
            {
                return zvtCommand;
            }

            zvtCommand = ZVTHangUpCommand.ParseStatic(command);
            if (zvtCommand != null)
            {
                return zvtCommand;
            }

            zvtCommand = ZVTDialUpTransmitDataCommand.ParseStatic(command);
            if (zvtCommand != null)
            {
                return zvtCommand;
            }

            zvtCommand = ZVTDialUpReceiveDataCommand.ParseStatic(command);
            if (zvtCommand != null)
            {
                return zvtCommand;
            }

            zvtCommand = ZVTDialTransparentModeCommand.ParseStatic(command);
            if (zvtCommand != null)
            {
                return zvtCommand;
            }

            return null;
        }
    }
}
