/*
 * Opens a cash drawer by POSTing a JSON PrintRequest to an HTTP service on port 8005 at the given
 * address. If the configured cash-drawer port contains "COM", an empty payload goes to
 * /SerialCashDrawer. Otherwise command bytes from the default printer driver go to /print. Both
 * paths block on the synchronous web request, read and discard the response body, and return true,
 * so failures arrive as exceptions rather than as false.
 */
using PrisaLor.Model;
using LorsaLio.Module;
using IxnoNo;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using PrisaLor.Containers;

namespace PrisaLor.ApplicationModule;

public static class DeviceModule
{
    public static async Task<bool> OpenCashDrawer(string address)
    {
        //in case of serial cashdrawer
        if (SessionDispatcher.SharedSession.CurrentConfig.CashDrawerPort.Contains("COM"))
        {
            // The payload is empty because the serial endpoint only needs the port name carried in
            // PrinterName.
            var requestObj = new PrintRequest { PrinterName = SessionDispatcher.SharedSession.CurrentConfig.CashDrawerPort, Payload = new byte[0] };
            var httpWebRequest = (HttpWebRequest)WebRequest.Create("http://" + address + ":8005/SerialCashDrawer");
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.Method = "POST";
            using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
            {
                streamWriter.Write(JsonConvert.SerializeObject(requestObj));
                streamWriter.Flush();
                streamWriter.Close();
            }

            // Reading the response waits for the request to finish; an HTTP error status makes
            // GetResponse throw a WebException, and a null stream throws
            // InvalidOperationException.
            using (var streamReader = new StreamReader(((HttpWebResponse)httpWebRequest.GetResponse()).GetResponseStream() ?? throw new InvalidOperationException()))
                streamReader.ReadToEnd();
            return true;
        }

        var printDriver = await PrinterDriversModule.GetPrinterDriverById(SessionDispatcher.SharedSession.CurrentConfig.DefaultPrinterId);
        var printData = new List<byte> { };
        // The init command is added twice before the drawer command, so the payload is init, init,
        // open in that order.
        printData.AddRange(printDriver.InitPrinterCommand);
        printData.AddRange(printDriver.InitPrinterCommand);
        printData.AddRange(printDriver.OpenCashDrawerCommand);
        // A port string containing "angeschlossen" (case-sensitive here) routes the command
        // through the default printer's WinHandle; any other value is used directly as the printer
        // name.
        var printerAddress = SessionDispatcher.SharedSession.CurrentConfig.CashDrawerPort.Contains("angeschlossen") ? printDriver.WinHandle : SessionDispatcher.SharedSession.CurrentConfig.CashDrawerPort;
        var printRequest = new PrintRequest { PrinterName = printerAddress, Payload = printData.ToArray() };
            
        var printWebRequest = (HttpWebRequest)WebRequest.Create("http://" + address + ":8005/print");
        printWebRequest.ContentType = "application/json";
        printWebRequest.Method = "POST";
        using (var streamWriter = new StreamWriter(printWebRequest.GetRequestStream()))
        {
            streamWriter.Write(JsonConvert.SerializeObject(printRequest));
            streamWriter.Flush();
            streamWriter.Close();
        }

        using (var streamReader = new StreamReader(((HttpWebResponse)printWebRequest.GetResponse()).GetResponseStream() ?? throw new InvalidOperationException()))
            streamReader.ReadToEnd();
        return true;
    }
}
