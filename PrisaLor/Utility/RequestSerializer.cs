using System.IO;
using Newtonsoft.Json;

namespace PrisaLor.Utility
{
    public static class RequestSerializer
    {
        /// <summary>
        /// Liest einen JSON-Anfragekörper als T.
        /// </summary>
        public static T DeserializeStream<T>(Stream body)
        {
            using (var reader = new StreamReader(body))
            using (var json = new JsonTextReader(reader))
            {
                return JsonSerializer.CreateDefault().Deserialize<T>(json);
            }
        }
    }
}
