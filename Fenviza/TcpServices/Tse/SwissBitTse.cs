/*
 * Drives a TSE device through a WormAccess handle opened on a drive letter taken from the device
 * path. The constructor stores the PINs and PUKs and calls InitTse. InitTse reopens the handle,
 * runs a self-test if Status has not recorded a pass, sets the clock as time admin, and refreshes
 * Status through UpdateState. SetupTse does the device setup. ExecuteFullTransaction signs a
 * receipt by starting and finishing a transaction in one call. Several device errors are
 * swallowed, so callers often learn of problems only through Status.
 */
using System;
using System.Text;
using System.Security.AccessControl;
using System.Collections.Generic;
using System.Linq;

namespace Fenviza.TcpServices.Tse
{
    public class SwissBitTse
    {
        private WormAccess myWorm;
        private List<WormEntry> list;
        private uint numberofBlocks;
        private UInt64 startedTransactionNumber;
        public string ClientId { get; set; } = "SwissbitDemo";
        private byte[] CredentialSeed = Encoding.ASCII.GetBytes("SEED_PLACEHOLDER");

        private byte[] AdminPuk { get; set; }
        private byte[] AdminPin { get; set; }
        private byte[] TimeAdminPin { get; set; }
        private byte[] TimeAdminPuk { get; set; }
        private char DriveLetter { get; set; }

        public Containers.WormStatus Status { get; set; }

        public SwissBitTse(IEnumerable<byte> adminPin, IEnumerable<byte> adminPuk, IEnumerable<byte> timeAdminPin, IEnumerable<byte> timeAdminPuk, string devicePath, string clientId)
        {
            AdminPin = adminPin.ToArray();
            AdminPuk = adminPuk.ToArray();
            TimeAdminPin = timeAdminPin.ToArray();
            TimeAdminPuk = timeAdminPuk.ToArray();
            // Keeps only the first character, so "E:\" yields 'E'; an empty path throws here.
            DriveLetter = devicePath[0];
            ClientId = clientId;
            InitTse();
        }

        public void SetupTse(string clientId)
        {
            try
            {
                // The self-test outcome is ignored, so setup goes ahead even when the test fails.
                myWorm.TseRunSelfTest("unknown");
            }
            catch (Exception) { }
            myWorm.TseSetup(CredentialSeed, AdminPuk, AdminPin, TimeAdminPin, clientId);
            UpdateState();
        }

        public void InitTse()
        {
            // Disposes any earlier handle before a new one is opened.
            if (myWorm != null)
            {
                myWorm.Dispose();
                myWorm = null;
            }
            list = null;

            try
            {
                myWorm = new WormAccess(DriveLetter);
                if (Status == null || !Status.PassedSelfTest)
                {
                    myWorm.TseRunSelfTest(ClientId);
                }
                SetTime(Now());
            }
            catch (Exception)
            {
                // On any failure UpdateState is skipped, so Status keeps its previous value, which
                // is null before the first successful call.
                return;
            }
            UpdateState();
        }

        public void SetTime(UInt64 time)
        {
            try
            {
                // Setting the time needs a time-admin login first; a failure in either step is
                // ignored.
                myWorm.Login(WormAccess.WormUserId.TimeAdmin, TimeAdminPin);
                myWorm.SetTime(time);
            }
            catch (Exception)
            {
            }
        }

        public void UpdateState()
        {
            // A fresh status object replaces the old one, so any field not reached below keeps its
            // default.
            Status = new Containers.WormStatus();
            try
            {
                Status.PublicKey = myWorm.Info().TsePublicKey();
            }
            catch (Exception) { }
            Status.IsInitialized = true;
            Status.ErsActive = myWorm.Info().IsErsInterfaceActive();
            // A decommissioned device returns early with IsInitialized still true and the time and
            // self-test flags left false.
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

        public TransactionResult ExecuteFullTransaction(string clientId, string receiptData)
        {
            var receiptType = "Buchung";
            // ASCII encoding turns each non-ASCII character into '?', so such receipts are signed
            // in that altered form.
            var rec = Encoding.ASCII.GetBytes(receiptData);
            var result = this.myWorm.TransactionStart(clientId, rec, receiptType);
            var tn = result.TransactionNumber();

            // Finish reuses the transaction number from the start step, with the same data and
            // receipt type.
            result = this.myWorm.TransactionFinish(clientId, tn, rec, receiptType);
            // Serial number and signature are written as uppercase hex with the dashes removed,
            // unlike the lowercase hex and Base64 used by the ToResult extensions.
            var ret = new TransactionResult {
                Result = 0,
                LogTime = long.Parse(result.LogTime().ToString()),
                SerialNumber = BitConverter.ToString(result.SerialNumber()).Replace("-", ""),
                SignatureCounter = int.Parse(result.SignatureCounter().ToString()),
                SignatureValue =  BitConverter.ToString(result.Signature()).Replace("-", ""),
                TransactionId = int.Parse(result.TransactionNumber().ToString())
            };
            return ret;
        }

        public UInt64 Now()
        {
            // Unix time in whole seconds; the cast drops the fractional part.
            return (UInt64)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
        }
    }

    /// <summary>
    /// Result and SyncExpirationDate are never set by the ToResult extensions, so they stay 0 in
    /// results built there.
    /// </summary>
    public class TransactionResult
    {
        public Int64 LogTime { get; set; }
        public string SerialNumber { get; set; }
        public Int32 SignatureCounter { get; set; }
        public string SignatureValue { get; set; }
        public Int32 TransactionId { get; set; }
        public Int32 Result { get; set; }
        public Int64 SyncExpirationDate { get; set; }
    }
}
