using PrisaLor.Containers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace PosDeviceListener.Tse
{
    public class SwissBitTse
    {
        private byte[] CredentialSeed = Encoding.ASCII.GetBytes("SwissbitSwissbit");
        private byte[] AdminPuk { get; set; }
        private byte[] AdminPin { get; set; }
        private byte[] TimeAdminPin { get; set; }
        private byte[] TimeAdminPuk { get; set; }
        private string DriveLetter { get; set; }

        public string ClientId { get; set; } = "SwissbitDemo";

        private WormAccess myWorm;
        private List<WormEntry> list;
        private uint numberofBlocks;
        private ulong startedTransactionNumber;
        public WormStatus Status { get; set; }

        public SwissBitTse(IEnumerable<byte> adminPin, IEnumerable<byte> adminPuk, IEnumerable<byte> timeAdminPin, IEnumerable<byte> timeAdminPuk, string devicePath, string clientId)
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
        /// This function can be used for first time setup of a swissbit tse
        /// The Tse will respond with the public key of the Tse.
        /// </summary>
        public void SetupTse(string clientId)
        {
            //Try runSelftest, if the tse is not in create state and is not initialized, the operation will fail
            try
            {
                myWorm.TseRunSelfTest("unknown");
            }
            catch (Exception ex)
            {
            }
            myWorm.TseSetup(CredentialSeed, AdminPuk, AdminPin, TimeAdminPin, clientId);
            UpdateState();
        }

        /// <summary>
        /// Call initTse to connect to a swissbit tse.
        /// The Selftest will be executed and pass.
        /// </summary>
        public void InitTse()
        {
            if (myWorm != null)
            {
                myWorm.Dispose();
                myWorm = null;
            }
            list = null;
            try
            {
                //Connect to tse
                myWorm = new WormAccess(DriveLetter);
                if (Status == null || !Status.PassedSelfTest)
                {
                    Console.WriteLine("TryInitSelftest");
                    myWorm.TseRunSelfTest(ClientId);
                }
                Console.WriteLine("SettingTime");
                SetTime(Now());
                //Set the current time in the tse
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                return;
            }
            UpdateState();
        }

        /// <summary>
        /// Call setTime as often as possible to achieve an exact time log
        /// In general the fiscalization requires that no more then one second difference between the logdates can exists
        /// </summary>
        /// <param name="time">time unix epoc in seconds</param>
        public void SetTime(ulong time)
        {
            //Login to the time admin
            try
            {
                myWorm.Login(WormAccess.WormUserId.TimeAdmin, TimeAdminPin);
                myWorm.SetTime(time);
            }
            catch (Exception ex)
            {
            }
        }

        public void UpdateState()
        {
            Status = new WormStatus();

            try
            {
                Status.PublicKey = myWorm.Info().TsePublicKey();
            }
            catch (Exception e)
            {
            }

            Status.IsInitialized = true;

            Status.ErsActive = myWorm.Info().IsErsInterfaceActive();

            if (myWorm.Info().IsDecommisioned())
            {
                Status.IsDecommissioned = true;
                Status.Exception = "TSE Decomissioned";
                return;
            }

            if (!myWorm.Info().IsInitialized())
            {
                Status.IsInitialized = false;
                Status.PassedSelfTest = false;
                return;
            }

            Status.ErsActive = myWorm.Info().IsErsInterfaceActive();
            Status.HasValidTime = myWorm.Info().HasValidTime();
            Status.PassedSelfTest = myWorm.Info().HasPassedSelftest();
        }

        /// <summary>
        /// Start, process and end a transaction (e.g. printout, display)
        /// array data is fully processed by the worm after returning from this method 
        /// </summary>
        /// <param name="clientId"></param>
        /// <param name="receiptData"></param>
        /// <returns></returns>
        public TransactionResult ExecuteFullTransaction(string clientId, string receiptData)
        {
            string type = "Buchung";

            var receiptBytes = Encoding.ASCII.GetBytes(receiptData);

            var result = myWorm.TransactionStart(clientId, receiptBytes, type);

            var tNum = result.TransactionNumber();

            result = myWorm.TransactionFinish(clientId, tNum, receiptBytes, type);

            var ret = new TransactionResult
            {
                Result = 0,
                LogTime = long.Parse(result.LogTime().ToString()),
                SerialNumber = BitConverter.ToString(result.SerialNumber()).Replace("-", ""),
                SignatureCounter = int.Parse(result.SignatureCounter().ToString()),
                SignatureValue = BitConverter.ToString(result.Signature()).Replace("-", ""),
                TransactionId = int.Parse(result.TransactionNumber().ToString()),
            };

            if (ret.LogTime == 0)
                ret.LogTime = (long)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds;

            return ret;
        }

        public ulong Now()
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
    }
}
