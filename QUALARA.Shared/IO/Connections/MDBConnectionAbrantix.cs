/*
 * Talks to an MDB device through a SerialDriver opened on a serial port chosen by number. Each
 * request is passed through that driver and the reply payload is returned. The class is exported
 * through MEF as an IMDBConnection. Connect must succeed before SendReceive, which uses the driver
 * created in Connect.
 */
using Abrantix.MDB2Serial.Common;
using QUALARA.Error;
using System;
using System.ComponentModel.Composition;

namespace QUALARA.IO.Connections
{
    [Export(typeof(IMDBConnection))]
    public class MDBConnectionAbrantix : IMDBConnection
    {
        private bool _isConnected;
        private SerialDriver _serialDriver;

        public MDBConnectionAbrantix()
        {
            _isConnected = false;
        }

        /// <summary>
        /// Builds the device path from the port number: on Linux port 0 gives /dev/ttyUSB0,
        /// elsewhere port 3 gives COM3. devicePort is passed by ref but never changed.
        /// </summary>
        public AppError Connect(ref int devicePort)
        {
            if (IsLinux)
            {
                return Connect("/dev/ttyUSB" + devicePort);
            }
            // else
            return Connect("COM" + devicePort);
        }

        /// <summary>
        /// Returns APP_OK at once when already connected, so a second Connect with a different port
        /// keeps the first driver. Any exception from creating the driver becomes
        /// MDB_DEVICE_NOT_FOUND.
        /// </summary>
        private AppError Connect(string serialPath)
        {
            if (_isConnected)
            {
                return AppError.APP_OK;
            }

            try
            {
                _serialDriver = new SerialDriver(serialPath, 50, 115200);
            }
            catch (Exception)
            {
                return AppError.MDB_DEVICE_NOT_FOUND;
            }

            if (_serialDriver == null)
            {
                return AppError.MDB_DEVICE_NOT_FOUND;
            }

            _isConnected = true;

            return AppError.APP_OK;
        }

        /// <summary>
        /// Shuts down and disposes the driver only while connected, then clears the flag, so a
        /// later Connect creates a new driver.
        /// </summary>
        public AppError Disconnect()
        {
            if (_isConnected)
            {
                _serialDriver.Shutdown();
                _serialDriver.Dispose();
            }

            _isConnected = false;

            return AppError.APP_OK;
        }

        public AppError Wake()
        {
            return AppError.APP_OK;
        }

        /// <summary>
        /// Drops the last byte of the driver's result. For example, a 5-byte result yields 4 bytes,
        /// and a result of 0 or 1 byte yields null. timeoutMs is not used, and the method returns
        /// APP_OK on every path.
        /// </summary>
        public AppError SendReceive(byte[] sendData, out byte[] receiveData, int timeoutMs = 0)
        {
            byte[] result = _serialDriver.SendMessageAwaitCPAckAndPayload(default(CPControlCode), sendData);

            if (result.Length <= 1)
            {
                receiveData = null;
            }
            else
            {
                receiveData = new byte[result.Length - 1];
                Array.Copy(result, 0, receiveData, 0, receiveData.Length);
            }

            return AppError.APP_OK;
        }

        public string InterfaceName
        {
            get { return "AbrantixMDB2Serial"; }
        }

        /// <summary>
        /// Platform values 4 and 6 are PlatformID.Unix and PlatformID.MacOSX; 128 is the value
        /// older Mono runtimes reported for Unix.
        /// </summary>
        private bool IsLinux
        {
            get
            {
                int p = (int)Environment.OSVersion.Platform;
                return (p == 4) || (p == 6) || (p == 128);
            }
        }
    }
}
