using PrisaLor.Containers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace PosDeviceListener.Tse
{
    public class SwissWorm
    {
        private byte[] CredentialSeed = Encoding.ASCII.GetBytes("SwissbitSwissbit");
        private WormStore worm { get; set; }
        private byte[] AdminPuk { get; set; }
        private byte[] AdminPin { get; set; }
        private byte[] TimeAdminPin { get; set; }
        private byte[] TimeAdminPuk { get; set; }
        private string DriveLetter { get; set; }

        public string ClientId { get; set; } = "SwissbitDemo";

        public string Exception { get; set; } = "";

        public WormStatus Status { get; set; }

        //Timeadmin actions can not be executed before we have synced the time of the device
        public static ulong Now()
        {
            try
            {
                DateTime utcTime = DateTime.UtcNow;
                TimeSpan t = (utcTime - new DateTime(1970, 1, 1));
                return (ulong)t.TotalSeconds;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error Getting UTC Time");
                throw;
            }
        }

        public SwissWorm(IEnumerable<byte> adminPin, IEnumerable<byte> adminPuk, IEnumerable<byte> timeAdminPin, IEnumerable<byte> timeAdminPuk, string devicePath, string clientId)
        {
            AdminPin = adminPin.ToArray();
            AdminPuk = adminPuk.ToArray();
            TimeAdminPin = timeAdminPin.ToArray();
            TimeAdminPuk = timeAdminPuk.ToArray();
            DriveLetter = devicePath;
            ClientId = clientId;
            InitTse();
        }

        /// <summary>
        /// start tse
        /// </summary>
        private void InitTse()
        {
            if (worm != null)
            {
                worm.Dispose();
                worm = null;
            }


            try
            {
                //Connect to tse
                worm = new WormStore(DriveLetter + ":");

                if (Status == null || !worm.info().hasPassedSelfTest())
                {
                    Console.WriteLine("TryInitSelftest");
                    worm.tse_runSelfTest(ClientId);
                }
                Console.WriteLine("SettingTime");

                if (!SetTime(Now()))
                    throw new Exception("time set fail");

                //Set the current time in the tse
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                if (worm == null)
                    throw;
            }

            UpdateState();
        }

        public void ResetAdminPin(byte[] puk, byte[] newPin)
        {
            worm.user_unblock(WormUserId.Admin, puk, newPin);
        }

        /// <summary>
        /// start for first use
        /// use this before starttse
        /// </summary>
        /// <param name="clientId"></param>
        public void SetupTse(string clientId)
        {
            worm.tse_setup(CredentialSeed, AdminPuk, AdminPin, TimeAdminPin, clientId);
            UpdateState();
        }

        /// <summary>
        /// sets or syncs time
        /// </summary>
        /// <param name="time">utc in seconds</param>
        public bool SetTime(ulong time)
        {
            try
            {
                worm.user_login(WormUserId.TimeAdmin, TimeAdminPin);
                worm.tse_updateTime(time);
                worm.user_logout(WormUserId.TimeAdmin);
                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// execute a standard tse transaction
        /// the tse does not allow overlapping transactions
        /// also: after running a transaction, call the worms selftest function, to ensure full initialization of the device
        /// selftest should be done during close of a productive transaction between starts, becasue it mights take some time, but should not be neccessary
        /// </summary>
        /// <param name="clientId">client id</param>
        /// <param name="receiptData">data which is transmitted to the tse</param>
        /// <returns></returns>
        public TransactionResult ExecuteFullTransaction(string clientId, string receiptData)
        {
            string type = "Buchung";

            var receiptBytes = Encoding.ASCII.GetBytes(receiptData);

            var result = worm.transaction_start(clientId, receiptBytes, type);

            var tNum = result.transactionNumber();

            result = worm.transaction_finish(clientId, tNum, receiptBytes, type);

            var ret = new TransactionResult
            {
                Result = 0,
                LogTime = long.Parse(result.logTime().ToString()),
                SerialNumber = BitConverter.ToString(result.serialNumber()).Replace("-", ""),
                SignatureCounter = int.Parse(result.signatureCounter().ToString()),
                SignatureValue = BitConverter.ToString(result.signature()).Replace("-", ""),
                TransactionId = int.Parse(result.transactionNumber().ToString()),
            };

            if (ret.LogTime == 0)
                ret.LogTime = (long)DateTime.UtcNow.Subtract(new DateTime(1970,1,1)).TotalMilliseconds;

            return ret;
        }

        /// <summary>
        /// update tse remote object to get the current state from it
        /// </summary>
        public void UpdateState()
        {
            Status = new WormStatus();

            try
            {
                Status.PublicKey = Convert.ToBase64String(worm.info().tsePublicKey());
            }
            catch (Exception)
            {
            }

            Status.IsInitialized = true;

            Status.ErsActive = worm.info().isCtssInterfaceActive();

            if (worm.info().initializationState() == WormInitializationState.Decommissioned)
            {
                Status.IsDecommissioned = true;
                Status.Exception = "TSE Decomissioned";
                return;
            }

            if (worm.info().initializationState() != WormInitializationState.Initialized)
            {
                Status.IsInitialized = false;
                Status.PassedSelfTest = false;
                return;
            }

            Status.HasValidTime = worm.info().hasValidTime();
            Status.PassedSelfTest = worm.info().hasPassedSelfTest();
        }
    }

}
