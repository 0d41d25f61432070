// Stand-in für Nancy 2: Response (StatusCode, ContentType, Contents, Dispose, implizite Umwandlungen aus
// HttpStatusCode, int und string), HttpStatusCode, IResponseFormatter mit AsJson/AsText.
using System;
using System.IO;
using System.Text;
using Nancy.Responses;

namespace Nancy
{
    public class Response : IDisposable
    {
        public HttpStatusCode StatusCode { get; set; } = HttpStatusCode.OK;

        public string ContentType { get; set; } = "text/html";

        public Action<Stream> Contents { get; set; } = stream => { };

        public virtual void Dispose()
        {
        }

        public static implicit operator Response(HttpStatusCode statusCode) => new Response { StatusCode = statusCode };

        public static implicit operator Response(int statusCode) => new Response { StatusCode = (HttpStatusCode)statusCode };

        public static implicit operator Response(string contents)
        {
            var bytes = Encoding.UTF8.GetBytes(contents ?? string.Empty);
            return new Response { ContentType = "text/html; charset=utf-8", Contents = s => s.Write(bytes, 0, bytes.Length) };
        }
    }

    public enum HttpStatusCode
    {
        OK = 200,
        Accepted = 202,
        BadRequest = 400,
        Unauthorized = 401,
        NotFound = 404,
        Conflict = 409,
        Gone = 410,
        InternalServerError = 500
    }

    /// <summary>Die Eigenschaft NancyModule.Response: Einstieg für AsJson/AsText.</summary>
    public interface IResponseFormatter
    {
    }

    internal sealed class ResponseFormatter : IResponseFormatter
    {
    }

    public static class FormatterExtensions
    {
        public static Response AsJson<TModel>(this IResponseFormatter formatter, TModel model,
            HttpStatusCode statusCode = HttpStatusCode.OK) => new JsonResponse(model) { StatusCode = statusCode };

        public static Response AsText(this IResponseFormatter formatter, string text) => new TextResponse(text);
    }
}
