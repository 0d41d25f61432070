/*
 * Sends setup, status and user-management requests to a signing service on port 8005 of the given
 * host and deserializes its JSON replies. Each public method builds a URL, then calls HttpSend,
 * which POSTs the argument as JSON, or HttpGet for the status query. Endpoints and reply types
 * differ: the plain init and first-boot calls return TseStatus, while the Swissbit variants return
 * WormStatus. Network failures and non-success HTTP status codes surface as exceptions from
 * GetResponse.
 */
using PrisaLor.Model;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net;
using PrisaLor.Containers;

namespace PrisaLor.Utility.Tse;

public static class TseHttpCommunication
{
    public static TseStatus Initialize(this InitTse request, string host)
    {
       Console.WriteLine(host);
       Console.WriteLine(request.ClientId);
        // Replacing "::1" turns the IPv6 loopback into localhost, so the URL stays valid without
        // brackets around the address.
        var requestUrl =
            $"http://{host.Replace("::1", "localhost")}:8005/tseInit";
        // When the shared config flags a Swissbit device, the init goes to the Swissbit endpoint
        // instead, but the reply is still read as TseStatus; InitializeSwissbit calls the same
        // endpoint and reads WormStatus.
        if (SessionDispatcher.SharedSession.CurrentConfig.SwissbitTse)
        {
            requestUrl =
            $"http://{host.Replace("::1", "localhost")}:8005/swissBitInit";
            Console.WriteLine(requestUrl);
        }
        Console.WriteLine(requestUrl);
        return JsonConvert.DeserializeObject<TseStatus>(HttpSend(request, requestUrl));
    }
    public static WormStatus InitializeSwissbit(this InitTse request, string host)
    {
        Console.WriteLine(host);
        Console.WriteLine(request.ClientId);
        var requestUrl =
        $"http://{host.Replace("::1", "localhost")}:8005/swissBitInit";
        Console.WriteLine(requestUrl);
        Console.WriteLine(requestUrl);
        return JsonConvert.DeserializeObject<WormStatus>(HttpSend(request, requestUrl));
    }

    public static TseStatus FirstRun(this InitTse request, string host)
    {
        Console.WriteLine(host);
        Console.WriteLine(request.ClientId);
        var requestUrl =
            $"http://{host.Replace("::1", "localhost")}:8005/tseFirstBoot";
        Console.WriteLine(requestUrl);
        return JsonConvert.DeserializeObject<TseStatus>(HttpSend(request, requestUrl));
    }
    public static WormStatus FirstRunSwissbit(this InitTse request, string host)
    {
        Console.WriteLine(host);
        Console.WriteLine(request.ClientId);
        var requestUrl =
        $"http://{host.Replace("::1", "localhost")}:8005/swissBitSetup";
        Console.WriteLine(requestUrl);
        return JsonConvert.DeserializeObject<WormStatus>(HttpSend(request, requestUrl));
    }

    /// <summary>
    /// Status is the only call that uses GET and sends no body.
    /// </summary>
    public static TseStatus GetStatus(string host)
    {
        var requestUrl =
            $"http://{host.Replace("::1", "localhost")}:8005/tseStatus";
        return JsonConvert.DeserializeObject<TseStatus>(HttpGet(requestUrl));
    }

    public static int UnblockUser(this UnblockUser toUnblock, string host)
    {
        var requestUrl =
            $"http://{host.Replace("::1", "localhost")}:8005/tseUnblockUser";
        // The reply body is parsed as a bare JSON integer.
        return JsonConvert.DeserializeObject<int>(HttpSend(toUnblock, requestUrl));
    }

    public static bool MapErsToKey(this ErsToKey keyData, string host)
    {
        var requestUrl =
            $"http://{host.Replace("::1", "localhost")}:8005/tseMapErsToKey";
        return JsonConvert.DeserializeObject<bool>(HttpSend(keyData, requestUrl));
    }

    static string HttpGet(string requestUrl)
    {
        var request = (HttpWebRequest)WebRequest.Create(requestUrl);
        request.ContentType = "application/json";
        request.Method = "GET";
        string strResponse;
        // A null response stream becomes an InvalidOperationException rather than a null reader.
        using (var streamReader = new StreamReader(((HttpWebResponse)request.GetResponse()).GetResponseStream() ?? throw new InvalidOperationException()))
        {
            strResponse = streamReader.ReadToEnd();
        }

        return strResponse;
    }

    static string HttpSend(object toSend, string requestUrl)
    {
        var sendObject = JsonConvert.SerializeObject(toSend);
        var request = (HttpWebRequest)WebRequest.Create(requestUrl);
        request.ContentType = "application/json";
        request.Method = "POST";

        // The body must be written and the writer closed before GetResponse, which is what sends
        // the request.
        using (var streamWriter = new StreamWriter(request.GetRequestStream()))
        {
            streamWriter.Write(sendObject);
            streamWriter.Flush();
            streamWriter.Close();
        }
        string strResponse;
        using (var streamReader = new StreamReader(((HttpWebResponse)request.GetResponse()).GetResponseStream() ?? throw new InvalidOperationException()))
        {
            strResponse = streamReader.ReadToEnd();
        }

        return strResponse;
    }
}
