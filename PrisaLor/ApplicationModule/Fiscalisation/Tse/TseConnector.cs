/*
 * Sends one transaction request to a TSE service over HTTP on port 8005 at the given address and
 * returns the parsed result. The request carries the caller's process data, a timestamp from
 * DateUtility.ToMillisecondEpoch for now, and the configured TseClientId. The SwissbitTse flag
 * chooses the endpoint. The call blocks on both the request and the response streams, and it logs
 * the returned SignatureValue before handing the result back.
 */
using System;
using System.Net;
using PrisaLor.Containers;
using PrisaLor.Model;
using PrisaLor.Utility;
using LorsaLio.Module;
using LorsaLio.Utility;
using IxnoNo;
using Newtonsoft.Json;

namespace PrisaLor.ApplicationModule.Fiscalisation.Tse
{
    public class TseConnector
    {
        /// <summary>
        /// TSE transaction
        /// </summary>
        /// <param name="receiptData">process data</param>
        /// <param name="address">address of http daemon</param>
        /// <returns></returns>
        public static TransactionResult TseTransaction(string receiptData, string address)
        {
            // create request container
            var request = new TseTransactionRequest
            {
                ProcessData = receiptData,
                TransactionDate = DateUtility.ToMillisecondEpoch(DateTime.Now),
                ClientId = SessionDispatcher.SharedSession.CurrentConfig.TseClientId
            };

            // The two endpoints differ only in path. The address is inserted verbatim, so it must
            // be a bare host name or IP with no scheme or port.
            var uri = "http://" + address + ":8005/tseExecuteTransaction";

            if (SessionDispatcher.SharedSession.CurrentConfig.SwissbitTse)
            {
                uri = "http://" + address + ":8005/swissBitExecuteTransaction";
            }


            //create web request
            var webRequest = (HttpWebRequest)WebRequest.Create(uri);
            webRequest.ContentType = "application/json";
            webRequest.Method = "POST";

            TransactionResult transactionResult;

            //try to send
            using (var streamWriter = new System.IO.StreamWriter(webRequest.GetRequestStream()))
            {
                var json = JsonConvert.SerializeObject(request);

                streamWriter.Write(json);
                streamWriter.Flush();
                streamWriter.Close();
            }

            //read response
            using (var streamReader = new System.IO.StreamReader(((HttpWebResponse)webRequest.GetResponse()).GetResponseStream()))
            {
                // Failures from GetRequestStream or GetResponse, including HTTP error statuses,
                // surface as WebException to the caller; nothing here catches them.
                transactionResult = JsonConvert.DeserializeObject<TransactionResult>(streamReader.ReadToEnd());
            }

            // log stuff
            LogModule.SaveLog(new LogEntry
            {
                Comment = "RECEIPT_INSIKA",
                EntryType = "110",
                OriginalValue = "REGULAR",
                ChangedValue = transactionResult.SignatureValue
            });

            return transactionResult;
        }
    }
}
