// Stand-in for the closed W.H. Münzprüfer ccTalk SDK "whCcTalkCommunication" (MDB tunnelled over ccTalk),
// used by QUALARA.Shared MDBConnectionCcTalk. Only the members that adapter calls; written from that caller.
// It stands for a bus with no device attached: opening a port that does not exist, or on which no
// ccTalk device answers, reports ccTalkNoReplyReceived, and the device search finds nothing.
using System;
using System.Collections.Generic;
using System.IO.Ports;

namespace whCcTalkCommunication
{
    public enum whCcTalkErrors { ccTalkNoError, ccTalkNoReplyReceived }

    public enum whCcTalkChecksumTypes { SimpleChecksum, CRCChecksum }

    public enum whCcTalkEncryption { NoEncryption }

    public enum whAntiPinSetting { EnableCoinInDispenser, DisableCoinInDispenser }

    public enum whSearchOptions { FastScan }

    public enum whPortTypes { SerialMDB }

    public class whCcTalkComm
    {
        public const byte MdbCashlessAddress = 0x10;

        public struct whMdbDataBlock
        {
            public byte[] Data;
            public int DataLength;

            public whMdbDataBlock(bool init)
            {
                Data = init ? new byte[64] : null;
                DataLength = 0;
            }
        }

        private SerialPort _port;

        public int Port { get; set; }
        public byte Address { get; set; }
        public whCcTalkChecksumTypes ChecksumType { get; set; }
        public whCcTalkEncryption EncryptionMode { get; set; }

        public void InitPINCode(byte[] pin)
        {
        }

        /// <summary>Opens the serial port; no ccTalk device answers in this stand-in.</summary>
        public whCcTalkErrors OpenComm()
        {
            try
            {
                _port = new SerialPort(PortName(Port), 9600);
                _port.Open();
            }
            catch (Exception)
            {
                _port = null;
            }
            CloseComm();
            return whCcTalkErrors.ccTalkNoReplyReceived;
        }

        public void CloseComm()
        {
            if (_port != null && _port.IsOpen)
            {
                _port.Close();
            }
            _port = null;
        }

        internal static string PortName(int port)
        {
            int p = (int)Environment.OSVersion.Platform;
            return (p == 4 || p == 6 || p == 128) ? "/dev/ttyUSB" + port : "COM" + port;
        }
    }

    public class whCashlessComm : whCcTalkComm
    {
        public whCcTalkErrors TalkMdb(whMdbDataBlock send, ref whMdbDataBlock receive, int timeoutMs)
        {
            receive.DataLength = 0;
            return whCcTalkErrors.ccTalkNoReplyReceived;
        }
    }

    public class whPeripheralComm : whCcTalkComm
    {
        public whCcTalkErrors SetupAntiPin(whAntiPinSetting setting)
        {
            return whCcTalkErrors.ccTalkNoReplyReceived;
        }
    }

    public class whCcTalkDeviceList
    {
        public whSearchOptions Options { get; set; }
        public whPortTypes SearchPortType { get; set; }
        public List<whCcTalkComm> CcTalkDevices { get; } = new List<whCcTalkComm>();
        public int Count { get { return CcTalkDevices.Count; } }

        /// <summary>No device answers on any port in this stand-in: the list stays empty.</summary>
        public void SearchDevices(byte[] pin)
        {
            CcTalkDevices.Clear();
        }
    }
}
