/*
 * Looks up barcode formats through BarcodeFormatModule and returns them as JSON. One POST route
 * takes a scanned barcode and returns its matching format, but only for a request whose stripped
 * "me" query value names a known session; otherwise it returns 400. The GET route returns all
 * formats and does not check the session.
 */
using PrisaLor.Model;
using LorsaLio.Module;
using IxnoNo;
using MoreLinq.Extensions;
using Nancy;
using Nancy.Extensions;
using Nancy.ModelBinding;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Text;

namespace PrisaLor.Module
{
    public sealed class BarcodeRestModule : NancyModule
    {
        public BarcodeRestModule() : base()
        {
            Post<Nancy.Response>("/GetBarcodeFormatByBarcode", async delegate
            {
                var sessionId = ((string)(Request.Query.me.Value)).Replace("\"", "").Replace("/", "");
                var session = SessionDispatcher.Sessions.Any() ? SessionDispatcher.Sessions.FirstOrDefault(x => x.SessionId.Equals(sessionId)) : null;
                if (session == null)
                {
                    return new Nancy.Response()
                    {
                        StatusCode = HttpStatusCode.BadRequest,
                    };
                }
                var stream = Request.Body;
                // The buffer is sized from the stream's Length, cast to int, and filled by a
                // single Read call.
                var length = (int)stream.Length;
                var buffer = new byte[length];
                stream.Read(buffer, 0, length);
                // The body must be a JSON string literal, such as "12345" in quotes, which
                // deserializes to 12345 before lookup.
                var scanned = JsonConvert.DeserializeObject<string>(Encoding.UTF8.GetString(buffer));
                IResponseFormatter formatter = Response;
                var barcode = await BarcodeFormatModule.SelectBarcodeFormatByScannedBarcode(scanned);
                return formatter.AsJson(barcode);
            });
            Get<Nancy.Response>("/GetBarcodeFormats", async delegate
            {
                var barcodeFormats = await BarcodeFormatModule.GetAllBarcodeFormats();
                return Response.AsJson(barcodeFormats);
            });
        }
    }
}
