/*
 * Wraps functions of the native se-api-c.dll library through P/Invoke and adds managed helpers
 * around them. Each helper copies byte arrays into unmanaged buffers, calls the export, copies any
 * buffer the library returns back into managed memory and frees it. FirstBootSetup runs a fixed
 * chain of steps: PIN setup, Admin login, initialization, TimeAdmin login, time update, ERS-to-key
 * mapping and a deactivate/activate cycle. It stops at the first failing step with a message in
 * TseStatus.Exception. GetStatus collects counters, memory figures, the public key and
 * ASN.1-decoded mapping and algorithm data into one TseStatus. Instance state holds the device
 * path, the credentials and the last sync time; AdminPin is static, so the static Admin helpers
 * can fall back on it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;

using PrisaLor.Containers;

namespace PosDeviceListener.Tse
{
    /// <summary>
    /// Mixes instance members (device path, credentials, LastSync) with static wrappers. The static
    /// wrappers can be called without an instance, but then see only the static AdminPin.
    /// </summary>
    public class TseNativeApi
    {
        /// <summary>
        /// Opened with the stored DevicePath by the parameterless OpenDirect wrapper, which passes
        /// a timeout of 5000.
        /// </summary>
        [DllImport("se-api-c.dll", EntryPoint = "se_openDirect", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int OpenDirect(string devicePath, uint timeout);

        /// <summary>
        /// Declarations without a CallingConvention use the platform default (Winapi), and those
        /// without a CharSet marshal strings with the default set.
        /// </summary>
        [DllImport("se-api-c.dll", EntryPoint = "se_close")]
        public static extern int Close();

        [DllImport("se-api-c.dll", EntryPoint = "se_getPinStatus", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        private static extern int GetPinStatus(ref byte pinState);

        /// <summary>
        /// Takes four pointer/length pairs. The public overload of the same name fills them from
        /// byte arrays and frees them after the call.
        /// </summary>
        [DllImport("se-api-c.dll", EntryPoint = "se_initializePinValues", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        private static extern int InitializePinValues(IntPtr adminPin, uint adminPinLength, IntPtr adminPuk, uint adminPukLength,
            IntPtr timeAdminPin, uint timeAdminPinLength, IntPtr timeAdminPuk, uint timeAdminPukLength);

        /// <summary>
        /// Strings are marshalled as ANSI, and each length argument is passed explicitly next to
        /// its string. The struct is filled by the library and turned into a TransactionResult by
        /// the StartTransaction wrapper.
        /// </summary>
        [DllImport("se-api-c.dll", EntryPoint = "se_startTransaction", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        private static extern int StartTransaction(string clientId, uint clientIdLength, string processData, uint processDataLength,
            string processType, uint processTypeLength, string additionalData, uint additionalDataLength, out se_start_transaction_result_t transactionResult);

        [DllImport("se-api-c.dll", EntryPoint = "se_updateTransaction", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        private static extern int UpdateTransaction(string clientId, uint clientIdLength, uint transactionId, string processData, uint processDataLength,
            string processType, uint processTypeLength, out se_update_transaction_result_t transactionResult);

        [DllImport("se-api-c.dll", EntryPoint = "se_finishTransaction", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        private static extern int FinishTransaction(string clientId, uint clientIdLength, uint transactionId,
            string processData, uint processDataLength, string processType, uint processTypeLength,
            string additionalData, uint additionalDataLength, out se_finish_transaction_result_t transactionResult);

        [DllImport("se-api-c.dll", EntryPoint = "se_initialize")]
        public static extern int Initialize();

        [DllImport("se-api-c.dll", EntryPoint = "se_deactivateTSE")]
        public static extern int DeactivateTse();

        [DllImport("se-api-c.dll", EntryPoint = "se_activateTSE")]
        public static extern int ActivateTse();

        /// <summary>
        /// The key is passed as a raw pointer plus length. The byte[] overload of MapErsToKey
        /// allocates and frees that buffer.
        /// </summary>
        [DllImport("se-api-c.dll", EntryPoint = "se_mapERStoKey", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        private static extern int MapErsToKey(string clientId, uint clientIdLength, IntPtr serialNumberKey, uint serialNumberLength);

        /// <summary>
        /// FirstBootSetup passes initData.Date divided by 1000 here, while SetTime passes its
        /// argument unchanged.
        /// </summary>
        [DllImport("se-api-c.dll", EntryPoint = "se_updateTime")]
        public static extern int UpdateTime(long unixTime);

        [DllImport("se-api-c.dll", EntryPoint = "se_getMaxNumberOfClients")]
        private static extern int GetMaxClients(ref uint maxClients);

        [DllImport("se-api-c.dll", EntryPoint = "se_getCurrentNumberOfClients")]
        private static extern int GetCurrentClients(ref uint currentClients);

        [DllImport("se-api-c.dll", EntryPoint = "se_getMaxNumberOfTransactions")]
        private static extern int GetMaxTransactions(ref uint maxTransactions);

        [DllImport("se-api-c.dll", EntryPoint = "se_getCurrentNumberOfTransactions")]
        private static extern int GetNumberOfCurrentTransactions(ref uint currentTransactions);

        /// <summary>
        /// Writes into a private int-backed enum, so the native side fills a 4-byte value.
        /// </summary>
        [DllImport("se-api-c.dll", EntryPoint = "se_getSupportedTransactionUpdateVariants")]
        private static extern int GetSupportedUpdateVariants(ref TseNativeApi.UpdateVariants updateVariants);

        [DllImport("se-api-c.dll", EntryPoint = "se_authenticateUser", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        private static extern int AuthenticateUser(string userName, uint userNameLength, IntPtr userPin, uint pinLength, ref AuthenticationResult authResult, ref short remainingTries);

        [DllImport("se-api-c.dll", EntryPoint = "se_unblockUser", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        private static extern int UnblockUser(string userName, uint userNameLength, IntPtr userPuk, uint userPukLength, IntPtr freshUserPin, uint userPinLength, ref UnblockResult authResult);

        [DllImport("se-api-c.dll", EntryPoint = "se_logOut", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        private static extern int Logout(string userName, uint userNameLength);

        [DllImport("se-api-c.dll", EntryPoint = "se_getTimeSyncVariant", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        private static extern int GetSyncVariants(ref SyncVariants variants);

        [DllImport("se-api-c.dll", EntryPoint = "se_getTimeSyncInterval", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        private static extern int GetSyncInterval(ref uint interval);

        [DllImport("se-api-c.dll", EntryPoint = "se_getWearIndicator", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        private static extern int GetWearIndicator(ref uint indicator);

        /// <summary>
        /// The library returns a pointer and a length. ExportSerialNumbers copies that many bytes
        /// and then releases the pointer with FreeHGlobal.
        /// </summary>
        [DllImport("se-api-c.dll", EntryPoint = "se_exportSerialNumbers", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        private static extern int ExportSerialNumbers(ref IntPtr serialNumbers, ref uint serialNumbersLength);

        [DllImport("se-api-c.dll", EntryPoint = "se_getCertificateExpirationDate", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        private static extern int GetCertificateExpirationDate(IntPtr serialNumbers, uint serialNumbersLength, ref long expirationDate);

        /// <summary>
        /// Unlike the other buffer exports, the length is a long here. GetPublicKey narrows it with
        /// Convert.ToInt32 before copying.
        /// </summary>
        [DllImport("se-api-c.dll", EntryPoint = "se_exportPublicKey", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        private static extern int GetPublicKey(IntPtr serialNumber, uint serialNumberLength, ref IntPtr publicKey, ref long publicKeyLength);

        [DllImport("se-api-c.dll", EntryPoint = "se_getERSMappings", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        private static extern int GetErsMappings(ref IntPtr mappingsData, ref uint mappingsLength);

        [DllImport("se-api-c.dll", EntryPoint = "se_getSignatureAlgorithm", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        private static extern int GetSignatureAlgorithm(ref IntPtr signatureAlgorithm, ref uint signatureAlgorithmLength);

        [DllImport("se-api-c.dll", EntryPoint = "se_getTransactionCounter", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        private static extern int GetTransactionCounter(ref uint counter);

        [DllImport("se-api-c.dll", EntryPoint = "se_getOpenTransactions", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        private static extern int GetOpenTransactions(ref IntPtr transactionBuffer, ref uint bufferLength);

        [DllImport("se-api-c.dll", EntryPoint = "se_getSignatureCounter", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        private static extern int GetSignatureCounter(IntPtr serialNumber, uint serialNumberLength, ref uint signatureCounter);

        [DllImport("se-api-c.dll", EntryPoint = "se_getTotalLogMemory", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        private static extern int GetTotalMemory(ref ulong counter);

        [DllImport("se-api-c.dll", EntryPoint = "se_getAvailableLogMemory", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        private static extern int GetAvailableMemory(ref ulong counter);

        [DllImport("se-api-c.dll", EntryPoint = "se_exportCertificates", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        private static extern int ExportCertificates(ref IntPtr certificates, ref uint certificatesLength);

        /// <summary>
        /// Filter arguments for the export; the ExportLog wrapper supplies defaults for all of them
        /// except clientId.
        /// </summary>
        [DllImport("se-api-c.dll", EntryPoint = "se_exportData", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        private static extern int ExportLog(string clientId, uint clientIdLength, uint transactionNumber, uint startTransactionNumber, uint endTransactionNumber, long startDate, long endDate, int maximumNumberRecords,
            ref IntPtr data, ref uint dataLength);

        [DllImport("se-api-c.dll", EntryPoint = "se_getUniqueId", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        private static extern int GetUniqueId(ref uint id);

        [DllImport("se-api-c.dll", EntryPoint = "se_getCertificationId", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        private static extern int GetCertificationId(ref IntPtr certificate, ref uint certificateLength);

        /// <summary>
        /// Static, so every instance shares it, and the last full constructor to run sets it.
        /// ActivateTse and the string overload of MapErsToKey use it when no credential is given.
        /// </summary>
        private static byte[] AdminPin { get; set; }

        private byte[] AdminPuk { get; set; }

        /// <summary>
        /// Used by SetTime when the caller passes no TimeAdmin credential.
        /// </summary>
        private byte[] TimeAdminPin { get; set; }

        private byte[] TimeAdminPuk { get; set; }

        /// <summary>
        /// Set by SetTime and stays 0 until then. GetStatus and ExecuteFullTransaction add the sync
        /// interval to it and multiply by 1000 to get SyncExpirationDate.
        /// </summary>
        private long LastSync { get; set; }

        private string DevicePath { get; set; }

        /// <summary>
        /// Raw serial export cached by GetStatus. The certificate, public key and signature counter
        /// helpers each read 32 bytes from offset 6 of this buffer.
        /// </summary>
        private byte[] SerialNumbers { get; set; }

        private byte[] PublicKey { get; set; }

        /// <summary>
        /// Becomes true only through the constructor that receives the credentials.
        /// </summary>
        public bool Initialized { get; set; } = false;

        /// <summary>
        /// Materializes each enumerable into an array with ToArray, so a null argument throws
        /// ArgumentNullException before any state is set. This also overwrites the shared static
        /// AdminPin.
        /// </summary>
        public TseNativeApi(IEnumerable<byte> adminPin, IEnumerable<byte> adminPuk, IEnumerable<byte> timeAdminPin, IEnumerable<byte> timeAdminPuk, string devicePath)
        {
            AdminPin = adminPin.ToArray();
            AdminPuk = adminPuk.ToArray();
            TimeAdminPin = timeAdminPin.ToArray();
            TimeAdminPuk = timeAdminPuk.ToArray();
            DevicePath = devicePath;
            Initialized = true;
        }

        /// <summary>
        /// Stores only the path. The instance credential properties stay null, and the static
        /// AdminPin keeps whatever an earlier full constructor stored.
        /// </summary>
        public TseNativeApi(string devicePath)
        {
            DevicePath = devicePath;
        }

        /// <summary>
        /// Reads top-level ASN.1 objects one after another until ReadObject returns null, so empty
        /// input yields an empty array. Each object must be a sequence whose first element is
        /// itself a sequence, and elements 0 and 1 of that inner sequence are joined with "_=_".
        /// For example, an inner pair printing as A and B gives "A_=_B", using BouncyCastle's
        /// ToString for each element.
        /// </summary>
        private static string[] GetMappings(byte[] asnEncoded)
        {
            var container = new List<string>();
            using (var ms = new MemoryStream(asnEncoded))
            {
                var asn1Decoder = new Asn1InputStream(ms);
                Asn1Object decoded;
                while ((decoded = asn1Decoder.ReadObject()) != null)
                {
                    // Throws if an object is not a sequence or the inner sequence has fewer than
                    // two elements. One malformed entry aborts the whole decode.
                    var asn = (Asn1Sequence) Asn1Sequence.GetInstance(decoded)[0];
                    var tse = asn[0];
                    var csp = asn[1];
                    container.Add(tse + "_=_" + csp);                   
                }
            }
            return container.ToArray();
        }

        /// <summary>
        /// Decodes only the first top-level object (the loop breaks after one pass). Its first
        /// element must be an object identifier, which is returned in dotted string form. Empty
        /// input returns string.Empty.
        /// </summary>
        private static string GetAlgorithm(byte[] asnEncoded)
        {
            var algo = string.Empty;
            using (var ms = new MemoryStream(asnEncoded))
            {
                var asn1Decoder = new Asn1InputStream(ms);
                Asn1Object decoded;
                while ((decoded = asn1Decoder.ReadObject()) != null)
                {
                    algo = DerObjectIdentifier.GetInstance(Asn1Sequence.GetInstance(decoded)[0]).ToString();
                    break;
                }
            }
            return algo;
        }

        /// <summary>
        /// Re-exports the serial numbers on each call and stores them in SerialNumbers before the
        /// key-dependent queries run. Those queries need at least 38 bytes (offset 6 plus 32), or
        /// Array.Copy/Marshal.Copy throws.
        /// </summary>
        public TseStatus GetStatus()
        {
            SerialNumbers = ExportSerialNumbers();
            var serialNumberTmp = new byte[32];
            Array.Copy(SerialNumbers, 6, serialNumberTmp, 0, 32);

            // Read once so that the reported SyncInterval and the expiry computed from it match.
            var syncInterval = GetSyncInterval();
            

            // Most getters discard the native return code, so a failed query shows up as the
            // seeded value (usually 0) rather than as an error. For example, with LastSync 1,000
            // and interval 300, SyncExpirationDate is (1,000 + 300) * 1000 = 1,300,000.
            return new TseStatus
            {
                MaxClients = GetMaxClients(),
                CurrentClients = GetCurrentClients(),
                MaxConcurrentTransactions = GetMaxTransactions(),
                CurrentTransactions = GetNumberOfCurrentTransactions(),
                UpdateVariants = GetSupportedUpdateVariants(),
                SyncVariants = GetSyncVariants(),
                SyncInterval = syncInterval,
                SyncExpirationDate = (LastSync + syncInterval) * 1000,
                WearIndicator = GetWearIndicator(),
                ExpiryDate = GetCertificateExpirationDate(SerialNumbers) * 1000,
                PublicKey = GetPublicKey(SerialNumbers).ToHexString(),
                ErsMappings = GetMappings(GetErsMappings()),
                SignatureAlgorithm = GetAlgorithm(GetSignatureAlgorithm()),
                TransactionCounter = GetTransactionCounter(),
                OpenTransactions = GetOpenTransactions(),
                SignatureCounter = GetSignatureCounter(SerialNumbers),
                TotalMemory = GetTotalMemory(),
                AvailableMemory = GetAvailableMemory()
            };
        }

        /// <summary>
        /// Static pass-through to ExportCertificates, returned as the raw byte array.
        /// </summary>
        public static IEnumerable<byte> GetCertificateExport()
        {
            return ExportCertificates();
        }

        /// <summary>
        /// Forwards every filter field of the request unchanged to ExportLog, so the request's
        /// values replace all of ExportLog's defaults.
        /// </summary>
        public static IEnumerable<byte> GetLogExport(TseExportRequest request)
        {
            return ExportLog(request.ClientId, request.TransactionNumber, request.StartTransactionNumber, request.EndTransactionNumber, request.StartDate, request.EndDate, request.MaximumNumberRecords);
        }

        /// <summary>
        /// Each step returns immediately with a message naming that step plus the native code. The
        /// order matters: pins must exist before the Admin login, and Initialize, the ERS mapping
        /// and the activation cycle run while that Admin session is open.
        /// </summary>
        public TseStatus FirstBootSetup(InitTse initData)
        {
            var result = new TseStatus();

            byte pinState = 0;
            Console.WriteLine("GetPintStatus");
            // A nonzero return means the state could not be read, so nothing further is attempted.
            var errorCode = GetPinStatus(ref pinState);
            Console.WriteLine("Result = " + errorCode);

            if (errorCode != 0)
            {
                result.Exception = "PinStateUnreadable Code:" + errorCode;
                return result;
            }

            // A pin state of 0 is reported as "AlreadyInitialized" together with the current
            // serial number, and no setup is performed. Any other value continues into setup.
            if (pinState == 0)
            {
                var serialNumbersTemp = ExportSerialNumbers();

                // An empty export would make the 38-byte copy below throw, so it is reported
                // instead.
                if (serialNumbersTemp.Length == 0)
                {
                    Console.WriteLine("SerialNumbersUnreadable Code:" + errorCode);
                    result.Exception = "SerialNumbersUnreadable Code:" + errorCode;
                    return result;
                }
                
                // The reported serial is the 32 bytes at offset 6 of the export, formatted by
                // ToHexString. The same slicing appears in GetStatus, MapErsToKey and the
                // serial-based helpers.
                var serialNumberTmp = new byte[32];
                Array.Copy(serialNumbersTemp, 6, serialNumberTmp, 0, 32);
                result.SerialNumber = serialNumberTmp.ToHexString();
                Console.WriteLine("AlreadyInitialized");
                result.Exception = "AlreadyInitialized";
                return result;
            }
            errorCode = InitializePinValues(initData.AdminPin, initData.AdminPuk, initData.TimeAdminPin,
                initData.TimeAdminPuk);
            if (errorCode != 0)
            {
                result.Exception = "SetPinValuesFailed Code:" + errorCode;
                return result;
            }

            // Seeded with AuthenticationError so that a result the library does not write counts
            // as a failure rather than as AuthenticationOk (value 0).
            var authErrResult = AuthenticationResult.AuthenticationError;
            short authErrRemaining = 0;
            errorCode = AuthenticateUser("Admin", initData.AdminPin, ref authErrResult, ref authErrRemaining);
            if (errorCode != 0)
            {
                result.Exception = "AuthenticationNotResponding Code:" + errorCode;
                return result;
            }
            // A successful call can still report a rejected login. This is checked separately from
            // the return code.
            if (authErrResult != AuthenticationResult.AuthenticationOk)
            {
                result.Exception = "AuthenticationFailed Code:" + errorCode;
                return result;
            }

            errorCode = Initialize();
            if (errorCode != 0)
            {
                result.Exception = "InitializeFailed Code:" + errorCode;
                return result;
            }

            // The Admin session stays open here; only TimeAdmin is logged in and out for the clock
            // update.
            var timeResult = AuthenticationResult.AuthenticationError;
            authErrRemaining = 0;
            errorCode = AuthenticateUser("TimeAdmin", initData.TimeAdminPin, ref timeResult, ref authErrRemaining);
            if (errorCode != 0)
            {
                result.Exception = "AuthenticationNotResponding Code:" + errorCode;
                return result;
            }
            if (timeResult != AuthenticationResult.AuthenticationOk)
            {
                result.Exception = "AuthenticationFailed Code:" + errorCode;
                return result;
            }

            // Integer division truncates, so a Date of 5,999 becomes 5.
            errorCode = UpdateTime(initData.Date / 1000);
            if (errorCode != 0)
            {
                result.Exception = "UpdateTimeFailed Code:" + errorCode;
                return result;
            }

            errorCode = Logout("TimeAdmin");
            if (errorCode != 0)
            {
                result.Exception = "LogoutFailed Code:" + errorCode;
                return result;
            }

            // Filled here, but the successful path ends by returning a new object from GetStatus
            // instead of this result.
            result.MaxClients = GetMaxClients();
            result.MaxConcurrentTransactions = GetMaxTransactions();

            var serialNumbersTemp2 = ExportSerialNumbers();
            var serialNumberTmp2 = new byte[32];
            Array.Copy(serialNumbersTemp2, 6, serialNumberTmp2, 0, 32);
            result.SerialNumber = serialNumberTmp2.ToHexString();

            // Uses the byte[] overload, which does not authenticate again and relies on the Admin
            // login above.
            errorCode = MapErsToKey(initData.ClientId, serialNumberTmp2);
            if (errorCode != 0)
            {
                result.Exception = "ErsMappingFailed Code:" + errorCode;
                return result;
            }

            // Deactivation is followed directly by activation. If activation fails, the method
            // returns with the device left deactivated.
            errorCode = DeactivateTse();
            if (errorCode != 0)
            {
                result.Exception = "DeactivationFailed Code:" + errorCode;
                return result;
            }

            errorCode = ActivateTse();
            if (errorCode != 0)
            {
                result.Exception = "ActivationFailed Code:" + errorCode;
                return result;
            }


            // The Admin session is closed only after every Admin-level step has succeeded. Early
            // returns above leave it open.
            errorCode = Logout("Admin");
            if (errorCode != 0)
            {
                result.Exception = "LogoutFailed Code:" + errorCode;
                return result;
            }

            // Refreshes SerialNumbers and reports the full status. This requires the serial export
            // to be at least 38 bytes.
            return GetStatus();
        }

        /// <summary>
        /// Returns the native code if the call fails, the AuthenticationResult as an int if the
        /// login is rejected (for example, 1 for AuthenticationFailed), or the sum of the
        /// UpdateTime and Logout codes. A null timeAdminAuth falls back to TimeAdminPin, but an
        /// empty sequence is used as given.
        /// </summary>
        public int SetTime(long time, IEnumerable<byte> timeAdminAuth = null)
        {
            var result = 0;
            short remainingTries = 0;
            var authErrorResult = AuthenticationResult.AuthenticationError;
            // Recorded before authentication, so LastSync, and with it the reported sync expiry,
            // changes even when the update later fails.
            LastSync = time;
            Console.WriteLine("Try Authenticat: Timeadmin");
            result += AuthenticateUser("TimeAdmin",
                timeAdminAuth == null ? TimeAdminPin : timeAdminAuth.ToArray(), ref authErrorResult,
                ref remainingTries);
            if (result != 0)
            {
                Console.WriteLine("Auth Error: " + result);
                return result;
            }
            if (authErrorResult != AuthenticationResult.AuthenticationOk)
            {
                Console.WriteLine("Auth Error: " + authErrorResult);
                return (int) authErrorResult;
            }

            Console.WriteLine("Auth successfull, try update Time");
            // Codes are added up, so callers can only test for zero. Logout runs even when
            // UpdateTime fails.
            result += UpdateTime(time);
            Console.WriteLine("Logout");
            result += Logout("TimeAdmin");
            Console.WriteLine(result == 0 ? "Time was set successfully" : "Time set Error: " + result);
            return result;
        }

        /// <summary>
        /// Starts and then finishes one transaction with fixed process types. If the start fails,
        /// the start result is returned and no finish is attempted.
        /// </summary>
        public TransactionResult ExecuteFullTransaction(string clientId, string receiptData)
        {
            var start = StartTransaction(clientId, receiptData, "StartReceipt", "x");

            if (start.Result != 0)
            {
                Console.WriteLine("Transaction Error: " + start);
                return start;
            }

            // Convert.ToUInt32 throws if the start's TransactionId cannot be represented as a
            // uint.
            var result = FinishTransaction(clientId, Convert.ToUInt32(start.TransactionId), receiptData, "FinishReceipt");
            // The finish result gets the start's TransactionId and the same sync expiry formula as
            // GetStatus.
            result.TransactionId = start.TransactionId;
            result.SyncExpirationDate = (LastSync + GetSyncInterval()) * 1000;
            return result;
        }

        public int OpenDirect()
        {
            Console.WriteLine("Try Open");
            // Overload resolution picks the extern, passing the stored path and a fixed timeout of
            // 5000.
            return OpenDirect(DevicePath, 5000);
        }

        /// <summary>
        /// Each array goes into its own unmanaged buffer, sized to the array length, which is also
        /// passed as the length argument. All four buffers are freed after the native call,
        /// whatever code it returns. A null array throws when its Length is read.
        /// </summary>
        public static int InitializePinValues(byte[] adminPin, byte[] adminPuk, byte[] timeAdminPin, byte[] timeAdminPuk)
        {
            var adminPinPtr = Marshal.AllocHGlobal(adminPin.Length);
            Marshal.Copy(adminPin, 0, adminPinPtr, adminPin.Length);

            var adminPukPtr = Marshal.AllocHGlobal(adminPuk.Length);
            Marshal.Copy(adminPuk, 0, adminPukPtr, adminPuk.Length);

            var timeAdminPinPtr = Marshal.AllocHGlobal(timeAdminPin.Length);
            Marshal.Copy(timeAdminPin, 0, timeAdminPinPtr, timeAdminPin.Length);

            var timeAdminPukPtr = Marshal.AllocHGlobal(timeAdminPuk.Length);
            Marshal.Copy(timeAdminPuk, 0, timeAdminPukPtr, timeAdminPuk.Length);

            // The arguments follow the extern's order: each pointer comes right before its own
            // length.
            var result = InitializePinValues(adminPinPtr, (uint) adminPin.Length, adminPukPtr, (uint) adminPuk.Length, timeAdminPinPtr, (uint) timeAdminPin.Length, timeAdminPukPtr, (uint) timeAdminPuk.Length);
            Marshal.FreeHGlobal(adminPinPtr);
            Marshal.FreeHGlobal(adminPukPtr);
            Marshal.FreeHGlobal(timeAdminPinPtr);
            Marshal.FreeHGlobal(timeAdminPukPtr);

            return result;
        }

        /// <summary>
        /// Lengths are .NET character counts of the strings. The native code and the filled struct
        /// are both handed to ToResult, so the result carries the failure code as well as the data.
        /// </summary>
        public static TransactionResult StartTransaction(string clientId, string receiptData,
            string receiptType = "StartReceipt", string additionalData="")
        {
            // Process data is sent as null with length 0, and the receipt type and additional data
            // are passed with their lengths.
            var result = StartTransaction(clientId, Convert.ToUInt32(clientId.Length), null, 0, receiptType,
                Convert.ToUInt32(receiptType.Length), additionalData, Convert.ToUInt32(additionalData.Length), out var start);

            return start.ToResult(result);
        }

        /// <summary>
        /// Same pattern as StartTransaction, with receiptData sent as the process data.
        /// </summary>
        public static TransactionResult UpdateTransaction(string clientId, uint transactionId, string receiptData,
            string receiptType = "UpdateReceipt")
        {
            var result = UpdateTransaction(clientId, Convert.ToUInt32(clientId.Length), transactionId, receiptData,
                Convert.ToUInt32(receiptData.Length), receiptType, Convert.ToUInt32(receiptType.Length),  out var update);

            return update.ToResult(result);
        }

        /// <summary>
        /// Sends receiptData as process data and no additional data (null, length 0).
        /// </summary>
        public static TransactionResult FinishTransaction(string clientId, uint transactionId, string receiptData,
            string receiptType = "FinishReceipt")
        {
            var result = FinishTransaction(clientId, Convert.ToUInt32(clientId.Length), transactionId, receiptData,
                Convert.ToUInt32(receiptData.Length), receiptType, Convert.ToUInt32(receiptType.Length), null, 0, out var end);

            return end.ToResult(result);
        }

        /// <summary>
        /// Uses the static AdminPin when adminPin is null or empty. Returns the native code on a
        /// call failure, the AuthenticationResult as an int on rejection, or ActivateTse's code
        /// otherwise.
        /// </summary>
        public static int ActivateTse(byte[] adminPin)
        {
            var authErrorResult = AuthenticationResult.AuthenticationError;

            short remainingTries = 0;
            // The Admin session opened here is not closed by this method.
            var authCode = AuthenticateUser("Admin", adminPin == null || adminPin.Length==0 ? AdminPin : adminPin, ref authErrorResult, ref remainingTries);
            if (authCode != 0)
            {
                return authCode;
            }
            if (authErrorResult != AuthenticationResult.AuthenticationOk)
            {
                return (int) authErrorResult;
            }
            return ActivateTse();
        }

        /// <summary>
        /// Copies the key into an unmanaged buffer of its own length, calls the mapping and frees
        /// the buffer whatever the result.
        /// </summary>
        public static int MapErsToKey(string clientId, byte[] serialNumberKey)
        {
            var serialNumberPtr = Marshal.AllocHGlobal(serialNumberKey.Length);
            Marshal.Copy(serialNumberKey, 0, serialNumberPtr, serialNumberKey.Length);

            var result = MapErsToKey(clientId, (uint) clientId.Length, serialNumberPtr, (uint) serialNumberKey.Length);
            Marshal.FreeHGlobal(serialNumberPtr);

            return result;
        }

        /// <summary>
        /// Authenticates as Admin first and then maps the client to the 32 bytes at offset 6 of a
        /// fresh serial export. An export shorter than 38 bytes throws before any login is
        /// attempted.
        /// </summary>
        public static int MapErsToKey(string clientId, string adminCred=null)
        {
            var serialNumbersTemp = ExportSerialNumbers();
            var serialNumberTmp = new byte[32];
            Array.Copy(serialNumbersTemp, 6, serialNumberTmp, 0, 32);

            var authErrorResult = AuthenticationResult.AuthenticationError;
            var authCreds = (byte[])null;
            if (adminCred != null)
            {
                // The credential text becomes its ASCII bytes. A null or empty adminCred falls
                // back to the static AdminPin below.
                authCreds = Encoding.ASCII.GetBytes(adminCred);
            }
            short remainingTries = 0;
            var authCode = AuthenticateUser("Admin", authCreds == null || authCreds.Length == 0 ? AdminPin : authCreds, ref authErrorResult, ref remainingTries);
            if (authCode != 0)
            {
                return authCode;
            }
            if (authErrorResult != AuthenticationResult.AuthenticationOk)
            {
                return (int) authErrorResult;
            }
            return MapErsToKey(clientId, serialNumberTmp);
        }

        /// <summary>
        /// The native return code is ignored, so a failure yields the seed value 0. Convert.ToInt32
        /// throws OverflowException for values above int.MaxValue. The other counter getters below
        /// follow the same pattern.
        /// </summary>
        public static int GetMaxClients()
        {
            var maxClients = (uint) 0;
            GetMaxClients(ref maxClients);
            return Convert.ToInt32(maxClients);
        }

        public static int GetCurrentClients()
        {
            var currentClients = (uint)0;
            GetCurrentClients(ref currentClients);
            return Convert.ToInt32(currentClients);
        }

        public static int GetMaxTransactions()
        {
            var maxTransactions = (uint)0;
            GetMaxTransactions(ref maxTransactions);
            return Convert.ToInt32(maxTransactions);
        }

        public static int GetNumberOfCurrentTransactions()
        {
            var currentTransactions = (uint)0;
            GetNumberOfCurrentTransactions(ref currentTransactions);
            return Convert.ToInt32(currentTransactions);
        }

        public static int GetSupportedUpdateVariants()
        {
            // Seeded with SignedUpdate (0), which is also the answer reported if the library
            // writes nothing.
            var updateVariants = UpdateVariants.SignedUpdate;
            GetSupportedUpdateVariants(ref updateVariants);
            return Convert.ToInt32(updateVariants);
        }

        /// <summary>
        /// Copies the PIN into an unmanaged buffer sized to the array, passes the user name with
        /// its character count, and frees the buffer after the call. The outcome is reported
        /// through authResult and remainingTries.
        /// </summary>
        public static int AuthenticateUser(string userName, byte[] userPin, ref AuthenticationResult authResult, ref short remainingTries)
        {
            var userPinPtr = Marshal.AllocHGlobal(userPin.Length);
            Marshal.Copy(userPin, 0, userPinPtr, userPin.Length);
            var result = AuthenticateUser(userName, Convert.ToUInt32(userName.Length), userPinPtr, Convert.ToUInt32(userPin.Length), ref authResult, ref remainingTries);
            Marshal.FreeHGlobal(userPinPtr);
            return result;
        }

        /// <summary>
        /// Returns the native code; the outcome of the unblock is written into authResult.
        /// </summary>
        public static int UnblockUser(string userName, byte[] userPuk, byte[] freshUserPin, ref UnblockResult authResult)
        {
            var userPukPtr = Marshal.AllocHGlobal(userPuk.Length);
            var freshUserPinPtr = Marshal.AllocHGlobal(freshUserPin.Length);
            Marshal.Copy(userPuk, 0, userPukPtr, userPuk.Length);
            Marshal.Copy(freshUserPin, 0, freshUserPinPtr, freshUserPin.Length);

            var result = UnblockUser(userName, Convert.ToUInt32(userName.Length), userPukPtr, Convert.ToUInt32(userPuk.Length), freshUserPinPtr, Convert.ToUInt32(freshUserPin.Length), ref authResult);
            Marshal.FreeHGlobal(userPukPtr);
            Marshal.FreeHGlobal(freshUserPinPtr);
            return result;
        }

        /// <summary>
        /// Unlike the ref overload, this returns the UnblockResult as an int and discards the
        /// native code. The result is seeded with UnblockError (4), so a result that is never
        /// written reads as an error.
        /// </summary>
        public static int UnblockUser(string userName, byte[] userPuk, byte[] freshUserPin)
        {
            var userPukPtr = Marshal.AllocHGlobal(userPuk.Length);
            var freshUserPinPtr = Marshal.AllocHGlobal(freshUserPin.Length);
            Marshal.Copy(userPuk, 0, userPukPtr, userPuk.Length);
            Marshal.Copy(freshUserPin, 0, freshUserPinPtr, freshUserPin.Length);
            var unblockResult = UnblockResult.UnblockError;
            UnblockUser(userName, Convert.ToUInt32(userName.Length), userPukPtr, Convert.ToUInt32(userPuk.Length), freshUserPinPtr, Convert.ToUInt32(freshUserPin.Length), ref unblockResult);
            Marshal.FreeHGlobal(userPukPtr);
            Marshal.FreeHGlobal(freshUserPinPtr);
            return (int) unblockResult;
        }

        /// <summary>
        /// The user name is passed with its .NET character count.
        /// </summary>
        public static int Logout(string userName)
        {
            return Logout(userName, Convert.ToUInt32(userName.Length));
        }

        public static int GetSyncVariants()
        {
            // Seeded with GeneralizedTime (2), which is what is returned if the library writes
            // nothing.
            var syncVariants = SyncVariants.GeneralizedTime;
            GetSyncVariants(ref syncVariants);
            return Convert.ToInt32(syncVariants);
        }

        /// <summary>
        /// Used as an addend to LastSync in the sync expiry values.
        /// </summary>
        public static int GetSyncInterval()
        {
            var syncInterval = (uint)0;
            GetSyncInterval(ref syncInterval);
            return Convert.ToInt32(syncInterval);
        }

        public static int GetWearIndicator()
        {
            var indicator = (uint)0;
            GetWearIndicator(ref indicator);
            return Convert.ToInt32(indicator);
        }

        /// <summary>
        /// A returned length of 0 gives an empty array; FirstBootSetup checks for this. The other
        /// helpers that slice this buffer assume at least 38 bytes.
        /// </summary>
        public static byte[] ExportSerialNumbers()
        {
            var length = (uint)0;
            var result = new IntPtr();

            ExportSerialNumbers(ref result, ref length);

            var serial = new byte[length];
            Marshal.Copy(result, serial, 0, Convert.ToInt32(length));
            Marshal.FreeHGlobal(result);
            return serial;
        }

        /// <summary>
        /// Passes exactly 32 bytes taken from offset 6 of the full export, not the whole buffer.
        /// GetStatus multiplies the result by 1000.
        /// </summary>
        public static long GetCertificateExpirationDate(byte[] serialNumbers)
        {
            var expirationDate = (long)0;
            var serialNumberPtr = Marshal.AllocHGlobal(32);
            Marshal.Copy(serialNumbers, 6, serialNumberPtr, 32);
            GetCertificateExpirationDate(serialNumberPtr, 32, ref expirationDate);
            Marshal.FreeHGlobal(serialNumberPtr);
            return expirationDate;
        }

        /// <summary>
        /// Both buffers are released after the copy: the serial slice that was allocated here and
        /// the key buffer returned by the library.
        /// </summary>
        public static byte[] GetPublicKey(byte[] serialNumber)
        {
            var publicKeyLength = (long)0;
            var publicKeyPtr = new IntPtr();
            var serialNumberPtr = Marshal.AllocHGlobal(32);
            Marshal.Copy(serialNumber, 6, serialNumberPtr, 32);
            GetPublicKey(serialNumberPtr, 32, ref publicKeyPtr, ref publicKeyLength);

            // The long length from the library sizes the array and is narrowed to int for the
            // copy.
            var publicKey = new byte[publicKeyLength];
            Marshal.Copy(publicKeyPtr, publicKey, 0, Convert.ToInt32(publicKeyLength));
            Marshal.FreeHGlobal(serialNumberPtr);
            Marshal.FreeHGlobal(publicKeyPtr);
            return publicKey;
        }

        /// <summary>
        /// Returns the raw encoded bytes; GetStatus decodes them with GetMappings.
        /// </summary>
        public static byte[] GetErsMappings()
        {
            var length = (uint)0;
            var mappings = new IntPtr();

            GetErsMappings(ref mappings, ref length);

            var mapping = new byte[length];
            Marshal.Copy(mappings, mapping, 0, Convert.ToInt32(length));
            Marshal.FreeHGlobal(mappings);
            return mapping;
        }

        /// <summary>
        /// Returns the raw encoded bytes; GetStatus decodes the first object identifier with
        /// GetAlgorithm.
        /// </summary>
        public static byte[] GetSignatureAlgorithm()
        {
            var length = (uint)0;
            var algorithmPtr = new IntPtr();

            GetSignatureAlgorithm(ref algorithmPtr, ref length);

            var algorithm = new byte[length];
            Marshal.Copy(algorithmPtr, algorithm, 0, Convert.ToInt32(length));
            Marshal.FreeHGlobal(algorithmPtr);
            return algorithm;
        }

        public static int GetTransactionCounter()
        {
            var counter = (uint)0;
            GetTransactionCounter(ref counter);
            return Convert.ToInt32(counter);
        }

        /// <summary>
        /// The returned length counts 4-byte entries, not bytes. A length of 3, for example, copies
        /// 12 bytes and yields three ints. With length 0 the method returns an empty array without
        /// touching the pointer.
        /// </summary>
        public static int[] GetOpenTransactions()
        {
            var length = (uint)0;
            var result = new IntPtr();

            GetOpenTransactions(ref result, ref length);
            if (length == 0)
            {
                return new int[0];
            }
            var open = new byte[length*4];
            Marshal.Copy(result, open, 0, Convert.ToInt32(length)*4);
            Marshal.FreeHGlobal(result);
            var returnValue = new List<int>();
            var l = open.Length / 4;
            for (var i = 0; i < l; i++)
            {
                // BitConverter reads in machine byte order, and Convert.ToInt32 throws for entries
                // above int.MaxValue.
                returnValue.Add(Convert.ToInt32(BitConverter.ToUInt32(open, i * 4)));
            }
            return returnValue.ToArray();
        }

        /// <summary>
        /// Same 32-byte slice from offset 6 as the other serial-based queries.
        /// </summary>
        public static int GetSignatureCounter(byte[] serialNumber)
        {
            var counter = (uint)0;
            var serialnr = Marshal.AllocHGlobal(32);
            Marshal.Copy(serialNumber, 6, serialnr, 32);
            GetSignatureCounter(serialnr, 32, ref counter);
            Marshal.FreeHGlobal(serialnr);
            return Convert.ToInt32(counter);
        }

        /// <summary>
        /// Convert.ToInt64 throws OverflowException if the ulong exceeds long.MaxValue.
        /// GetAvailableMemory does the same.
        /// </summary>
        public static long GetTotalMemory()
        {
            var memory = (ulong)0;
            GetTotalMemory(ref memory);
            return Convert.ToInt64(memory);
        }

        public static long GetAvailableMemory()
        {
            var memory = (ulong)0;
            GetAvailableMemory(ref memory);
            return Convert.ToInt64(memory);
        }

        public static byte[] ExportCertificates()
        {
            var length = (uint)0;
            var result = new IntPtr();

            ExportCertificates(ref result, ref length);
            var cert = new byte[length];
            Marshal.Copy(result, cert, 0, Convert.ToInt32(length));
            Marshal.FreeHGlobal(result);
            return cert;
        }

        /// <summary>
        /// Defaults cover the widest ranges: transaction numbers 0 to uint.MaxValue, dates 0 to
        /// long.MaxValue, transactionNumber uint.MaxValue and maximumNumberRecords 0. Only clientId
        /// must be given, and its character count is passed as its length.
        /// </summary>
        public static byte[] ExportLog(string clientId, uint transactionNumber = uint.MaxValue, uint startTransactionNumber = 0, uint endTransactionNumber = uint.MaxValue, long startDate = 0, long endDate = long.MaxValue, int maximumNumberRecords = 0)
        {
            var length = (uint)0;
            var result = new IntPtr();

            ExportLog(clientId, Convert.ToUInt32(clientId.Length), transactionNumber, startTransactionNumber, endTransactionNumber, startDate, endDate, maximumNumberRecords, ref result, ref length);

            var log = new byte[length];
            Marshal.Copy(result, log, 0, Convert.ToInt32(length));
            Marshal.FreeHGlobal(result);
            return log;
        }

        public static int GetUniqueId()
        {
            var id = (uint)0;
            GetUniqueId(ref id);
            return Convert.ToInt32(id);
        }

        /// <summary>
        /// Copies the returned bytes and encodes them as Base64 rather than decoding them as text.
        /// </summary>
        public static string GetCertificationId()
        {
            var length = (uint)0;
            var result = new IntPtr();

            GetCertificationId(ref result, ref length);

            var id = new byte[length];
            Marshal.Copy(result, id, 0, Convert.ToInt32(length));
            Marshal.FreeHGlobal(result);
            return Convert.ToBase64String(id);
        }

        /// <summary>
        /// The member order fixes the values 0 to 2 that the native call writes into the ref
        /// argument.
        /// </summary>
        private enum UpdateVariants
        {
            SignedUpdate,
            UnsignedUpdate,
            SignedAndUnsignedUpdate
        }

        /// <summary>
        /// Values 0 to 4 follow the member order. AuthenticationOk is 0, and callers compare
        /// against it by name.
        /// </summary>
        public enum AuthenticationResult
        {
            AuthenticationOk,
            AuthenticationFailed,
            AuthenticationPinIsBlocked,
            AuthenticationUnknownUserId,
            AuthenticationError
        }

        /// <summary>
        /// Values 0 to 4 follow the member order; UnblockError (4) seeds the result in UnblockUser.
        /// </summary>
        public enum UnblockResult
        {
            UnblockOk,
            UnblockFailed,
            UnblockPinIsBlocked,
            UnblockUnknownUserId,
            UnblockError
        }

        /// <summary>
        /// Values 0 to 3 follow the member order, and GetSyncVariants returns the raw int.
        /// </summary>
        private enum SyncVariants
        {
            NoInput,
            UtcTime,
            GeneralizedTime,
            UnixTime
        }

        /// <summary>
        /// Pack = 1 with Sequential layout inserts no padding, so fields sit back to back. In a
        /// 64-bit process this gives 8 + 8 + 4 + 4 + 8 + 4 + 4 = 40 bytes. The IntPtr fields point
        /// at memory the library fills.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct se_start_transaction_result_t
        {
            public long logTime;
            public IntPtr serialNumber;
            public uint serialNumberLength;
            public uint signatureCounter;
            public IntPtr signatureValue;
            public uint signatureValueLength;
            public uint transactionNumber;
        };

        /// <summary>
        /// Same as the start struct minus transactionNumber, so 36 bytes in a 64-bit process with
        /// Pack = 1.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct se_update_transaction_result_t
        {
            public long logTime;
            public IntPtr serialNumber;
            public uint serialNumberLength;
            public uint signatureCounter;
            public IntPtr signatureValue;
            public uint signatureValueLength;
        };

        /// <summary>
        /// Same layout as the update struct: 36 bytes in a 64-bit process, with no transaction
        /// number field.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
        public struct se_finish_transaction_result_t
        {
            public long logTime;
            public IntPtr serialNumber;
            public uint serialNumberLength;
            public uint signatureCounter;
            public IntPtr signatureValue;
            public uint signatureValueLength;
        }
    }
}
