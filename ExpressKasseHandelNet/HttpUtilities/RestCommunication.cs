using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using IxnoNo;
using ExpressKasseHandelNet.Utilities;
using Newtonsoft.Json;

namespace ExpressKasseHandelNet.HttpUtilities
{
    /// <summary>
    /// JSON über HTTP: Server PrisaLor (http://ServerUrl:8001/) und Geräte-Listener (http://ListenerUrl:8005/)
    /// </summary>
    public static class RestCommunication
    {
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(100) };

        public static string ServerUrl { get; set; } = "localhost";

        public static string ListenerUrl { get; set; } = "localhost";

        private static string ServerRoute(string route) => "http://" + ServerUrl + ":8001/" + route.TrimStart('/');

        private static string ListenerRoute(string route) => "http://" + ListenerUrl + ":8005/" + route.TrimStart('/');

        private static async Task<string> SendAsync(HttpMethod method, string uri, object toSend = null)
        {
            var request = new HttpRequestMessage(method, uri);
            if (method != HttpMethod.Get)
                request.Content = new StringContent(JsonConvert.SerializeObject(toSend), Encoding.UTF8, "application/json");
            using (var response = await Client.SendAsync(request).ConfigureAwait(false))
                return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        }

        public static Task<string> DownloadObjectAsync(string route) => SendAsync(HttpMethod.Get, ServerRoute(route));

        public static string DownloadObject(string route) => AsyncHelpers.RunSync(() => DownloadObjectAsync(route));

        public static async Task<Config> DownloadConfigAsync() =>
            JsonConvert.DeserializeObject<Config>(await DownloadObjectAsync("ConfigComplete").ConfigureAwait(false));

        public static Config DownloadConfig() => AsyncHelpers.RunSync(DownloadConfigAsync);

        public static Task<string> PostToServerAsync(object toSend, string route) => SendAsync(HttpMethod.Post, ServerRoute(route), toSend);

        public static string PostToServer(object toSend, string route) => AsyncHelpers.RunSync(() => PostToServerAsync(toSend, route));

        public static string PutOnServer(object toSend, string route) => AsyncHelpers.RunSync(() => SendAsync(HttpMethod.Put, ServerRoute(route), toSend));

        public static string DeleteOnServer(object toSend, string route) => AsyncHelpers.RunSync(() => SendAsync(HttpMethod.Delete, ServerRoute(route), toSend));

        public static string PostToListener(object toSend, string route) => AsyncHelpers.RunSync(() => SendAsync(HttpMethod.Post, ListenerRoute(route), toSend));

        /// <summary>
        /// GET ohne Antwortinhalt (Drucken, Kassenlade ...): true, wenn der Server mit Erfolg antwortet
        /// </summary>
        public static async Task<bool> HollowGet(string route, string sessionId)
        {
            var uri = ServerRoute(route) + (string.IsNullOrEmpty(sessionId) ? string.Empty : "?me=" + sessionId);
            try
            {
                using (var response = await Client.GetAsync(uri).ConfigureAwait(false))
                    return response.IsSuccessStatusCode;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool HollowGetSync(string route, string sessionId) => AsyncHelpers.RunSync(() => HollowGet(route, sessionId));

        /// <summary>
        /// Lädt eine Datei als multipart/form-data hoch, gibt die Antwort des Servers zurück
        /// </summary>
        public static string UploadFile(string path, string route)
        {
            using (var content = new MultipartFormDataContent())
            {
                content.Add(new ByteArrayContent(File.ReadAllBytes(path)), "file", Path.GetFileName(path));
                return AsyncHelpers.RunSync(async () =>
                {
                    using (var response = await Client.PostAsync(ServerRoute(route), content).ConfigureAwait(false))
                        return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                });
            }
        }

        public static bool DownloadFile(string remote, string savePath)
        {
            try
            {
                using (var client = new WebClient())
                    client.DownloadFile(ServerRoute(remote), savePath);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
