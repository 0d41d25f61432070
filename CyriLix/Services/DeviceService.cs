/*
 * Sends customer-display, receipt-reprint, cash-drawer and user-report requests to a remote
 * service through RestCommunication and returns a success flag. Most operations call HollowGet
 * with an endpoint name and one argument, which is empty except for the session id. Only the
 * customer-display print posts a list of lines instead, and it turns any exception into false.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Threading.Tasks;
using CyriLix.HttpUtilities;
using CyriLix.Interfaces;

namespace CyriLix.Services
{
	public class DeviceService : IDeviceService
	{
		#region IDeviceService

		public async Task<bool> PrintCustomerDisplayGreetingAsync()
		{
			return await RestCommunication.HollowGet("PrintCustomerDisplayGreeting", String.Empty);
		}

		public async Task<bool> PrintToCustomerDisplayClosedAsync()
		{
			return await RestCommunication.HollowGet("PrintCustomerDisplayClosed", String.Empty);
		}

		public async Task<bool> PrintToCustomerDisplayAsync(List<string> toSend)
		{
			try
			{
				// The reply body is parsed as a JSON boolean, so a body of true yields true; a
				// malformed body or a failed post ends in the catch.
				return JsonConvert.DeserializeObject<bool>(await RestCommunication.PostToServerAsync(toSend, "PrintToCustomer"));
			}
			catch(Exception)
			{
				return false;
			}
		}

		public async Task<bool> ReprintLastReceiptAsync()
		{
			return await RestCommunication.HollowGet("ReprintLastReceipt", String.Empty);
		}

		public async Task<bool> ReprintLastBusinessReceiptAsync()
		{
			return await RestCommunication.HollowGet("ReprintLastReceiptWithBusinessReceipt", String.Empty);
		}

		public async Task<bool> OpenCashDrawerAsync()
		{
			return await RestCommunication.HollowGet("OpenCashDrawer", String.Empty);
		}

		public async Task<bool> PrintUserReportAsync(string sessionId)
		{
			// This is the only call here that passes a caller value to HollowGet.
			return await RestCommunication.HollowGet("PrintUserReport", sessionId);
		}

		#endregion
	}
}
