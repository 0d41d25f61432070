/*
 * Exposes HTTP routes that drive two signing devices: one through TseNativeApi, held in the static
 * TseClient, and one through SwissWorm, held in the static SwissBit. The init and setup routes
 * create these objects, and every later request reuses them because the properties are static and
 * shared by all TseResource instances. TseNativeApi routes follow one sequence: OpenDirect,
 * usually SetTime in seconds, the device call, then the static TseNativeApi.Close in a finally
 * block. Incoming timestamps are in milliseconds and are divided by 1000 before SetTime. Most
 * device failures come back as a JSON result carrying an error text or code rather than as an HTTP
 * error.
 */
using System;
using System.Collections.Generic;
using global::Grapevine.Interfaces.Server;
using global::Grapevine.Server;
using global::Grapevine.Server.Attributes;
using global::Grapevine.Shared;
using Newtonsoft.Json;
using PrisaLor.Containers;
using PosDeviceListener.Tse;
using TransactionResult = PosDeviceListener.Tse.TransactionResult;

namespace PosDeviceListener.TcpServices.TcpCommunication
{
    [RestResource]
    public class TseResource
    {
        /// <summary>
        /// Replaced by tseFirstBoot and tseInit, but only tseInit sets Initialized. The status,
        /// time, transaction and export routes check that flag before touching the device.
        /// </summary>
        private static TseNativeApi TseClient { get; set; }

        /// <summary>
        /// Created by the Swissbit init and setup routes and kept across requests. The init routes
        /// reuse it once it exists, while swissBitSetup always replaces it.
        /// </summary>
        private static SwissWorm SwissBit { get; set; }

        #region POST METHODS

        [RestRoute(HttpMethod = HttpMethod.POST, PathInfo = "^/tseFirstBoot")]
        public IHttpContext HandleFirstBootInit(IHttpContext context)
        {
            Console.WriteLine("TryFirstBoot");

            // Deserialization and OpenDirect run outside the try, so their exceptions leave this
            // handler without any status response.
            var tseData = JsonConvert.DeserializeObject<InitTse>(context.Request.Payload);

            TseClient = new TseNativeApi(tseData.AdminPin, tseData.AdminPuk, tseData.TimeAdminPin, tseData.TimeAdminPuk,
                tseData.DevicePath);
            TseClient.OpenDirect();

            TseStatus status;

            try
            {
                Console.WriteLine("TryFirstInit");
                // Setup runs before SetTime, and if either throws, the reply becomes a status with
                // Exception "InitFailed". Initialized is not set here, so the guarded routes still
                // need tseInit.
                status = TseClient.FirstBootSetup(tseData);

                // Date arrives in milliseconds, and integer division truncates, e.g. 5999 becomes
                // 5 seconds.
                TseClient.SetTime(tseData.Date / 1000, null); //SetTime
            }
            catch (Exception)
            {
                status = new TseStatus {Exception = "InitFailed"};
            }
            finally
            {
                TseNativeApi.Close();
            }

            // Either the device status or the "InitFailed" placeholder is serialized, so the
            // caller receives a TseStatus-shaped object in both cases.
            var answer = JsonConvert.SerializeObject(status);
            context.Response.SendResponse(answer);

            return context;
        }

        [RestRoute(HttpMethod = HttpMethod.POST, PathInfo = "^/tseInit")]
        public IHttpContext HandleTseInit(IHttpContext context)
        {
            var tseData = JsonConvert.DeserializeObject<InitTse>(context.Request.Payload);
            // Every call replaces the shared client, so the previous Initialized flag is lost
            // until this request succeeds.
            TseClient = new TseNativeApi(tseData.AdminPin, tseData.AdminPuk, tseData.TimeAdminPin, tseData.TimeAdminPuk, tseData.DevicePath);

            Console.WriteLine("Device Path: " + tseData.DevicePath);
            
            
            // The open result is only logged and not checked here.
            var openResult = TseClient.OpenDirect();
            
            Console.WriteLine("ResultOpen: " + openResult);

            TseStatus status;

            try
            {
                TseClient.SetTime(tseData.Date / 1000, null); //SetTime
                status = TseClient.GetStatus();
                // Initialized is set only after SetTime and GetStatus both succeed, and this flag
                // unlocks the guarded status, time, transaction and export routes.
                TseClient.Initialized = true;
            }
            catch (Exception)
            {   
                status = new TseStatus {Exception = "Status Failed"};
            }
            finally
            {
                TseNativeApi.Close();
            }

            var answer = JsonConvert.SerializeObject(status);
            context.Response.SendResponse(answer);

            return context;
        }

        [RestRoute(HttpMethod = HttpMethod.POST, PathInfo = "^/swissBitInit")]
        public IHttpContext HandleSwissbitInit(IHttpContext context)
        {
            try
            {
                var tseData = JsonConvert.DeserializeObject<InitTse>(context.Request.Payload);

                // An existing instance is reused, and the credentials in this request are ignored.
                // If it passed its self-test, it gets its clock set to SwissWorm.Now() and its
                // state refreshed.
                if (SwissBit != null)
                {
                    if (SwissBit.Status.PassedSelfTest)
                    {
                        SwissBit.SetTime(SwissWorm.Now());
                        SwissBit.UpdateState();
                    }
                }
                else
                {
                    // The first call creates the device object from the request's credentials and
                    // client id.
                    SwissBit = new SwissWorm(tseData.AdminPin, tseData.AdminPuk, tseData.TimeAdminPin,
                        tseData.TimeAdminPuk, tseData.DevicePath, tseData.ClientId);
                }

                var answer = JsonConvert.SerializeObject(SwissBit.Status);
                context.Response.SendResponse(answer);
            }
            catch (Exception e)
            {
                // Any exception is only written to the console, and this handler sends no response
                // body in that case.
                Console.WriteLine(e.ToString());
            }

            return context;
        }

        [RestRoute(HttpMethod = HttpMethod.POST, PathInfo = "^/swissBitInitExternal")]
        public IHttpContext HandleSwissbitInitExternal(IHttpContext context)
        {
            try
            {
                // Payload is plain text with six semicolon-separated fields in the order
                // pin;puk;timePin;timePuk;devicePath;clientId, e.g. "a;b;c;d;path;id". With fewer
                // than six fields, the index throws IndexOutOfRangeException, which the catch
                // logs.
                string payload = context.Request.Payload;

                // The four credentials are passed to the device as their ASCII bytes.
                byte[] pin = System.Text.Encoding.ASCII.GetBytes(payload.Split(';')[0]);
                byte[] puk = System.Text.Encoding.ASCII.GetBytes(payload.Split(';')[1]);
                byte[] timePin = System.Text.Encoding.ASCII.GetBytes(payload.Split(';')[2]);
                byte[] timePuk = System.Text.Encoding.ASCII.GetBytes(payload.Split(';')[3]);
                
                string devicePath = payload.Split(';')[4];
                string clientId = payload.Split(';')[5];

                // Same reuse rule as swissBitInit: an existing instance ignores the values parsed
                // above.
                if (SwissBit != null)
                {
                    if (SwissBit.Status.PassedSelfTest)
                    {
                        SwissBit.SetTime(SwissWorm.Now());
                        SwissBit.UpdateState();
                    }
                }
                else
                {
                    SwissBit = new SwissWorm(pin, puk, timePin, timePuk, devicePath, clientId);
                }

                var answer = JsonConvert.SerializeObject(SwissBit.Status);
                context.Response.SendResponse(answer);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }

            return context;
        }
        

        [RestRoute(HttpMethod = HttpMethod.POST, PathInfo = "^/swissBitSetup")]
        public IHttpContext HandleSwissbitSetup(IHttpContext context)
        {
            // Unlike the init routes, this always builds a new instance and runs SetupTse with the
            // client id. There is no try, so failures propagate out of the handler.
            var tseData = JsonConvert.DeserializeObject<InitTse>(context.Request.Payload);
            Console.WriteLine("TryInit");
            SwissBit = new SwissWorm(tseData.AdminPin, tseData.AdminPuk, tseData.TimeAdminPin, tseData.TimeAdminPuk,
                tseData.DevicePath, tseData.ClientId);
            Console.WriteLine("TrySetup");
            SwissBit.SetupTse(tseData.ClientId);

            var answer = JsonConvert.SerializeObject(SwissBit.Status);
            context.Response.SendResponse(answer);

            return context;
        }

        [RestRoute(HttpMethod = HttpMethod.POST, PathInfo = "^/tseUnblockUser")]
        public IHttpContext HandleTseUnblockUser(IHttpContext context)
        {
            var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            var userData = JsonConvert.DeserializeObject<UnblockUser>(context.Request.Payload);

            // A separate client is built for this request, with the new PIN and the PUK as admin
            // credentials and empty time-admin credentials. The shared TseClient is left as it
            // was.
            var unblockClient = new TseNativeApi(userData.NewPin, userData.Puk, new byte[0], new byte[0], userData.DevicePath);

            unblockClient.OpenDirect();

            // The caller receives -1 if UnblockUser throws, and otherwise the device's return code
            // as JSON.
            var result = -1;
            try
            {
                result = TseNativeApi.UnblockUser(userData.UserName, userData.Puk, userData.NewPin);
            }
            catch (Exception)
            {
                //ignored
            }
            finally
            {
                TseNativeApi.Close();
            }

            var answer = JsonConvert.SerializeObject(result);
            context.Response.SendResponse(answer);

            return context;
        }


        [RestRoute(HttpMethod = HttpMethod.POST, PathInfo = "^/tseUnblockSwissAdmin")]
        public IHttpContext HandleTseUnblockSwissAdmin(IHttpContext context)
        {
            var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            var userData = JsonConvert.DeserializeObject<UnblockUser>(context.Request.Payload);

            // SwissBit must already exist from an init or setup route, and its self-test flag
            // decides whether a reset is attempted.
            if (!SwissBit.Status.PassedSelfTest)
            {
                // This text is sent raw, while the success and failure replies below are
                // JSON-serialized strings and so arrive wrapped in quotes.
                context.Response.SendResponse("NOT INITIALIZED");
                return context;
            }
            else
            {
                try
                {
                    // The PUK authorizes setting the new admin PIN, and any exception turns the
                    // reply into "RESET FAILED".
                    SwissBit.ResetAdminPin(userData.Puk, userData.NewPin);
                }
                catch (Exception)
                {
                    var failedAnswer = JsonConvert.SerializeObject("RESET FAILED");
                    context.Response.SendResponse(failedAnswer);
                    return context;
                }

                var answer = JsonConvert.SerializeObject("RESET COMPLETE");
                context.Response.SendResponse(answer);

                return context;
            }
        }


        [RestRoute(HttpMethod = HttpMethod.POST, PathInfo = "^/tseUnblockSwissAdminExternal")]
        public IHttpContext HandleTseUnblockSwissAdminExternal(IHttpContext context)
        {
            var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            string payload = context.Request.Payload;

            // Payload is plain text "newPin;puk", parsed outside any try, so a payload without a
            // semicolon throws out of the handler. ResetAdminPin takes the PUK first, so the two
            // fields are passed in reverse order of the payload.
            byte[] pin = System.Text.Encoding.ASCII.GetBytes(payload.Split(';')[0]);
            byte[] puk = System.Text.Encoding.ASCII.GetBytes(payload.Split(';')[1]);


            if (!SwissBit.Status.PassedSelfTest)
            {
                context.Response.SendResponse("NOT INITIALIZED");
                return context;
            }
            else
            {
                try
                {
                    SwissBit.ResetAdminPin(puk, pin);
                }
                catch (Exception)
                {
                    var failedAnswer = JsonConvert.SerializeObject("RESET FAILED");
                    context.Response.SendResponse(failedAnswer);
                    return context;
                }

                var answer = JsonConvert.SerializeObject("RESET COMPLETE");
                context.Response.SendResponse(answer);

                return context;
            }
        }

        [RestRoute(HttpMethod = HttpMethod.POST, PathInfo = "^/tseMapErsToKey")]
        public IHttpContext HandleMapErsToKey(IHttpContext context)
        {
            // Uses the shared TseClient with no null or Initialized check, so tseInit or
            // tseFirstBoot must have run before this route.
            var ers = JsonConvert.DeserializeObject<ErsToKey>(context.Request.Payload);

            TseClient.OpenDirect();

            var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            // The clock is set with the time-admin credential from the request, encoded as ASCII,
            // whereas the other routes pass null here.
            TseClient.SetTime(now, System.Text.Encoding.ASCII.GetBytes(ers.TimeAdminAuth));

            int result = -1;

            try
            {
                // A missing or empty serial number selects the overload that takes only the
                // register id.
                result = ers.SerialNumber == null || ers.SerialNumber.Length == 0
                    ? TseNativeApi.MapErsToKey(ers.RegisterId)
                    : TseNativeApi.MapErsToKey(ers.RegisterId, ers.SerialNumber);
            }
            catch (Exception)
            {
                //ignored
            }
            finally
            {
                TseNativeApi.Close();
            }


            // The client receives only a boolean: true when the device returned 0, and false for
            // any other code or for the -1 left by an exception.
            var answer = JsonConvert.SerializeObject(result == 0);
            context.Response.SendResponse(answer);

            return context;
        }

        #endregion


        #region GET METHODS

        [RestRoute(HttpMethod = HttpMethod.GET, PathInfo = "^/tseStatus")]
        public IHttpContext HandleTseStatus(IHttpContext context)
        {
            // Answers "Not Initialized" without opening the device until tseInit has succeeded.
            if (TseClient == null || !TseClient.Initialized)
            {
                context.Response.SendResponse(JsonConvert.SerializeObject(new TseStatus {Exception = "Not Initialized"}));
                return context;
            }

            TseClient.OpenDirect();

            TseStatus status;

            try
            {
                status = TseClient.GetStatus();
            }
            catch (Exception)
            {
                status = new TseStatus {Exception = "StatusFailed"};
            }
            finally
            {
                TseNativeApi.Close();
            }

            var answer = JsonConvert.SerializeObject(status);
            context.Response.SendResponse(answer);

            return context;
        }


        [RestRoute(HttpMethod = HttpMethod.GET, PathInfo = "^/tseActivate")]
        public IHttpContext HandleTseActivate(IHttpContext context)
        {
            // No null or Initialized check here, and the clock is set to the current UTC seconds
            // before activating.
            TseClient.OpenDirect();

            var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            TseClient.SetTime(now, null);

            var result = -1;
            try
            {
                // The reply is -1 if activation throws, and otherwise the device's code serialized
                // as JSON.
                result = TseNativeApi.ActivateTse(null);
            }
            catch (Exception)
            {
                //ignored
            }
            finally
            {
                TseNativeApi.Close();
            }

            var answer = JsonConvert.SerializeObject(result);
            context.Response.SendResponse(answer);

            return context;
        }


        [RestRoute(HttpMethod = HttpMethod.GET, PathInfo = "^/tseDeactivate")]
        public IHttpContext HandleTseDeactivate(IHttpContext context)
        {
            // Same sequence as activation: open, set the clock to current UTC seconds, call,
            // close, and reply -1 on exception.
            TseClient.OpenDirect();

            var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            TseClient.SetTime(now, null);

            var result = -1;
            try
            {
                result = TseNativeApi.DeactivateTse();
            }
            catch (Exception)
            {
                //ignored
            }
            finally
            {
                TseNativeApi.Close();
            }

            var answer = JsonConvert.SerializeObject(result);
            context.Response.SendResponse(answer);

            return context;
        }

        #endregion
        
        #region TIME METHODS

        [RestRoute(HttpMethod = HttpMethod.POST, PathInfo = "^/tseSetTime")]
        public IHttpContext HandleSetTime(IHttpContext context)
        {
            if (TseClient == null || !TseClient.Initialized)
            {
                context.Response.SendResponse(JsonConvert.SerializeObject(new TseStatus {Exception = "Not Initialized"}));
                return context;
            }
            
            // Payload is a bare JSON number of milliseconds, e.g. 1500 becomes 1 second after the
            // division below.
            var newTime = JsonConvert.DeserializeObject<long>(context.Request.Payload);
            TseClient.OpenDirect();

            TseStatus status;

            try
            {
                TseClient.SetTime(newTime / 1000, null); //SetTime
                
                // The reply is the status read after the clock change, so the caller sees the
                // device state that results from the new time.
                status = TseClient.GetStatus();
            }
            catch (Exception)
            {
                status = new TseStatus {Exception = "Status Failed"};
            }
            finally
            {
                TseNativeApi.Close();
            }

            TseNativeApi.Close();
            var answer = JsonConvert.SerializeObject(status);
            context.Response.SendResponse(answer);

            return context;
        }

        #endregion
        

        #region TRANSACTION METHODS

        [RestRoute(HttpMethod = HttpMethod.POST, PathInfo = "^/tseExecuteTransaction")]
        public IHttpContext HandleExecuteTransaction(IHttpContext context)
        {
            // Deserialized before the guard, so a malformed payload throws even when the client is
            // not initialized.
            var trData = JsonConvert.DeserializeObject<TseTransactionRequest>(context.Request.Payload);

            if (TseClient == null || !TseClient.Initialized)
            {
                // Result -1 is also the code used when the device call throws, so the caller
                // cannot tell a missing init from a failed transaction.
                context.Response.SendResponse(JsonConvert.SerializeObject(new TransactionResult {Result = -1}));
                return context;
            }
            
            TseClient.OpenDirect();
            
            // Converted in place to seconds, and this value becomes the device clock for the
            // transaction.
            trData.TransactionDate = trData.TransactionDate / 1000;
            TseClient.SetTime(trData.TransactionDate, null);

            TransactionResult result;
            try
            {
                // ExecuteFullTransaction is a single call on the client instance with the client
                // id and process data.
                result = TseClient.ExecuteFullTransaction(trData.ClientId, trData.ProcessData);
            }
            catch (Exception)
            {
                result = new TransactionResult {Result = -1};
            }
            finally
            {
                TseNativeApi.Close();
            }

            var answer = JsonConvert.SerializeObject(result);
            context.Response.SendResponse(answer);

            return context;
        }

        [RestRoute(HttpMethod = HttpMethod.POST, PathInfo = "^/swissBitExecuteTransaction")]
        public IHttpContext HandleSwissbitTransaction(IHttpContext context)
        {
            var trData = JsonConvert.DeserializeObject<TseTransactionRequest>(context.Request.Payload);
            
            // Result -5 marks a missing or uninitialized Swissbit device, distinct from the -1
            // used when the transaction call throws.
            if (SwissBit == null)
            {
                Console.WriteLine("HandleNull");
                context.Response.SendResponse(JsonConvert.SerializeObject(new TransactionResult {Result = -5}));
                return context;
            }

            if (SwissBit == null || !SwissBit.Status.IsInitialized)
            {
                context.Response.SendResponse(JsonConvert.SerializeObject(new TransactionResult {Result = -5}));
                return context;
            }

            TransactionResult result;
            try
            {
                // No OpenDirect, SetTime or Close happens here; the SwissWorm object is called
                // directly.
                result = SwissBit.ExecuteFullTransaction(trData.ClientId, trData.ProcessData);
            }
            catch (Exception)
            {
                result = new TransactionResult {Result = -1};
            }

            var answer = JsonConvert.SerializeObject(result);
            context.Response.SendResponse(answer);

            return context;
        }

        [RestRoute(HttpMethod = HttpMethod.POST, PathInfo = "^/tseStartTransaction")]
        public IHttpContext HandleStartTransaction(IHttpContext context)
        {
            var trData = JsonConvert.DeserializeObject<TseTransactionRequest>(context.Request.Payload);

            if (TseClient == null || !TseClient.Initialized)
            {
                context.Response.SendResponse(JsonConvert.SerializeObject(new TransactionResult {Result = -1}));
                return context;
            }
            
            TseClient.OpenDirect();
            // Same millisecond-to-second conversion as the full transaction route.
            trData.TransactionDate = trData.TransactionDate / 1000;
            TseClient.SetTime(trData.TransactionDate, null);

            TransactionResult result;
            try
            {
                // Passes the fixed text "StartReceipt" and an empty string alongside the client's
                // process data.
                result = TseNativeApi.StartTransaction(trData.ClientId, trData.ProcessData, "StartReceipt", "");
            }
            catch
            {
                result = new TransactionResult {Result = -1};
            }
            finally
            {
                TseNativeApi.Close();
            }

            var answer = JsonConvert.SerializeObject(result);
            context.Response.SendResponse(answer);

            return context;
        }

        [RestRoute(HttpMethod = HttpMethod.POST, PathInfo = "^/tseUpdateTransactions")]
        public IHttpContext HandleUpdateTransactions(IHttpContext context)
        {
            var trData = JsonConvert.DeserializeObject<TseTransactionRequest>(context.Request.Payload);

            if (TseClient == null || !TseClient.Initialized)
            {
                context.Response.SendResponse(JsonConvert.SerializeObject(new TransactionResult {Result = -1}));
                return context;
            }

            // Id 0 is rejected with Result -1 before the device is opened.
            if (trData.TransactionId == 0)
            {
                context.Response.SendResponse(JsonConvert.SerializeObject(new TransactionResult {Result = -1}));
                return context;
            }
            
            TseClient.OpenDirect();
            
            trData.TransactionDate = trData.TransactionDate / 1000;
            TseClient.SetTime(trData.TransactionDate, null);

            TransactionResult result;
            try
            {
                // Convert.ToUInt32 runs inside the try, so a negative id or one above
                // uint.MaxValue throws OverflowException and becomes Result -1.
                result = TseNativeApi.UpdateTransaction(trData.ClientId, Convert.ToUInt32(trData.TransactionId), trData.ProcessData, "UpdateReceipt");
            }
            catch (Exception)
            {
                result = new TransactionResult {Result = -1};
            }
            finally
            {
                TseNativeApi.Close();
            }

            var answer = JsonConvert.SerializeObject(result);
            context.Response.SendResponse(answer);
            return context;
        }

        [RestRoute(HttpMethod = HttpMethod.POST, PathInfo = "^/tseFinishTransaction")]
        public IHttpContext HandleFinishTransaction(IHttpContext context)
        {
            var trData = JsonConvert.DeserializeObject<TseTransactionRequest>(context.Request.Payload);

            if (TseClient == null || !TseClient.Initialized)
            {
                context.Response.SendResponse(JsonConvert.SerializeObject(new TransactionResult {Result = -1}));
                return context;
            }
            
            // Same id-0 rejection as the update route, again before any device access.
            if (trData.TransactionId == 0)
            {
                context.Response.SendResponse(JsonConvert.SerializeObject(new TransactionResult {Result = -1}));
                return context;
            }

            TseClient.OpenDirect();
            
            trData.TransactionDate = trData.TransactionDate / 1000;
            TseClient.SetTime(trData.TransactionDate, null);

            TransactionResult result;
            try
            {
                // Uses the fixed text "FinishReceipt", and the id conversion is caught the same
                // way as in the update route.
                result = TseNativeApi.FinishTransaction(trData.ClientId, Convert.ToUInt32(trData.TransactionId), trData.ProcessData,
                    "FinishReceipt");
            }
            catch (Exception)
            {
                result = new TransactionResult {Result = -1};
            }
            finally
            {
                TseNativeApi.Close();
            }

            var answer = JsonConvert.SerializeObject(result);
            context.Response.SendResponse(answer);

            return context;
        }

        [RestRoute(HttpMethod = HttpMethod.POST, PathInfo = "^/tseGetExport")]
        public IHttpContext HandleTseExports(IHttpContext context)
        {
            var exportData = JsonConvert.DeserializeObject<TseExportRequest>(context.Request.Payload);

            // Unlike the other routes, failed guards here reply with HTTP 400 and no JSON body.
            if (TseClient == null || !TseClient.Initialized)
            {
                context.Response.SendResponse(HttpStatusCode.BadRequest);
                return context;
            }
            // A null, empty or whitespace-only ClientId is rejected with 400.
            if (string.IsNullOrWhiteSpace(exportData.ClientId))
            {
                context.Response.SendResponse(HttpStatusCode.BadRequest);
                return context;
            }

            TseClient.OpenDirect();

            List<byte> response;
            try
            {
                // The bytes are copied into a List<byte> so Json.NET writes a JSON array of
                // numbers instead of the base64 string it uses for byte[]. On failure the reply is
                // an empty array [].
                response = new List<byte>(TseNativeApi.GetLogExport(exportData));
                TseNativeApi.GetLogExport(exportData);
            }
            catch (Exception)
            {
                response = new List<byte>();
            }
            finally
            {
                TseNativeApi.Close();
            }

            var answer = JsonConvert.SerializeObject(response);
            context.Response.SendResponse(answer);

            return context;
        }
        
        [RestRoute(HttpMethod = HttpMethod.GET, PathInfo = "^/tseGetCertificates")]
        public IHttpContext HandleCertificateExports(IHttpContext context)
        {
            // Only the Initialized guard applies here, since this GET route takes no payload.
            if (TseClient == null || !TseClient.Initialized)
            {
                context.Response.SendResponse(HttpStatusCode.BadRequest);
                return context;
            }

            TseClient.OpenDirect();

            List<byte> response;
            try
            {
                // Copied into a List<byte> for the same numeric-array JSON output as the log
                // export, with an empty array on failure.
                response = new List<byte>(TseNativeApi.GetCertificateExport());
                TseNativeApi.GetCertificateExport();
            }
            catch (Exception)
            {
                response = new List<byte>();
            }
            finally
            {
                TseNativeApi.Close();
            }

            var answer = JsonConvert.SerializeObject(response);
            context.Response.SendResponse(answer);

            return context;
        }

        #endregion
    }
}
