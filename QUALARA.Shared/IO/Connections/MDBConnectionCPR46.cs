/*
 * Drives a CPR46 board over a serial port and wraps MDB payloads in its framed protocol: each
 * frame is 0x02, a two-byte big-endian total length, the device byte 0xff, the body, then a 16-bit
 * CRC sent low byte first. Connect opens the port at 38400 baud with space parity and then sends
 * the fixed Wake frame. SendReceive prefixes the payload with 0x9f and three zero bytes and
 * appends a one-byte sum. It then frames the result with BuildCommand and lets _SendReceive read a
 * three-byte header followed by the rest of the reply and verify it. The CRC accumulator is the
 * shared field _checksum, so every build or check resets it first and such calls must not
 * interleave.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using QUALARA.Configuration;
using QUALARA.Configuration.App.Sections;
using QUALARA.Error;
using QUALARA.Log;
using QUALARA.Shared.IO.Connections;

namespace QUALARA.IO.Connections
{
    [Export(typeof(IMDBConnection))]
    public class MDBConnectionCPR46 : IMDBConnection
    {
        /// <summary>
        /// Set only once the port has opened; Connect returns early while it is true and Disconnect
        /// clears it.
        /// </summary>
        private bool _isConnected;
        private SerialConnection _serialConnection;
        /// <summary>
        /// Running CRC register for both CheckSumUpdate overloads; it holds 65535 at the start of
        /// each frame and the CRC once all of the frame's bytes have been fed in.
        /// </summary>
        private int _checksum;

        public MDBConnectionCPR46()
        {
            _isConnected = false;
        }
        /// <summary>
        /// Maps the port number to a device name, e.g. 3 becomes /dev/ttyUSB3 on Linux or COM3
        /// elsewhere; devicePort itself is left unchanged.
        /// </summary>
        public AppError Connect(ref int devicePort)
        {
            string portName;
            if (IsLinux)
            {
                portName = "/dev/ttyUSB" + devicePort.ToString();
            }
            else
            {
                portName = "COM" + devicePort.ToString();
            }

            return Connect(portName);
        }
        private AppError Connect(string serialPath)
        {
            AppError err = AppError.APP_OK;
            if (_isConnected)
            {
                // Nothing to do
                return err;
            }

            // Setup the serial interface
            try
            {
                ComConfiguration comConfig = new ComConfiguration()
                {
                    SerialName = serialPath,
                    DataBits = 8,
                    StopBits = 1,
                    DataRate = 38400,
                    Parity = ComConfiguration.ParityType.Space,
                    ReceiveTimeoutMs = 50
                };

                _serialConnection = new SerialConnection(comConfig);
                err = _serialConnection.Open();
            }
            catch (Exception)
            {
                // Any exception from building or opening the serial connection is reported as
                // MDB_DEVICE_NOT_FOUND instead of being propagated.
                return AppError.MDB_DEVICE_NOT_FOUND;
            }

            // The flag follows only the Open result; whatever Wake returns, the port then counts
            // as connected.
            if (err == AppError.APP_OK)
            {
                // Wake the device
                Wake();

                _isConnected = true;
            }
            return err;
        }
        public AppError Disconnect()
        {
            if (_isConnected)
            {
                try
                {
                    // Exceptions from Close are swallowed, and the flag is cleared and APP_OK
                    // returned in every case, so Disconnect may be called repeatedly.
                    _serialConnection.Close();
                }
                catch (Exception)
                { }
            }

            _isConnected = false;
            return AppError.APP_OK;
        }
        public AppError Wake()
        {
            // Builds the same frame layout as BuildCommand, inline, with a fixed seven-byte body,
            // so count is 6 framing bytes plus 7, giving a length field of 00 0D.
            List<byte> cmd = new List<byte>();
            // 0x02 is control byte to start communication with CPR46, only after connecting, no matter wake or read data, this cmd is needed to first excute
            cmd.Add(2);
            int count = 6 + 7;
            // cmd length
            cmd.Add((byte)((count >> 8) & 0xff));
            cmd.Add((byte)(count & 0xff));

            // device number 0xff is Broadcast, If you want partially broadcasting, set number according to Display.
            cmd.Add((byte)(0xff));

            // Feature number
            cmd.Add((byte)0x72);

            // Instruction code  
            cmd.Add((byte)0x01);

            // Data    
            cmd.Add((byte)0x01);
            cmd.Add((byte)0x42);
            byte laneNumber = (byte)0x14;
            cmd.Add(laneNumber);
            cmd.Add((byte)0x00);
            cmd.Add((byte)0x02);

            //Check Sum   
            _checksum = 65535;
            // The CRC covers every byte from the 0x02 start through the last body byte and is
            // appended low byte first.
            CheckSumUpdate(cmd.ToArray());
            cmd.Add((byte)(_checksum & 0xff));
            cmd.Add((byte)((_checksum >> 8) & 0xff));

            AppError er = _serialConnection.Send(cmd.ToArray(), 0, cmd.Count);
            if (er != AppError.APP_OK)
            {
                return er;
            }
            // Read Response
            byte[] response = new byte[2 + 1];
            // Reads the three-byte header within 50 ms, then the remaining bytes within 200 ms;
            // the reply is only drained here, and its content and CRC are not checked.
            int nRead = 3;
            er = _serialConnection.Receive(response, 0, ref nRead, 50);
            if (er != AppError.APP_OK)
            {
                return er;
            }
            // Length field minus the header already read, e.g. 00 08 leaves 5 more bytes; only a
            // negative result is rejected.
            int nb = (response[1] << 8) + response[2] - 3;
            if (nb < 0)
            {
                return AppError.MDB_FORMAT_ERROR;
            }
            response = new byte[nb];
            nRead = nb;
            er = _serialConnection.Receive(response, 0, ref nRead, 200);
            if (er != AppError.APP_OK)
            {
                return er;
            }
            return AppError.APP_OK;
        }
        /// <summary>
        /// Requires a successful Connect, since _serialConnection is used directly. On APP_OK with
        /// a reply longer than one byte, receiveData is that reply without its final byte;
        /// otherwise it stays null while the error code is still returned.
        /// </summary>
        public AppError SendReceive(byte[] sendData, out byte[] receiveData, int timeoutMs = 0)
        {
            receiveData = null;

            byte[] sdata = BuildMDBCommand(sendData);
            byte[] recdata = null;

            AppError err = _SendReceive(sdata, out recdata, timeoutMs);
            if (err == AppError.APP_OK && recdata != null && recdata.Length > 1)
            {
                receiveData = new byte[recdata.Length - 1];
                Array.Copy(recdata, 0, receiveData, 0, receiveData.Length);
            }
            return err;
        }
        public string InterfaceName { get { return "CPR46"; } }

        /// <summary>
        /// Platform values 4, 6 and 128 are PlatformID.Unix, PlatformID.MacOSX and the value older
        /// Mono used for Unix.
        /// </summary>
        private bool IsLinux
        {
            get
            {
                int p = (int)Environment.OSVersion.Platform;
                return (p == 4) || (p == 6) || (p == 128);
            }
        }
        /// <summary>
        /// Returns the data of a reply whose body, after the three-byte header, starts 00 9F, then
        /// has one more byte, the data, and two CRC bytes.
        /// </summary>
        private AppError _SendReceive(byte[] request, out byte[] response, int timeoutMs)
        {
            const string method = "MDBConnectionCPR46::SendReceive ";
            response = null;

            AppError err = _serialConnection.Send(request, 0, request.Length);
            if (err != AppError.APP_OK)
            {
                return err.Log(0, method);
            }
            AppLog.Debug(15, method, "Send Data: " + Util.ConvertToHexString(request) + "\n");


            string s = "Receive Data: ";
            byte[] rcv = new byte[2 + 1];
            int nRead = 3;
            // timeoutMs, including 0, is passed through to Receive for the header only; the body
            // read below always gets 200 ms.
            err = _serialConnection.Receive(rcv, 0, ref nRead, timeoutMs);
            if (err != AppError.APP_OK)
            {
                return err.Log(0, method);
            }
            s += Util.ConvertToHexString(rcv);


            // Rejects a short header or one not starting with 0x02 before the length field is
            // trusted.
            if (rcv[0] != 0x02 || nRead != 3)
            {
                return AppError.MDB_FORMAT_ERROR.Log(0, method);
            }
            // The CRC is restarted and fed the header here and the body later, so it spans the
            // whole received frame.
            _checksum = 65535;
            CheckSumUpdate(rcv);
            int nb = (rcv[1] << 8) + rcv[2] - 3;
            // nb is the byte count after the header; below 2 there is no room for the 00 9F check.
            if (nb < 2)
            {
                return AppError.MDB_FORMAT_ERROR.Log(0, method);
            }
            rcv = new byte[nb];
            nRead = nb;
            err = _serialConnection.Receive(rcv, 0, ref nRead, 200);
            // The body is logged with the header before its receive error is checked, so a partial
            // read still reaches the debug log.
            s += Util.ConvertToHexString(rcv) + "\n";
            AppLog.Debug(15, method, s);

            if (err != AppError.APP_OK)
            {
                return err.Log(0, method);
            }
            if (rcv[0] != 0x00 || rcv[1] != 0x9f)
            {
                return AppError.MDB_FORMAT_ERROR.Log(0, method);
            }

            // Running the CRC over the frame including its two trailing CRC bytes leaves 0 when
            // that CRC was appended low byte first, as BuildCommand does; any other remainder
            // counts as corruption.
            CheckSumUpdate(rcv);
            if (_checksum != 0)
            {
                return AppError.MDB_CRC_ERROR.Log(0, method);
            }

            // Skips the three leading body bytes and the two CRC bytes, e.g. nb = 9 gives 4 data
            // bytes from index 3; with nb of 5 or less, response stays null yet APP_OK is
            // returned.
            int nr = nb - 5;
            if (nr > 0)
            {
                response = new byte[nr];
                Array.Copy(rcv, 3, response, 0, response.Length);
            }
            return AppError.APP_OK;
        }
        /// <summary>
        /// Example: payload 10 F5 sums to 0x105, the cast keeps 0x05, and the body becomes 9F 00 00
        /// 00 10 F5 05, which BuildCommand frames with length 6 + 7 = 13.
        /// </summary>
        private byte[] BuildMDBCommand(byte[] mdbPayload)
        {   // Send MDB command to CPR46
            List<byte> mdbCmd = new List<byte>();
            // Import note here, for MDB, cmd[0] changed from feature # to command fixed byte 0x9f
            mdbCmd.Add(0x9f);
            mdbCmd.Add(0);
            mdbCmd.Add(0);
            mdbCmd.Add(0);

            mdbCmd.AddRange(mdbPayload);

            // Checksum Byte (sum of the MDB payload)
            ulong sum = 0;
            for (int n = 0; n < mdbPayload.Length; n++)
            {
                sum += mdbPayload[n];
            }
            mdbCmd.Add((byte)(sum));

            // Build the complete DCPL Command packet with the MDB command just created
            return BuildCommand(mdbCmd.ToArray());
        }
        /// <summary>
        /// The start byte, the two length bytes, the device byte and the two CRC bytes make up the
        /// 6 added to the request length, so the big-endian length field counts the whole frame.
        /// </summary>
        private byte[] BuildCommand(byte[] request)
        {   // Send DCPL command to CPR46
            List<byte> cmd = new List<byte>();
            // 0x02 is control byte to start communication with CPR46, only after connecting, no matter wake or read data, this cmd is needed to first excute
            cmd.Add(2);
            int count = 6 + request.Length;
            // cmd length
            cmd.Add((byte)((count >> 8) & 0xff));
            cmd.Add((byte)(count & 0xff));

            // device number 0xff is Broadcast, If you want partially broadcasting, set number according to Display.
            cmd.Add((byte)(0xff));

            cmd.AddRange(request);

            //Check Sum   
            _checksum = 65535;
            // CRC starts at 65535 and covers the start byte through the end of the request, before
            // the two CRC bytes are added.
            CheckSumUpdate(cmd.ToArray());
            cmd.Add((byte)(_checksum & 0xff));
            cmd.Add((byte)((_checksum >> 8) & 0xff));

            // Return the bytes ready to be sent to the CPR46 Board
            return cmd.ToArray();
        }

        /**
         * Compute CRC-16-CCITT One Byte each time
         */
        private void CheckSumUpdate(byte[] array, int startIndex = 0)
        {
            // startIndex lets a caller skip leading bytes; every call in this class feeds whole
            // arrays.
            for (int i = startIndex; i < array.Length; i++)
            {
                CheckSumUpdate(array[i]);
            }
        }
        /// <summary>
        /// Bitwise reflected CRC-16 with polynomial 0x8408: for each of the 8 bits, least
        /// significant first, the register shifts right and is XORed with the polynomial when the
        /// outgoing register bit differs from the data bit. Only the low 8 bits of data are used.
        /// </summary>
        private void CheckSumUpdate(int data)
        {
            for (int j = 0; j < 8; j++)
            {
                bool lowBitDiffers = ((data ^ _checksum) & 1) != 0;
                _checksum >>= 1;
                if (lowBitDiffers)
                    _checksum ^= 0x8408;
                data >>= 1;
            }
        }
    }
}//namesapace
