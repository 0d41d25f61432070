/*
 * Exchanges ZVT messages over a stream with no link framing: commands go out as their raw bytes
 * and come in as a header plus data, with no ACK/NAK, CRC, retries or locking. ReadCommand reads
 * the length header, then that many data bytes, and hands them to ZVTMessageFactory. The
 * transparent methods pass bytes straight through to the stream. Every exchange is hex-dumped to
 * AppLog and TraceEvent, with command dumps cut to _maxLogBuffer bytes and transparent dumps
 * written in full.
 */
using QUALARA.Configuration;
using QUALARA.Error;
using QUALARA.IO;
using QUALARA.IO.Connections;
using QUALARA.IO.Protocols.ZVT.Commands;
using QUALARA.Log;
using System;
using System.Linq;
using System.Text;

namespace QUALARA.IO.Protocols.ZVT
{
    public class ZVTSocketProtocol : IZVTProtocol
    {
        public event Action<string> TraceEvent;
        IDataStream _iDataStream;
        /// <summary>
        /// Caps the hex bytes written per command dump; the transparent methods log every byte.
        /// </summary>
        int _maxLogBuffer;

        public ZVTSocketProtocol(IDataStream iDataStream, int maxLogBuffer = 512)
        {
            _iDataStream = iDataStream;
            _maxLogBuffer = maxLogBuffer;
        }

        /// <summary>
        /// Reads the two header bytes and the length byte within timeoutMs, then passes a timeout
        /// of 0 to the stream for any extended length and for the data. The length field is
        /// dropped, so the parser receives the same two-header-bytes-plus-data layout that
        /// ZVTIsoProtocol builds.
        /// </summary>
        public AppError ReadCommand(out IZVTCommand zvtCommand, int timeoutMs = 0)
        {
            string tipInfo = "ZVTSocketProtocol::ReadCommand ";
            zvtCommand = null;

            byte[] bHeader = new byte[3];
            int length = bHeader.Length;

            var error = _iDataStream.Receive(bHeader, 0, ref length, timeoutMs);
            if (error != AppError.APP_OK)
            {
                return error.Log(0, tipInfo);
            }

            System.Text.StringBuilder messageStr = new System.Text.StringBuilder();

            messageStr.Append("\n\nReceive (").Append(
                DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")).Append("):\n");

            messageStr.Append(bHeader[0].ToString("X2")).Append(bHeader[1].ToString("X2")).Append(bHeader[2].ToString("X2"));

            int dataLen = 0;
            // 0xFF means the length is in the next two bytes, low byte first; FF followed by 2C 01
            // gives 0x2C + (0x01 << 8) = 300 data bytes.
            if (bHeader[2] == 255)
            {
                byte[] lenBytes = new byte[2];
                length = lenBytes.Length;

                error = _iDataStream.Receive(lenBytes, 0, ref length, 0);
                if (error != AppError.APP_OK)
                {
                    return error.Log(0, tipInfo);
                }

                messageStr.Append(lenBytes[0].ToString("X2")).Append(lenBytes[1].ToString("X2"));

                dataLen = lenBytes[0] + (lenBytes[1] << 8);
            }
            else
            {
                dataLen = bHeader[2];
            }
 
            // With a length of 0 the command built below holds only the two header bytes.
            byte[] dataBytes = new byte[dataLen];

            error = _iDataStream.Receive(dataBytes, 0, ref dataLen, 0);
            if (error != AppError.APP_OK)
            {
                return error.Log(0, tipInfo);
            }

            byte[] cmdBytes = new byte[2 + dataLen];
            System.Array.Copy(bHeader, cmdBytes, 2);
            dataBytes.CopyTo(cmdBytes, 2);

            if (dataBytes.Length > _maxLogBuffer)
            {
                for (int i = 0; i < _maxLogBuffer; i++)
                {
                    messageStr.Append(dataBytes[i].ToString("X2"));
                }

                messageStr.Append("...\n");
            }
            else
            {
                messageStr.Append(dataBytes.ConvertToHexString()).Append("\n");
            }

            // An unrecognised message leaves zvtCommand null while the method still returns the
            // receive result, so a null command can come back with APP_OK.
            zvtCommand = ZVTMessageFactory.ParseCommand(cmdBytes);
            if (zvtCommand != null)
            {
                messageStr.Append(zvtCommand.GetTrace());
            }

            AppLog.Debug(1, tipInfo, messageStr.ToString());
            TraceEvent?.Invoke(messageStr.ToString());

            return error.Log(0, tipInfo);
        }


        /// <summary>
        /// Passes the read straight to the stream. When length comes back 0 or less, the stream's
        /// result is returned without a log entry; otherwise every received byte is dumped.
        /// </summary>
        public AppError ReadTransparent(byte[] data, int offset, ref int length, int timeoutMs = 0)
        {
            string tipInfo = "ZVTSocketProtocol::ReadTransparent ";

            var error = _iDataStream.Receive(data, offset, ref length, timeoutMs);
            if (length <= 0)
            {
                return error.Log(0, tipInfo);
            }

            System.Text.StringBuilder messageStr = new System.Text.StringBuilder();

            messageStr.Append("\n\nReceive (").Append(
                DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")).Append("):\n");

            for (int i = offset; i < offset + length; i++)
            {
                messageStr.Append(data[i].ToString("X2"));
            }

            messageStr.Append("\n");
            AppLog.Debug(1, tipInfo, messageStr.ToString());
            TraceEvent?.Invoke(messageStr.ToString());

            return error.Log(0, tipInfo);
        }


        /// <summary>
        /// Sends the command bytes unchanged, after the same three-byte minimum check as the framed
        /// protocol, and returns right away. isAsyncBreak has no effect here because no reply is
        /// awaited.
        /// </summary>
        public AppError SendCommand(IZVTCommand zvtCommand, bool isAsyncBreak = false)
        {
            string tipInfo = "ZVTSocketProtocol::SendCommand ";

            byte[] data = zvtCommand.ToByteArray();

            AppError error = AppError.APP_OK;

            if (data.Length < 3)
            {
                return AppError.ZVT_COMAND_FORMAT_ERROR.Log(0, tipInfo);
            }

            // The dump below is logged whether or not the send succeeded.
            error = _iDataStream.Send(data, 0, data.Length);

            System.Text.StringBuilder messageStr = new System.Text.StringBuilder();


            messageStr.Append("\n\nSend (").Append(
                DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")).Append("):\n");

            if (data.Length > _maxLogBuffer)
            {
                for (int i = 0; i < _maxLogBuffer; i++)
                {
                    messageStr.Append(data[i].ToString("X2"));
                }

                messageStr.Append("...\n");
            }
            else
            {
                messageStr.Append(data.ConvertToHexString()).Append("\n");
            }

            messageStr.Append(zvtCommand.GetTrace());

            AppLog.Debug(1, tipInfo, messageStr.ToString());
            TraceEvent?.Invoke(messageStr.ToString());

            return error.Log(0, tipInfo);
        }


        /// <summary>
        /// Sends data[offset..offset+length] as is and logs all of it, whatever the send result.
        /// </summary>
        public AppError SendTransparent(byte[] data, int offset, int length)
        {
            string tipInfo = "ZVTSocketProtocol::ReadTransparent ";

            var error = _iDataStream.Send(data, offset, length);

            System.Text.StringBuilder messageStr = new System.Text.StringBuilder();

            messageStr.Append("\n\nSend (").Append(
                DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")).Append("):\n");

            for (int i = offset; i < offset + length; i++)
            {
                messageStr.Append(data[i].ToString("X2"));
            }

            messageStr.Append("\n");
            AppLog.Debug(1, tipInfo, messageStr.ToString());
            TraceEvent?.Invoke(messageStr.ToString());

            return error.Log(0, tipInfo);
        }

        public AppError ClearInputBuffer()
        {
            return _iDataStream.ClearInputBuffer();
        }
    }
}
