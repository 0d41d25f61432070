/*
 * Sends device commands for the customer display, receipt reprints, cash drawer and user report to
 * a server through RestCommunication, and returns each call's boolean result; the class keeps no
 * fields, so its methods share no state and need no call order.
 */
using CyriLix.Interfaces;
using CyriLix.Settings;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using CyriLix.HttpUtilities;
using Newtonsoft.Json;

namespace CyriLix.Services
{
    public class DeviceService : IDeviceService
    {
        public async Task<bool> PrintCustomerDisplayGreetingAsync()
        {
            return await RestCommunication.HollowGet("PrintCustomerDisplayGreeting", string.Empty);
        }
        public async Task<bool> PrintToCustomerDisplayClosedAsync()
        {
            return await RestCommunication.HollowGet("PrintCustomerDisplayClosed", string.Empty);
        }
        public async Task<bool> PrintToCustomerDisplayAsync(List<string> toSend)
        {
            // Unlike the other methods, this posts the given lines as a request body and parses
            // the returned response text as JSON into a bool.
            return JsonConvert.DeserializeObject<bool>(await RestCommunication.PostToServerAsync(toSend, "PrintToCustomer"));
        }
        public async Task<bool> ReprintLastReceiptAsync()
        {
            return await RestCommunication.HollowGet("ReprintLastReceipt", string.Empty);
        }
        public async Task<bool> ReprintLastBusinessReceiptAsync()
        {
            return await RestCommunication.HollowGet("ReprintLastReceiptWithBusinessReceipt", string.Empty);
        }
        public async Task<bool> OpenCashDrawerAsync()
        {
            return await RestCommunication.HollowGet("OpenCashDrawer", string.Empty);
        }
        public async Task<bool> PrintUserReportAsync(string sessionId)
        {
            // The session id is the only value passed to the server call here; every other GET
            // call in this class passes an empty string.
            return await RestCommunication.HollowGet("PrintUserReport", sessionId);
        }
    }
}
