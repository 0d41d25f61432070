/*
 * Talks MDB through a ccTalk bridge using the whCcTalkCommunication library, which does the
 * framing. Connect opens a peripheral object at address 80 and a cashless object at the library's
 * MDB cashless address on the same port. If the first port fails it scans for another, and it
 * keeps both objects only when the cashless link opens. SendReceive then passes raw MDB bytes
 * through the cashless object's TalkMdb, while Wake pulses the peripheral's anti-pin setting.
 * Disconnect closes and drops both objects.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading;
using QUALARA.Error;
using whCcTalkCommunication;

namespace QUALARA.IO.Connections
{
    [Export(typeof(IMDBConnection))]
    public class MDBConnectionCcTalk : IMDBConnection
    {
        private bool _isConnected;
        private whCashlessComm _currCashless;
        private whPeripheralComm _currPeripheral;

        public MDBConnectionCcTalk()
        {
            _isConnected = false;
        }
        /// <summary>
        /// devicePort is in-out: after a failed first open it is overwritten by SearchCcTalk with
        /// the port found, or with -1 when none was found.
        /// </summary>
        public AppError Connect(ref int devicePort)
        {
            if (_isConnected)
            {
                return AppError.APP_OK;
            }

            byte[] password = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
            // Both errors start as no-reply, so a failed peripheral open also counts as a failed
            // cashless open in the cleanup below.
            whCcTalkErrors err = whCcTalkErrors.ccTalkNoReplyReceived;
            whCcTalkErrors err2 = whCcTalkErrors.ccTalkNoReplyReceived;

            _currCashless = new whCashlessComm()
            {
                Port = devicePort,
                Address = whCcTalkComm.MdbCashlessAddress,
                ChecksumType = whCcTalkChecksumTypes.CRCChecksum,
                EncryptionMode = whCcTalkEncryption.NoEncryption,
            };
            // Both objects get the same six-byte PIN, also used by SearchCcTalk.
            _currCashless.InitPINCode(password);

            _currPeripheral = new whPeripheralComm()
            {
                Port = devicePort,
                Address = 80,
                ChecksumType = whCcTalkChecksumTypes.CRCChecksum,
                EncryptionMode = whCcTalkEncryption.NoEncryption,
            };
            _currPeripheral.InitPINCode(password);


            // The peripheral is opened first; the cashless object is tried only once the
            // peripheral is open.
            err = _currPeripheral.OpenComm();
            if (err != whCcTalkErrors.ccTalkNoError)
            {
                // Search for devices
                devicePort = SearchCcTalk();
                if (devicePort != -1)
                {
                    _currCashless.Port = devicePort;
                    _currPeripheral.Port = devicePort;

                    err = _currPeripheral.OpenComm();
                }
            }

            if (err == whCcTalkErrors.ccTalkNoError)
            {
                err2 = _currCashless.OpenComm();
                // If the cashless link will not open, the anti-pin setting is held on for 500 ms
                // and then turned off, as Wake does. Up to 10 further attempts follow, each failed
                // one closed and followed by 400 ms, so this path can take 4.5 seconds or more.
                if (err2 != whCcTalkErrors.ccTalkNoError)
                {
                    // Setup the antipin
                    _currPeripheral.SetupAntiPin(whAntiPinSetting.EnableCoinInDispenser);
                    System.Threading.Thread.Sleep(500);
                    _currPeripheral.SetupAntiPin(whAntiPinSetting.DisableCoinInDispenser);

                    // try 10 times to open communications
                    int tries = 10;
                    for (int i = 0; i < tries; i++)
                    {
                        err2 = _currCashless.OpenComm();
                        if (err2 == whCcTalkErrors.ccTalkNoError)
                        {
                            break;
                        }
                        _currCashless.CloseComm();
                        System.Threading.Thread.Sleep(400);
                    }
                }
            }

            // Release cashless object if connection fails
            if (err2 != whCcTalkErrors.ccTalkNoError)
            {
                // The peripheral is closed only if it was opened; nulling both references is what
                // the check below reports as MDB_DEVICE_NOT_FOUND.
                if (err == whCcTalkErrors.ccTalkNoError)
                {
                    _currPeripheral.CloseComm();
                }
                _currPeripheral = null;
                _currCashless = null;
            }

            if (_currCashless == null)
            {
                return AppError.MDB_DEVICE_NOT_FOUND;
            }

            _isConnected = true;
            return AppError.APP_OK;
        }
        public AppError Disconnect()
        {
            // Both objects are closed and released, and the flag is cleared and APP_OK returned
            // whether or not a connection existed.
            if (_isConnected)
            {
                if (_currCashless != null)
                {
                    _currCashless.CloseComm();
                    _currCashless = null;
                }
                if (_currPeripheral != null)
                {
                    _currPeripheral.CloseComm();
                    _currPeripheral = null;
                }
            }
            _isConnected = false;
            return AppError.APP_OK;
        }
        public AppError Wake()
        {
            // Does nothing without a peripheral object and returns APP_OK either way; otherwise it
            // holds the anti-pin setting enabled for 500 ms before disabling it.
            if (_currPeripheral != null)
            {
                _currPeripheral.SetupAntiPin(whAntiPinSetting.EnableCoinInDispenser);
                Thread.Sleep(500);
                _currPeripheral.SetupAntiPin(whAntiPinSetting.DisableCoinInDispenser);
            }
            return AppError.APP_OK;
        }
        /// <summary>
        /// Requires a successful Connect, since _currCashless is used without a null check.
        /// timeoutMs goes straight to TalkMdb. A reply with DataLength 0 gives APP_OK with a null
        /// receiveData, and every library error becomes MDB_SEND_RECEIVE_ERROR.
        /// </summary>
        public AppError SendReceive(byte[] sendData, out byte[] receiveData, int timeoutMs = 0)
        {
            whCcTalkComm.whMdbDataBlock recDB = new whCcTalkComm.whMdbDataBlock(true);
            whCcTalkComm.whMdbDataBlock sentDB = new whCcTalkComm.whMdbDataBlock(true);
            sentDB.Data = sendData;
            sentDB.DataLength = sendData.Length;

            whCcTalkErrors err = _currCashless.TalkMdb(sentDB, ref recDB, timeoutMs);
            receiveData = null;
            if (err == whCcTalkErrors.ccTalkNoError)
            {
                if (recDB.DataLength > 0)
                {
                    receiveData = new byte[recDB.DataLength];
                    Array.Copy(recDB.Data, receiveData, recDB.DataLength);
                }
                return AppError.APP_OK;
            }
            return AppError.MDB_SEND_RECEIVE_ERROR;
        }

        /// <summary>
        /// Returns the port number with the cashless device or -1 if not found
        /// </summary>
        /// <returns></returns>
        private int SearchCcTalk()
        {
            // Fast-scans serial MDB ports and returns the port of the first listed device that
            // opens. That device is closed again at once so Connect can open its own objects on
            // the port.
            byte[] password = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

            // use faster scan algorithm
            int res = -1;
            whCcTalkDeviceList result = new whCcTalkDeviceList()
            {
                Options = whSearchOptions.FastScan,
                SearchPortType = whPortTypes.SerialMDB,
            };
            result.SearchDevices(password);
            for (int idx = 0; idx < result.Count; idx++)
            {
                if (result.CcTalkDevices[idx].OpenComm() == whCcTalkErrors.ccTalkNoError)
                {
                    res = result.CcTalkDevices[idx].Port;
                    result.CcTalkDevices[idx].CloseComm();
                    break;
                }
            }
            return res;
        }
        public string InterfaceName { get { return "CcTalkMDB"; } }
    }
}//namespace
