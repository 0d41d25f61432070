/*
 * Frames ZVT command bytes for a byte-oriented link and reads such frames back, with an ACK/NAK
 * handshake and retries on top. Sends go through SendCommand or SendTransparent into
 * SendUsefulData. That method wraps the payload as DLE STX, the payload with each DLE doubled, DLE
 * ETX and a two-byte CRC. Receives go through ReadCommand and _ReadCommand, or through
 * ReadTransparent, into ReadUsefulData, which strips that framing and checks the CRC.
 * ZVTMessageFactory then turns the bytes into a command. Reads and writes each hold their own
 * lock, and the running CRC lives in a per-thread static that is zeroed when a frame starts.
 */
using QUALARA.Configuration;
using QUALARA.Error;
using QUALARA.IO;
using QUALARA.IO.Connections;
using QUALARA.IO.Protocols.ZVT.Commands;
using QUALARA.Log;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace QUALARA.IO.Protocols.ZVT
{
    public class ZVTIsoProtocol : IZVTProtocol
    {
        /// <summary>
        /// Receives the same hex dumps and traces that go to AppLog, so a caller can show the raw
        /// exchange.
        /// </summary>
        public event Action<string> TraceEvent;
        private IDataStream _iDataStream;
        /// <summary>
        /// Caps how many bytes of a frame or payload are written as hex into each log entry; longer
        /// data is cut off and marked with "...".
        /// </summary>
        private int _maxLogBuffer = 512;

        /// <summary>
        /// Serializes SendCommand and SendTransparent; reads use _readLocker instead, so one send
        /// and one read can run at the same time on different threads.
        /// </summary>
        private object _writeLocker;
        private object _readLocker;

        /// <summary>
        /// Running CRC shared by CheckSumUpdate and the frame readers and writers. Because of
        /// [ThreadStatic], every thread has its own copy, so a send and a read running at once
        /// under different locks do not mix their sums. It is set to zero before each frame is
        /// built or read.
        /// </summary>
        [ThreadStatic]
        private static int _checksum;

        /// <summary>
        /// _timeoutT1 bounds the wait for each byte once a frame has started (from STX onward);
        /// _timeoutT2 bounds the wait for the single reply byte after a frame is sent.
        /// </summary>
        int _timeoutT1;
        int _timeoutT2;

        /// <summary>
        /// Link control bytes; DLE introduces STX and ETX inside the byte stream, so a payload byte
        /// equal to DLE is sent doubled.
        /// </summary>
        private enum Controls
        {
            CTRL_STX = 0x02,
            CTRL_ETX = 0x03,
            CTRL_EOT = 0x04,
            CTRL_ENQ = 0x05,
            CTRL_ACK = 0x06,

            CTRL_DLE = 0x10,
            CTRL_NAK = 0x15,
        }

        /// <summary>
        /// Defaults are 200 ms between frame bytes, 5000 ms for the reply byte and 512 logged
        /// bytes; the stream is stored as given.
        /// </summary>
        public ZVTIsoProtocol(IDataStream iDataStream, int T1TimeoutMs = 200, 
            int T2TimeoutMs = 5000, int maxLogBuffer = 512)
        {
            _iDataStream = iDataStream;
            _timeoutT1 = T1TimeoutMs;
            _timeoutT2 = T2TimeoutMs;
            _maxLogBuffer = maxLogBuffer;

            _writeLocker = new object();
            _readLocker = new object();
        }


        /// <summary>
        /// Reads one command and answers it, trying at most three frames. Each attempt sends ACK if
        /// _ReadCommand succeeded and NAK otherwise, and the loop stops after the first ACK. A
        /// failure to send that reply is returned at once. After three failed attempts the last
        /// read error is returned, and zvtCommand holds whatever the last attempt parsed, possibly
        /// null.
        /// </summary>
        public AppError ReadCommand(out IZVTCommand zvtCommand, int timeoutMs = 0)
        {
            string tipInfo = "ZVTIsoProtocol::ReadCommand ";
            AppError error = AppError.APP_OK;

            lock (_readLocker)
            {
                System.Text.StringBuilder messageStr = new System.Text.StringBuilder();
                byte[] data = new byte[1];
                int count = 3;
                zvtCommand = null;

                // count is tested as 3, 2 and 1 before each decrement, so the body runs three
                // times unless it breaks early.
                while (count-- != 0)
                {
                    error = _ReadCommand(out zvtCommand, timeoutMs);

                    if (error == AppError.APP_OK)
                    {
                        data[0] = (byte)Controls.CTRL_ACK;
                    }
                    else
                    {
                        // A timeout or any other failure also gets a NAK here, unlike
                        // ReadTransparent, which stops on a timeout without replying.
                        data[0] = (byte)Controls.CTRL_NAK;
                    }

                    AppError error2 = _iDataStream.Send(data, 0, 1);


                    if (error2 != AppError.APP_OK)
                    {
                        return error2.Log(0, tipInfo);
                    }

                    messageStr.Clear();

                    messageStr.Append("\nSend (").Append(
                        DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")).Append("):\n");
                    messageStr.Append(data[0].ToString("X2")).Append("\n");
                    AppLog.Debug(3, tipInfo, messageStr.ToString());
                    TraceEvent?.Invoke(messageStr.ToString());

                    if (error == AppError.APP_OK)
                    {
                        break;
                    }
                }
            }

            return error.Log(0, tipInfo);
        }

        /// <summary>
        /// Turns the unframed payload into a command. The payload starts with two header bytes and
        /// a length byte. A length byte of 0xFF means the real length follows as two bytes, low
        /// byte first. The length field is removed, so the parser receives the two header bytes
        /// followed directly by the data.
        /// </summary>
        private AppError _ReadCommand(out IZVTCommand zvtCommand, int timeoutMs = 0)
        {
            string tipInfo = "ZVTIsoProtocol::_ReadCommand ";

            zvtCommand = null;

            List<byte> recvDataList = null;

            AppError error = ReadUsefulData(out recvDataList, timeoutMs);
            if (error != AppError.APP_OK)
            {
                return error.Log(0, tipInfo);
            }

            // At least the two header bytes and the length byte must be present, and the extended
            // form also needs its two length bytes.
            if (recvDataList.Count < 3 ||
                (recvDataList[2] == 0xff && recvDataList.Count < 5))
            {
                return AppError.ZVT_FORMAT_ERROR.Log(0, tipInfo);
            }

            byte[] recdata = null;
            int length;
            // Example: 06 0F 02 AA BB gives length 2 and recdata 06 0F AA BB. 06 0F FF 00 01 plus
            // 256 data bytes gives length (0x01 << 8) + 0x00 = 256 and a recdata of 258 bytes.
            if (recvDataList[2] != 0xff)
            {
                length = recvDataList[2];
                recdata = new byte[recvDataList.Count - 1];
                recvDataList.CopyTo(3, recdata, 2, recvDataList.Count - 3);
            }
            else
            {
                length = (recvDataList[4] << 8) + recvDataList[3];
                recdata = new byte[recvDataList.Count - 3];
                recvDataList.CopyTo(5, recdata, 2, recvDataList.Count - 5);
            }

            // The two header bytes go in front of the data copied above, completing the
            // header-plus-data layout.
            recvDataList.CopyTo(0, recdata, 0, 2);

            // A declared length that disagrees with the bytes received marks the result as a
            // format error, but parsing still goes ahead. A command may therefore come back
            // together with the error, and ReadCommand then answers NAK.
            if (length != (recdata.Length - 2))
            {
                error = AppError.ZVT_FORMAT_ERROR;
            }

            // ParseCommand returns null when no parser matches; that alone does not make this
            // method fail.
            zvtCommand = ZVTMessageFactory.ParseCommand(recdata);
            if (zvtCommand != null)
            {
                AppLog.Debug(3, tipInfo, zvtCommand.GetTrace());
                TraceEvent?.Invoke(zvtCommand.GetTrace());
            }

            return error.Log(0, tipInfo);
        }

        /// <summary>
        /// 获取核心数据.
        /// </summary>
        private AppError ReadUsefulData(out List<byte> readData, int timeoutMs = 0)
        {
            // Reads one frame byte by byte and returns its payload with the framing and DLE
            // escapes removed. The first byte, and one more if that first byte is ACK, wait up to
            // the caller's timeout; STX and every later byte wait up to _timeoutT1. The frame must
            // begin DLE STX or ACK DLE STX.
            string tipInfo = "ZVTIsoProtocol::ReadUsefulData ";

            readData = null;
            _checksum = 0;

            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(4096);

            byte[] data = new byte[1];

            int length = 1;

            AppError error = _iDataStream.Receive(data, 0, ref length, timeoutMs);

            if (error != AppError.APP_OK)
            {
                return error.Log(1, tipInfo);
            }

            // A single ACK before the frame is logged and skipped; a second ACK in a row fails the
            // DLE check below.
            if (data[0] == (byte)Controls.CTRL_ACK)
            {
                System.Text.StringBuilder messageStrTemp = new System.Text.StringBuilder();
                messageStrTemp.Append("\nReceive (" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + "):\n")
                              .Append(data[0].ToString("X2")).Append("\n");
                AppLog.Debug(3, tipInfo, messageStrTemp.ToString());
                TraceEvent?.Invoke(messageStrTemp.ToString());

                error = _iDataStream.Receive(data, 0, ref length, timeoutMs);
                if (error != AppError.APP_OK)
                {
                    return error.Log(1, tipInfo);
                }
            }

            stringBuilder.Append("\n\nReceive (" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + "):\n");
            if (data[0] != (byte)Controls.CTRL_DLE)
            {
                return AppError.ZVT_FORMAT_ERROR.Log(0, tipInfo);
            }
            stringBuilder.Append(data[0].ToString("X2"));

            error = _iDataStream.Receive(data, 0, ref length, _timeoutT1);

            if (error != AppError.APP_OK)
            {
                return error.Log(1, tipInfo);
            }

            if (data[0] != (byte)Controls.CTRL_STX)
            {
                return AppError.ZVT_FORMAT_ERROR.Log(0, tipInfo);
            }
            stringBuilder.Append(data[0].ToString("X2"));

            List<byte> tempList = new List<byte>();
            bool afterDle = false;
            // DLE and STX are already in the log, so counting starts at 2. Raw bytes are logged
            // until the count reaches _maxLogBuffer, where "..." is written and logging of further
            // bytes stops.
            int index = 2;

            while (true)
            {
                error = _iDataStream.Receive(data, 0, ref length, _timeoutT1);

                if (error != AppError.APP_OK)
                {
                    return error.Log(0, tipInfo);
                }

                index++;
                if (index == _maxLogBuffer)
                {
                    stringBuilder.Append(data[0].ToString("X2"));
                    stringBuilder.Append("...\n");
                }
                else if (index < _maxLogBuffer)
                {
                    stringBuilder.Append(data[0].ToString("X2"));
                }

                // Unescaping works like this: a first DLE is dropped and remembered, DLE ETX ends
                // the payload, and any other byte after a DLE is kept as a payload byte. Example:
                // 06 10 10 00 10 03 yields 06 10 00.
                if (data[0] == (byte)Controls.CTRL_DLE && !afterDle)
                {
                    afterDle = true;
                    continue;
                }

                if (afterDle)
                {
                    if (data[0] == (byte)Controls.CTRL_ETX)
                    {
                        // ETX enters the CRC but not the payload, matching what SendUsefulData
                        // sums.
                        CheckSumUpdate(data[0]);
                        break;
                    }
                    else
                    {
                        afterDle = false;
                    }
                }
                
                tempList.Add(data[0]);
                CheckSumUpdate(data[0]);
            }

            // The two CRC bytes follow DLE ETX, low byte first. Feeding them through the CRC as
            // well makes a correct frame leave a sum of zero.
            for (int i = 0; i < 2; i++)
            {
                error = _iDataStream.Receive(data, 0, ref length, _timeoutT1);
                if (error != AppError.APP_OK)
                {
                    return error.Log(0, tipInfo);
                }
                stringBuilder.Append(data[0].ToString("X2"));
                CheckSumUpdate(data[0]);
            }

            AppLog.Debug(3, tipInfo, stringBuilder.ToString());
            TraceEvent?.Invoke(stringBuilder.ToString());

            stringBuilder.Clear();

            // The sum is zeroed on both the error path and the success path.
            if (_checksum != 0)
            {
                _checksum = 0;
                return AppError.ZVT_SERIAL_CRC_ERROR.Log(0, tipInfo);
            }

            _checksum = 0;

            stringBuilder.Append("\nUseful data: ");

            if (tempList.Count > _maxLogBuffer)
            {
                for (int i = 0; i < _maxLogBuffer; i++)
                {
                    stringBuilder.Append(tempList[i].ToString("X2"));
                }

                stringBuilder.Append("...\n");
            }
            else
            {
                stringBuilder.Append(tempList.ToArray().ConvertToHexString()).Append("\n");
            }

            AppLog.Debug(3, tipInfo, stringBuilder.ToString());
            TraceEvent?.Invoke(stringBuilder.ToString());

            // readData stays null on every failure path, and ReadTransparent reads it only after
            // APP_OK.
            readData = tempList;

            return AppError.APP_OK.Log(0, tipInfo);
        }


        /// <summary>
        /// Reads one framed payload, copies up to length bytes of it into data at offset, and sets
        /// length to the number copied. Extra payload bytes are dropped. It retries like
        /// ReadCommand with ACK or NAK, except that a receive timeout ends the loop without a
        /// reply; on any failure length becomes 0.
        /// </summary>
        public AppError ReadTransparent(byte[] data, int offset, ref int length, int timeoutMs = 0)
        {
            string tipInfo = "ZVTIsoProtocol::ReadTransparent ";

            List<byte> readList = null;

            AppError error = AppError.APP_OK;

            lock (_readLocker)
            {
                System.Text.StringBuilder messageStr = new System.Text.StringBuilder();
                byte[] ackData = new byte[1];
                int count = 3;

                while (count-- != 0)
                {
                    error = ReadUsefulData(out readList, timeoutMs);

                    if (error == AppError.RECEIVE_TIMEOUT_ERROR)
                    {
                        break;
                    }
                    else if (error == AppError.APP_OK)
                    {
                        ackData[0] = (byte)Controls.CTRL_ACK;
                    }
                    else
                    {
                        ackData[0] = (byte)Controls.CTRL_NAK;
                    }

                    AppError error2 = _iDataStream.Send(ackData, 0, 1);

                    if (error2 != AppError.APP_OK)
                    {
                        // A failed ACK/NAK send replaces the read result, so length is set to 0
                        // even if the frame itself was good.
                        error = error2;
                        break;
                    }

                    messageStr.Clear();

                    messageStr.Append("\nSend (").Append(
                        DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")).Append("):\n");
                    messageStr.Append(ackData[0].ToString("X2")).Append("\n");
                    AppLog.Debug(3, tipInfo, messageStr.ToString());
                    TraceEvent?.Invoke(messageStr.ToString());

                    if (error == AppError.APP_OK)
                    {
                        break;
                    }
                }
            }

            if (error == AppError.APP_OK)
            {
                // Example: length 10 with a 4-byte payload copies 4 bytes and sets length to 4;
                // length 2 copies only the first 2 bytes.
                int realLength = Math.Min(length, readList.Count);
                readList.CopyTo(0, data, offset, realLength);
                length = realLength;
            }
            else
            {
                length = 0;
            }

            return error.Log(0, tipInfo);
        }

        /// <param name="isAsyncBreak">是异步中断</param>
        public AppError SendCommand(IZVTCommand zvtCommand, bool isAsyncBreak = false)
        {
            // Sends the command framed, then waits up to _timeoutT2 for one reply byte, resending
            // up to three times while that byte is not ACK. After three non-ACK replies,
            // ZVT_SERIAL_NAK is returned. A failed send, or a failed wait for the reply, returns
            // at once without resending. With isAsyncBreak the frame is sent once and no reply is
            // awaited.
            string tipInfo = "ZVTIsoProtocol::SendCommand ";
            AppError error = AppError.APP_OK;


            lock (_writeLocker)
            {
                int count = 3;

                System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
                byte[] ackData = new byte[1];
                int length = 1;

                while (count-- != 0)
                {
                    var error2 = _SendCommand(zvtCommand);
                    if (error2 != AppError.APP_OK)
                    {
                        return error2.Log(0, tipInfo);
                    }

                    if (isAsyncBreak)
                    {
                        break;
                    }

                    error = _iDataStream.Receive(ackData, 0, ref length, _timeoutT2);

                    if (error != AppError.APP_OK)
                    {
                        return error.Log(0, tipInfo);
                    }

                    if (ackData[0] != (byte)Controls.CTRL_ACK)
                    {
                        // Any byte other than ACK, not only NAK, counts as a rejection and
                        // triggers a resend.
                        error = AppError.ZVT_SERIAL_NAK.Log(0, tipInfo);
                    }

                    stringBuilder.Clear();
                    stringBuilder.Append("\nReceive (" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + "):\n");
                    stringBuilder.Append(ackData[0].ToString("X2")).Append("\n");

                    AppLog.Debug(3, tipInfo, stringBuilder.ToString());
                    TraceEvent?.Invoke(stringBuilder.ToString());

                    if (error == AppError.APP_OK)
                    {
                        break;
                    }
                }
            }

            return error.Log(0, tipInfo);
        }


        /// <summary>
        /// Serializes the command and passes its bytes to SendUsefulData; the command trace is
        /// logged only after a successful send.
        /// </summary>
        private AppError _SendCommand(IZVTCommand zvtCommand)
        {
            string tipInfo = "ZVTIsoProtocol::_SendCommand ";

            byte[] sendData = zvtCommand.ToByteArray();

            AppError error = SendUsefulData(sendData);
            if (error != AppError.APP_OK)
            {
                return error.Log(0, tipInfo);
            }

            AppLog.Debug(3, tipInfo, "\n" + zvtCommand.GetTrace());
            TraceEvent?.Invoke(zvtCommand.GetTrace());
            return error;
        }


        /// <summary>
        /// Builds and sends one frame: DLE STX, the payload with each DLE doubled, DLE ETX, then
        /// the CRC low byte and high byte. The CRC covers the unescaped payload and ETX but not STX
        /// or the escape DLEs, the same bytes ReadUsefulData sums on receipt. Example: payload 06
        /// 10 00 goes out as 10 02 06 10 10 00 10 03 followed by the two CRC bytes.
        /// </summary>
        private AppError SendUsefulData(byte[] sendData)
        {
            string tipInfo = "ZVTIsoProtocol::SendUsefulData ";

            List<byte> sendList = new List<byte>();

            AppError error = AppError.APP_OK;

            // Payloads shorter than two header bytes plus a length byte are rejected before
            // anything is sent.
            if (sendData.Length < 3)
            {
                return AppError.ZVT_COMAND_FORMAT_ERROR.Log(0, tipInfo);
            }

            _checksum = 0;

            sendList.Add((byte)Controls.CTRL_DLE);
            sendList.Add((byte)Controls.CTRL_STX);

            for (int i = 0; i < sendData.Length; i++)
            {
                if (sendData[i] == (byte)Controls.CTRL_DLE)
                {
                    sendList.Add((byte)Controls.CTRL_DLE);
                }

                sendList.Add(sendData[i]);
            }

            sendList.Add((byte)Controls.CTRL_DLE);
            sendList.Add((byte)Controls.CTRL_ETX);

            CheckSumUpdate(sendData, 0);
            CheckSumUpdate((int)Controls.CTRL_ETX);

            sendList.Add((byte)((_checksum) & 0xff));
            sendList.Add((byte)((_checksum >> 8) & 0xff));

            // The log entry below is written even if this send failed; the send result is returned
            // after it.
            error = _iDataStream.Send(sendList.ToArray(), 0, sendList.Count);

            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(4096);

            stringBuilder.Append("\n\nSend (").Append(
                DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")).Append("):\n");

            if (sendList.Count > _maxLogBuffer)
            {
                for (int i = 0; i < _maxLogBuffer; i++)
                {
                    stringBuilder.Append(sendList[i].ToString("X2"));
                }

                stringBuilder.Append("...\n");
            }
            else
            {
                stringBuilder.Append(sendList.ToArray().ConvertToHexString()).Append("\n");
            }

            stringBuilder.Append("Useful data: ");

            if (sendData.Length > _maxLogBuffer)
            {
                for (int i = 0; i < _maxLogBuffer; i++)
                {
                    stringBuilder.Append(sendData[i].ToString("X2"));
                }

                stringBuilder.Append("...\n");
            }
            else
            {
                stringBuilder.Append(sendData.ConvertToHexString()).Append("\n");
            }

            AppLog.Debug(3, tipInfo, stringBuilder.ToString());
            TraceEvent?.Invoke(stringBuilder.ToString());

            _checksum = 0;

            return error.Log(0, tipInfo);
        }


        /// <summary>
        /// Same send, reply wait and three-attempt resend as SendCommand, but for raw bytes.
        /// SendUsefulData frames the slice data[offset..offset+length] on each attempt, there is no
        /// isAsyncBreak case, and errors are returned without passing through Log.
        /// </summary>
        public AppError SendTransparent(byte[] data, int offset, int length)
        {
            AppError error = AppError.APP_OK;

            lock (_writeLocker)
            {
                string tipInfo = "ZVTIsoProtocol::SendCommand ";
                int count = 3;
                System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
                byte[] ackData = new byte[1];
                int mLen = 1;

                while (count-- != 0)
                {
                    error = SendUsefulData(data.Skip(offset).Take(length).ToArray());

                    if (error != AppError.APP_OK)
                    {
                        return error;
                    }

                    error = _iDataStream.Receive(ackData, 0, ref mLen, _timeoutT2);

                    if (error != AppError.APP_OK)
                    {
                        return error;
                    }

                    if (ackData[0] != (byte)Controls.CTRL_ACK)
                    {
                        error = AppError.ZVT_SERIAL_NAK;
                    }

                    stringBuilder.Clear();
                    stringBuilder.Append("\nReceive (" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + "):\n");
                    stringBuilder.Append(ackData[0].ToString("X2")).Append("\n");

                    AppLog.Debug(3, tipInfo, stringBuilder.ToString());
                    TraceEvent?.Invoke(stringBuilder.ToString());

                    if (error == AppError.APP_OK)
                    {
                        break;
                    }
                }
            }

            return error;
        }


        /// <summary>
        /// Discards whatever the stream holds on its input side.
        /// </summary>
        public AppError ClearInputBuffer()
        {
            return _iDataStream.ClearInputBuffer();
        }




        /// <summary>
        /// Feeds array[startIndex..] into _checksum one byte at a time, in order.
        /// </summary>
        private void CheckSumUpdate(byte[] array, int startIndex = 0)
        {
            for (int i = startIndex; i < array.Length; i++)
            {
                CheckSumUpdate(array[i]);
            }
        }

        /// <summary>
        /// Bitwise CRC-16 update, least significant bit first. For each of the 8 low bits of data,
        /// the sum shifts right and is XORed with 0x8408 when its outgoing low bit differs from the
        /// data bit. Only the low 8 bits of data are used, so a byte widened to int gives the same
        /// result.
        /// </summary>
        private void CheckSumUpdate(int data)
        {
            for (int i = 0; i < 8; i++)
            {
                bool lowBitDiffers = ((data ^ _checksum) & 1) != 0;
                _checksum >>= 1;

                if (lowBitDiffers)
                {
                    _checksum ^= 0x8408;
                }

                data >>= 1;
            }
        }
    }
}
