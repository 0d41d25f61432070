/*
 * Exposes two signing-device backends as Grapevine HTTP routes, with request and response bodies
 * read and written as JSON through Newtonsoft. One backend is a TseNativeApi instance held in a
 * static property, and its handlers follow a fixed order: OpenDirect on the instance, then one or
 * more operations, then the static TseNativeApi.Close in a finally block. The other backend is a
 * SwissBitTse instance, also static, which is called directly with no open or close. Both
 * instances are created by the init or setup routes and reused by every later request until they
 * are replaced. Most failures come back as a value in the response, such as an Exception text, a
 * Result of -1 or an empty list, rather than as an error status.
 */
using System;
using System.Collections.Generic;
using Fenviza.TcpServices;
using Fenviza.TcpServices.Containers;
using IxnoNo.Utility;
using Fenviza.TcpServices.Tse;
using Grapevine;
using Grapevine.Server;
using Grapevine.Server.Attributes;
using Grapevine.Shared;
using Newtonsoft.Json;

namespace Fenviza.TcpServices.TcpCommunication
{
    /// <summary>
    /// The handlers keep no instance state. Everything carried between requests lives in the two
    /// static properties, so any later init call replaces the client that all the other routes use.
    /// </summary>
    [RestResource]
    public sealed class TseResource
    {
        /// <summary>
        /// Assigned by /tseFirstBoot and /tseInit. Only /tseInit sets Initialized to true in this
        /// class, and the status, set-time, transaction and export routes check that flag before
        /// touching the device.
        /// </summary>
        private static TseNativeApi TseClient { get; set; }

        /// <summary>
        /// Assigned by /swissBitInit or /swissBitSetup. Its Status object is what the SwissBit
        /// routes serialise back to the caller.
        /// </summary>
        private static SwissBitTse SwissBit { get; set; }
        
        [RestRoute(HttpMethod = HttpMethod.POST, PathInfo = "^/tseFirstBoot")]
        public Grapevine.Interfaces.Server.IHttpContext HandleFirstBootInit(Grapevine.Interfaces.Server.IHttpContext context)
        {
            var requestPayload = context.Request.Payload;
            var initTse = JsonConvert.DeserializeObject<InitTse>(requestPayload);
            // Builds a fresh client from the payload's pins, puks and device path, and discards
            // any previous one. This handler never sets Initialized, so the routes that check it
            // depend on a later /tseInit.
            TseClient = new TseNativeApi(initTse.AdminPin, initTse.AdminPuk, initTse.TimeAdminPin, initTse.TimeAdminPuk, initTse.DevicePath);
            // OpenDirect is outside the try, so the finally Close runs only after opening has
            // succeeded.
            TseClient.OpenDirect();
            TseStatus tseStatus;
            try
            {
                tseStatus = TseClient.FirstBootSetup(initTse);
                // Request times are in milliseconds, the same unit DateUtility.ToMillisecondEpoch
                // gives at the transaction route, while SetTime is given seconds, so 90000 becomes
                // 90.
                TseClient.SetTime(initTse.Date/1000);
            }
            catch (Exception)
            {
                // A failure in either setup or the clock set replaces the whole result with a
                // status that carries only this text.
                tseStatus = new TseStatus { Exception = "InitFailed" };
            }
            finally
            {
                // Close is called on the type, not on the instance, and it runs whether or not the
                // calls above threw.
                TseNativeApi.Close();
            }
            var tseStatusJson = JsonConvert.SerializeObject(tseStatus);
            context.Response.SendResponse(tseStatusJson);
            return context;
        }

        [RestRoute(HttpMethod = HttpMethod.POST, PathInfo = "^/tseInit")]
        public Grapevine.Interfaces.Server.IHttpContext HandleTseInit(Grapevine.Interfaces.Server.IHttpContext context)
        {
            var requestPayload = context.Request.Payload;
            var initTse = JsonConvert.DeserializeObject<InitTse>(requestPayload);
            // As in first boot, a new client is built from the payload and replaces the stored
            // one.
            TseClient = new TseNativeApi(initTse.AdminPin, initTse.AdminPuk, initTse.TimeAdminPin, initTse.TimeAdminPuk, initTse.DevicePath);
            TseClient.OpenDirect();
            // The pin status is only written to the console and has no effect on the response.
            int pinStatus = TseClient.GetPinStatus();
            Console.WriteLine(pinStatus);
            TseStatus tseStatus;
            try
            {
                // The clock is set from the payload time in seconds, then the status is read.
                // Initialized becomes true only if both calls return without throwing.
                TseClient.SetTime(initTse.Date / 1000);
                tseStatus = TseClient.GetStatus();
                TseClient.Initialized = true;
                
            }
            catch (Exception)
            {
                // On failure, Initialized keeps whatever value the new client started with, and
                // the caller receives this text.
                tseStatus = new TseStatus {Exception = "Status Failed"};
            }
            finally
            {
                TseNativeApi.Close();
            }
            var tseStatusJson = JsonConvert.SerializeObject(tseStatus);
            context.Response.SendResponse(tseStatusJson);
            return context;
        }


        [RestRoute(HttpMethod = HttpMethod.POST, PathInfo = "^/swissBitInit")]
        public Grapevine.Interfaces.Server.IHttpContext HandleSwissbitInit(Grapevine.Interfaces.Server.IHttpContext context)
        {
            var requestPayload = context.Request.Payload;
            var initTse = JsonConvert.DeserializeObject<InitTse>(requestPayload);

            // An existing device that passed its self test is kept and only resynchronised: its
            // time is set from its own Now and its state is refreshed. In that branch the payload
            // is ignored. Otherwise, including on the first call, a new SwissBitTse is built from
            // the payload.
            if (SwissBit != null && SwissBit.Status.PassedSelfTest)
            {
                // send current time
                SwissBit.SetTime(SwissBit.Now());
                SwissBit.UpdateState();
            }
            else
                SwissBit = new SwissBitTse(initTse.AdminPin, initTse.AdminPuk, initTse.TimeAdminPin, initTse.TimeAdminPuk, initTse.DevicePath, initTse.ClientId);
            // The body is the Status of whichever instance is now held.
            var tseStatusJson = JsonConvert.SerializeObject(SwissBit.Status);
            context.Response.SendResponse(tseStatusJson);
            return context;
        }

        [RestRoute(HttpMethod = HttpMethod.POST, PathInfo = "^/swissBitSetup")]
        public Grapevine.Interfaces.Server.IHttpContext HandleSwissbitSetup(Grapevine.Interfaces.Server.IHttpContext context)
        {
            var requestPayload = context.Request.Payload;
            var initTse = JsonConvert.DeserializeObject<InitTse>(requestPayload);
            // Unlike /swissBitInit, this always replaces the held instance and then runs SetupTse
            // with the payload's client id. There is no try here, so an exception leaves the
            // handler.
            SwissBit = new SwissBitTse(initTse.AdminPin, initTse.AdminPuk, initTse.TimeAdminPin, initTse.TimeAdminPuk, initTse.DevicePath, initTse.ClientId);
            SwissBit.SetupTse(initTse.ClientId);
            var tseStatusJson = JsonConvert.SerializeObject(SwissBit.Status);
            context.Response.SendResponse(tseStatusJson);
            return context;
        }

        [RestRoute(HttpMethod = HttpMethod.POST, PathInfo = "^/tseUnblockUser")]
        public Grapevine.Interfaces.Server.IHttpContext HandleTseUnblockUser(Grapevine.Interfaces.Server.IHttpContext context)
        {
            var requestPayload = context.Request.Payload;
            var unblockUser = JsonConvert.DeserializeObject<UnlockUser>(requestPayload);
            // A separate client is built only to open the device at the given path, using empty
            // pin and puk arrays. The stored TseClient is neither used nor replaced.
            var unblockClient = new TseNativeApi(new byte[0], new byte[0], new byte[0], new byte[0], unblockUser.DevicePath);
            unblockClient.OpenDirect();
            int tseResult = -1;
            try
            {
                // If the call throws, the result stays -1. Otherwise the device's return code is
                // sent as a bare JSON number.
                tseResult = TseNativeApi.UnblockUser(unblockUser.UserName, unblockUser.Puk, unblockUser.NewPin);
            }
            catch (Exception)
            {
            }
            finally
            {
                TseNativeApi.Close();
            }
            var result = JsonConvert.SerializeObject(tseResult);
            context.Response.SendResponse(result);
            return context;
        }

        [RestRoute(HttpMethod = HttpMethod.POST, PathInfo = "^/tseMapErsToKey")]
        public Grapevine.Interfaces.Server.IHttpContext HandleMapErsToKey(Grapevine.Interfaces.Server.IHttpContext context)
        {
            var requestPayload = context.Request.Payload;
            var ersToKey = JsonConvert.DeserializeObject<ErsToKey>(requestPayload);
            // Uses the stored client, so /tseFirstBoot or /tseInit must have run first. The clock
            // is set with the ASCII bytes of the payload's TimeAdminAuth.
            TseClient.OpenDirect();
            var now = DateTime.UtcNow;
            // Converts the current UTC time to whole seconds since the Unix epoch.
            var unixTime = ((DateTimeOffset)now).ToUnixTimeSeconds();
            TseClient.SetTime(unixTime, System.Text.Encoding.ASCII.GetBytes(ersToKey.TimeAdminAuth));
            int result = -1;
            try
            {
                // A null or empty serial number selects the overload that takes only the register
                // id; otherwise both values are passed.
                result = ersToKey.SerialNumber == null || ersToKey.SerialNumber.Length == 0 
                    ? TseNativeApi.MapErsToKey(ersToKey.RegisterId)
                    : TseNativeApi.MapErsToKey(ersToKey.RegisterId, ersToKey.SerialNumber);
            }
            catch (Exception)
            {
            }
            finally
            {
                TseNativeApi.Close();
            }
            // The body is true only when the call returned 0. A thrown exception leaves -1, so the
            // caller gets false.
            var responseBody = JsonConvert.SerializeObject(result == 0);
            context.Response.SendResponse(responseBody);
            return context;
        }

        
        [RestRoute(HttpMethod = HttpMethod.GET, PathInfo = "^/tseStatus")]
        public Grapevine.Interfaces.Server.IHttpContext HandleTseStatus(Grapevine.Interfaces.Server.IHttpContext context)
        {
            // Answers Not Initialized without opening the device when no client exists or /tseInit
            // has not yet succeeded.
            if (TseClient == null || TseClient.Initialized == false)
            {
                context.Response.SendResponse(JsonConvert.SerializeObject(new TseStatus { Exception = "Not Initialized" }));
                return context;
            }
            TseClient.OpenDirect();
            TseStatus tseStatus;
            try
            {
                // Reads the status through the stored client. Any exception is replaced by a
                // StatusFailed text below.
                tseStatus = TseClient.GetStatus();
            }
            catch (Exception)
            {
                tseStatus = new TseStatus { Exception = "StatusFailed" };
            }
            finally
            {
                TseNativeApi.Close();
            }
            var tseStatusJson = JsonConvert.SerializeObject(tseStatus);
            context.Response.SendResponse(tseStatusJson);
            return context;
        }

        [RestRoute(HttpMethod = HttpMethod.GET, PathInfo = "^/swissBitStatus")]
        public Grapevine.Interfaces.Server.IHttpContext HandleSwissBitStatus(Grapevine.Interfaces.Server.IHttpContext context)
        {
            // Before either SwissBit route has run, the property is null and the body is the JSON
            // literal null.
            var tseStatusJson = JsonConvert.SerializeObject(SwissBit?.Status);
            context.Response.SendResponse(tseStatusJson);
            return context;
        }

        [RestRoute(HttpMethod = HttpMethod.GET, PathInfo = "^/tseActivate")]
        public Grapevine.Interfaces.Server.IHttpContext HandleTseActivate(Grapevine.Interfaces.Server.IHttpContext context)
        {
            // Relies on a client stored by an earlier init route. The clock is set to current UTC
            // seconds before activation, and the result stays -1 if activation throws.
            TseClient.OpenDirect();
            var now = DateTime.UtcNow;
            var unixTime = ((DateTimeOffset)now).ToUnixTimeSeconds();
            TseClient.SetTime(unixTime);
            int result = -1;
            try
            {
                result = TseNativeApi.ActivateTse();
            }
            catch (Exception)
            {
            }
            finally
            {
                TseNativeApi.Close();
            }
            var responseBody = JsonConvert.SerializeObject(result);
            context.Response.SendResponse(responseBody);
            return context;
        }

        [RestRoute(HttpMethod = HttpMethod.GET, PathInfo = "^/tseDeactivate")]
        public Grapevine.Interfaces.Server.IHttpContext HandleTseDeactivate(Grapevine.Interfaces.Server.IHttpContext context)
        {
            // Unlike activation, no clock set happens here. The raw return code, or -1 if the call
            // throws, is sent back.
            TseClient.OpenDirect();
            int result = -1;
            try
            {
                result = TseNativeApi.DeactivateTse();
            }
            catch (Exception)
            {
            }
            finally
            {
                TseNativeApi.Close();
            }
            var responseBody = JsonConvert.SerializeObject(result);
            context.Response.SendResponse(responseBody);
            return context;
        }


        [RestRoute(HttpMethod = HttpMethod.POST, PathInfo = "^/tseSetTime")]
        public Grapevine.Interfaces.Server.IHttpContext HandleSetTime(Grapevine.Interfaces.Server.IHttpContext context)
        {
            if (TseClient == null || TseClient.Initialized == false)
            {
                context.Response.SendResponse(JsonConvert.SerializeObject(new TseStatus { Exception = "Not Initialized" }));
                return context;
            }
            var requestPayload = context.Request.Payload;
            // The body is a bare JSON number in milliseconds. For example, 90000 is passed on as
            // 90 seconds, and the status is read back after the clock is set.
            long time = JsonConvert.DeserializeObject<long>(requestPayload);
            TseClient.OpenDirect();
            TseStatus tseStatus;
            try
            {
                TseClient.SetTime(time / 1000);
                tseStatus = TseClient.GetStatus();
            }
            catch (Exception)
            {
                tseStatus = new TseStatus { Exception = "Status Failed" };
            }
            finally
            {
                TseNativeApi.Close();
            }
            TseNativeApi.Close();
            var tseStatusJson = JsonConvert.SerializeObject(tseStatus);
            context.Response.SendResponse(tseStatusJson);
            return context;
        }

        [RestRoute(HttpMethod = HttpMethod.POST, PathInfo = "^/tseExecuteTransaction")]
        public Grapevine.Interfaces.Server.IHttpContext HandleExecuteTransaction(Grapevine.Interfaces.Server.IHttpContext context)
        {
            var requestPayload = context.Request.Payload;
            var requestData = JsonConvert.DeserializeObject<TseTransactionRequest>(requestPayload);
            // The payload is parsed before the check. An uninitialised client gets Result -1
            // without the device being opened.
            if (TseClient == null || TseClient.Initialized == false)
            {
                context.Response.SendResponse(JsonConvert.SerializeObject(new TransactionResult{Result = -1}));
                return context;
            }
            TseClient.OpenDirect();
            // The clock is set from the host time, converted by DateUtility.ToMillisecondEpoch and
            // divided by 1000 into seconds, before the transaction runs.
            TseClient.SetTime(DateUtility.ToMillisecondEpoch(DateTime.Now)/1000);
            TransactionResult transactionResult;
            try
            {
                transactionResult = TseClient.ExecuteFullTransaction(requestData.ClientId, requestData.ProcessData); //Here, the transaction gets exectuted
            }
            catch (Exception)
            {
                transactionResult = new TransactionResult{Result = -1};
            }
            finally
            {
                TseNativeApi.Close();
            }
            var resultJson = JsonConvert.SerializeObject(transactionResult);
            context.Response.SendResponse(resultJson);
            return context;
        }

        [RestRoute(HttpMethod = HttpMethod.POST, PathInfo = "^/swissBitExecuteTransaction")]
        public Grapevine.Interfaces.Server.IHttpContext HandleSwissbitTransaction(Grapevine.Interfaces.Server.IHttpContext context)
        {
            var requestPayload = context.Request.Payload;
            var requestData = JsonConvert.DeserializeObject<TseTransactionRequest>(requestPayload);
            // This checks Status.IsInitialized rather than PassedSelfTest. The SwissBitTse
            // instance is called directly, with no open or close around the call.
            if (SwissBit == null || SwissBit.Status.IsInitialized == false)
            {
                context.Response.SendResponse(JsonConvert.SerializeObject(new TransactionResult { Result = -1 }));
                return context;
            }
            TransactionResult transactionResult;
            try
            {
                transactionResult = SwissBit.ExecuteFullTransaction(requestData.ClientId, requestData.ProcessData); //Here, the transaction gets exectuted
            }
            catch (Exception)
            {
                transactionResult = new TransactionResult { Result = -1 };
            }
            var resultJson = JsonConvert.SerializeObject(transactionResult);
            context.Response.SendResponse(resultJson);
            return context;
        }

        [RestRoute(HttpMethod = HttpMethod.POST, PathInfo = "^/tseStartTransaction")]
        public Grapevine.Interfaces.Server.IHttpContext HandleStartTransaction(Grapevine.Interfaces.Server.IHttpContext context)
        {
            var requestPayload = context.Request.Payload;
            var requestData = JsonConvert.DeserializeObject<TseTransactionRequest>(requestPayload);
            if (TseClient == null || TseClient.Initialized == false)
            {
                context.Response.SendResponse(JsonConvert.SerializeObject(new TransactionResult{Result = -1}));
                return context;
            }
            TseClient.OpenDirect();
            TransactionResult transactionResult;
            try
            {
                // A fixed StartReceipt label and an empty string are passed along with the client
                // id and process data. This catch takes any exception, typed or not.
                transactionResult = TseNativeApi.StartTransaction(requestData.ClientId, requestData.ProcessData, "StartReceipt", "");
            }
            catch
            {
                transactionResult = new TransactionResult {Result = -1};
            }
            finally
            {
                TseNativeApi.Close();
            }
            
            var resultJson = JsonConvert.SerializeObject(transactionResult);
            context.Response.SendResponse(resultJson);
            return context;
        }

        [RestRoute(HttpMethod = HttpMethod.POST, PathInfo = "^/tseUpdateTransactions")]
        public Grapevine.Interfaces.Server.IHttpContext HandleUpdateTransactions(Grapevine.Interfaces.Server.IHttpContext context)
        {
            var requestPayload = context.Request.Payload;
            var requestData = JsonConvert.DeserializeObject<TseTransactionRequest>(requestPayload);
            if (TseClient == null || TseClient.Initialized == false)
            {
                context.Response.SendResponse(JsonConvert.SerializeObject(new TransactionResult{Result = -1}));
                return context;
            }
            
            // A transaction id of 0 is answered with -1 before the device is opened.
            if (requestData.TransactionId == 0)
            {
                context.Response.SendResponse(JsonConvert.SerializeObject(new TransactionResult{Result = -1}));
                return context;
            }
            TseClient.OpenDirect();
            TransactionResult transactionResult;
            try
            {
                // Convert.ToUInt32 sits inside the try, so an id that does not fit a UInt32 also
                // ends as Result -1.
                transactionResult = TseNativeApi.UpdateTransaction(requestData.ClientId, Convert.ToUInt32(requestData.TransactionId), requestData.ProcessData, "UpdateReceipt");
            }
            catch (Exception )
            {
                transactionResult = new TransactionResult {Result = -1};
            }
            finally
            {
                TseNativeApi.Close();
            }
            var resultJson = JsonConvert.SerializeObject(transactionResult);
            context.Response.SendResponse(resultJson);
            return context;
        }

        [RestRoute(HttpMethod = HttpMethod.POST, PathInfo = "^/tseFinishTransaction")]
        public Grapevine.Interfaces.Server.IHttpContext HandleFinishTransaction(Grapevine.Interfaces.Server.IHttpContext context)
        {
            string requestPayload = context.Request.Payload;
            var requestData = JsonConvert.DeserializeObject<TseTransactionRequest>(requestPayload);
            if (TseClient == null || TseClient.Initialized == false)
            {
                context.Response.SendResponse(JsonConvert.SerializeObject(new TransactionResult{Result = -1}));
                return context;
            }
            // The same two refusals as the update route apply: no initialised client, or an id of
            // 0.
            if (requestData.TransactionId == 0)
            {
                context.Response.SendResponse(JsonConvert.SerializeObject(new TransactionResult{Result = -1}));
                return context;
            }
            TseClient.OpenDirect();
            TransactionResult transactionResult;
            try
            {
                // Same conversion and error handling as the update route, but with the
                // FinishReceipt label.
                transactionResult = TseNativeApi.FinishTransaction(requestData.ClientId, Convert.ToUInt32(requestData.TransactionId), requestData.ProcessData, "FinishReceipt"); 
            }
            catch (Exception)
            {
                transactionResult = new TransactionResult{Result = -1};
            }
            finally
            {
                TseNativeApi.Close();
            }
            
            var resultJson = JsonConvert.SerializeObject(transactionResult);
            context.Response.SendResponse(resultJson);
            return context;
        }

        [RestRoute(HttpMethod = HttpMethod.POST, PathInfo = "^/tseGetExport")]
        public Grapevine.Interfaces.Server.IHttpContext HandleTseExports(Grapevine.Interfaces.Server.IHttpContext context)
        {
            var requestPayload = context.Request.Payload;
            var exportRequest = JsonConvert.DeserializeObject<TseExportRequest>(requestPayload);
            if (TseClient == null || TseClient.Initialized == false)
            {
                // Unlike the transaction routes, a missing or uninitialised client, or a blank
                // ClientId, yields an HTTP 400 status instead of a JSON body.
                context.Response.SendResponse(HttpStatusCode.BadRequest);
                return context;
            }
            if (string.IsNullOrWhiteSpace(exportRequest.ClientId))
            {
                context.Response.SendResponse(HttpStatusCode.BadRequest);
                return context;
            }
            TseClient.OpenDirect();
            List<byte> bytes;
            try
            {
                // The export is copied into a List<byte>, so Newtonsoft writes it as a JSON array
                // of numbers; a byte[] would be written as a base64 string. An exception produces
                // an empty array.
                bytes = new List<byte>(TseNativeApi.GetLogExport(exportRequest));
                TseNativeApi.GetLogExport(exportRequest);
            }
            catch (Exception)
            {
                bytes = new List<byte>();
            }
            finally
            {
                TseNativeApi.Close();
            }
            var resultJson = JsonConvert.SerializeObject(bytes);
            context.Response.SendResponse(resultJson);
            return context;
        }

        [RestRoute(HttpMethod = HttpMethod.GET, PathInfo = "^/tseGetCertificates")]
        public Grapevine.Interfaces.Server.IHttpContext HandleCertificateExports(Grapevine.Interfaces.Server.IHttpContext context)
        {
            // Follows the export route but has no request body; only the client check can produce
            // the 400 status.
            if (TseClient == null || TseClient.Initialized == false)
            {
                context.Response.SendResponse(HttpStatusCode.BadRequest);
                return context;
            }
            TseClient.OpenDirect();
            List<byte> bytes;
            try
            {
                // Copied into a List<byte> for the same JSON array form as the log export. An
                // exception produces an empty array.
                bytes = new List<byte>(TseNativeApi.GetCertificateExport());
                TseNativeApi.GetCertificateExport();
            }
            catch (Exception)
            {
                bytes = new List<byte>();
            }
            finally
            {
                
                TseNativeApi.Close();
            }
            var resultJson = JsonConvert.SerializeObject(bytes);
            context.Response.SendResponse(resultJson);
            return context;
        }

    }
}
