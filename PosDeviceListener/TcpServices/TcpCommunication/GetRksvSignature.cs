/*
 * Exposes RKSV receipt-signing routes backed by the static RksvUtility. The signing route first
 * loads the client-supplied server configuration into RksvUtility if none is set yet. It then
 * signs one receipt and returns OCR code, QR data and two log lines taken from that signature.
 * Other routes run first-run activation, card initialization and the AES key query, and serialize
 * their results back as JSON.
 */
using System;
using System.Management;
using PosDeviceListener.Properties;
using PrisaLor.Containers;
using IxnoNo.Wrappers;
using Grapevine.Interfaces.Server;
using Grapevine.Server;
using Grapevine.Server.Attributes;
using Grapevine.Shared;
using Newtonsoft.Json;
using WindowsNative;
using WindowsNative.Model;

namespace PosDeviceListener.TcpServices.TcpCommunication
{
    [RestResource]
    public sealed class GetRksvSignature
    {
        /// <summary>
        /// Creates the signature of a receipt.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns></returns>
        [RestRoute(HttpMethod = HttpMethod.POST, PathInfo = @"^/rksv")]
        public IHttpContext HandleRksvSignatureRequest(IHttpContext context)
        {
            String contents = context.Request.Payload;

            var request = JsonConvert.DeserializeObject<RksvWrapper>(contents);

            // Only the first signing request after RksvUtility is unset runs the startup check
            // with this configuration; later requests ignore ServerConfig and use the state
            // already in RksvUtility.
            if (!RksvUtility.IsSet)
            {
                var rksvInfo = new RksvInfo
                {
                    RegisterName = request.ServerConfig.RegisterName,
                    AesKey = request.ServerConfig.AesKey,
                    ReceiptPrefix = request.ServerConfig.ReceiptPrefix,
                    Pin = request.ServerConfig.Pin,
                    Turnover = request.ServerConfig.Turnover,
                    LastReceiptId = request.ServerConfig.LastReceiptId,
                    Cin = request.ServerConfig.Cin,
                    Uid = request.ServerConfig.Uid,
                    Certificate = request.ServerConfig.Certificate,
                    CertificateSerialNumber = request.ServerConfig.CertificateSerialNumber,
                    CertificatePublicKey = request.ServerConfig.CertificatePublicKey,
                    FirstDamagedReceiptSignature = request.ServerConfig.FirstDamagedReceiptSignature,
                    LastDamagedReceiptSignature = request.ServerConfig.LastDamagedRecieptSignature,
                    DeviceDamagedStartDate = request.ServerConfig.DeviceDamagedStartDate
                };

                //Perform a startup check
                RksvUtility.RegularStartupCheck(rksvInfo);
            }

            // The getters below read the state left by this call, so they must run after it and
            // only when it returns true.
            if(RksvUtility.CreateReceiptSignature(request.SignatureCreationData.Key, request.SignatureCreationData.Value))
            {
                string ocrCode = RksvUtility.GetOcrCode();
                byte[] qrCode = RksvUtility.GetQrData();

                // Builds "receiptNumber;signature"; for example, receipt 17 with signature S gives
                // "17;S".
                string depLogEntry = RksvUtility.GetReceiptNumber() + ";" + RksvUtility.GetDepLogSignature();

                // Builds "#number;kind;turnover;code", where the kind text comes from the same key
                // passed to CreateReceiptSignature.
                string rksvSignLogEntry = "#" + RksvUtility.GetReceiptNumber() + ";" + RksvUtility.GetKingOfReceiptAsString(request.SignatureCreationData.Key) + ";" +
                                          RksvUtility.GetTurnover() + ";" + RksvUtility.GetMachineReadableCode();

                RksvSignatureResponse response = new RksvSignatureResponse
                {
                    OcrCode = ocrCode,
                    FiscalQr = qrCode,
                    DepLogEntry = depLogEntry,
                    SignLogEntry = rksvSignLogEntry,
                    ReceiptSignature = RksvUtility.GetLastSignature()
                };

                context.Response.SendResponse(JsonConvert.SerializeObject(response));
            }
            else
            {
                // A failed signature sends a null body rather than an error object, so clients
                // must handle an empty reply.
                context.Response.SendResponse(null);
            }


            return context;
        }

        /// <summary>
        /// Activates the signature device.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns></returns>
        [RestRoute(HttpMethod = HttpMethod.POST, PathInfo = @"^/ActivateRksv")]
        public IHttpContext HandleRksvActivationRequest(IHttpContext context)
        {
            String contents = context.Request.Payload;

            var request = JsonConvert.DeserializeObject<ActivateRksvWrapper>(contents);

            // The activation values come straight from the request; the returned info is copied
            // field by field into RksvInfoWrapper for serialization.
            var info = RksvUtility.FirstrunSetup(request.RegisterId, request.AesKey, request.AesChecksum, request.Pin, request.ReceiptId);

            RksvInfoWrapper info2 = new RksvInfoWrapper
            {
                AesKey = info.AesKey,
                AesChecksum = info.AesChecksum,
                AwaitingCollectionReceipt = info.AwaitingCollectionReceipt,
                IsActive = info.IsActive,
                CertificatePublicKey = info.CertificatePublicKey,
                CertificateSerialNumber = info.CertificateSerialNumber,
                Certificate = info.Certificate,
                Cin = info.Cin,
                DeviceDamagedStartDate = info.DeviceDamagedStartDate,
                FirstDamagedReceiptSignature = info.FirstDamagedReceiptSignature,
                LastDamagedReceiptSignature = info.LastDamagedReceiptSignature,
                LastReceiptId = info.LastReceiptId,
                LastSignature = info.LastSignature,
                TrainingMode = info.TrainingMode,
                RegisterName = info.RegisterName,
                Pin = info.Pin,
                ReceiptPrefix = info.ReceiptPrefix,
                StartReceiptPrinted = info.StartReceiptPrinted,
                Turnover = info.Turnover,
                Uid = info.Uid
            };

            string json = JsonConvert.SerializeObject(info2);
            context.Response.SendResponse(json);

            return context;
        }

        [RestRoute(HttpMethod = HttpMethod.GET, PathInfo = @"^/InitializeRksv")]
        public IHttpContext HandleInitRksvRequest(IHttpContext context)
        {
            // The InitializeCard result is serialized directly with no wrapping or error handling
            // here.
            string json = JsonConvert.SerializeObject(RksvUtility.InitializeCard());

            context.Response.SendResponse(json);

            return context;
        }

        [RestRoute(HttpMethod = HttpMethod.GET, PathInfo = @"^/GetAesRksv")]
        public IHttpContext HandleAesSetRksvRequest(IHttpContext context)
        {
            // Returns the AES set from RksvUtility as JSON, with no input read from the request.
            string json = JsonConvert.SerializeObject(RksvUtility.GetAesSet());

            context.Response.SendResponse(json);

            return context;
        }
    }
}
