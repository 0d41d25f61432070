/*
 * Serves the shared session's area list as JSON at /GetAreas, and disposes each response in an
 * After hook.
 */
using PrisaLor.Model;
using Nancy;
using Nancy.Extensions;

namespace PrisaLor.Module
{
    public sealed class AreaModule : NancyModule
    {
        public AreaModule() : base()
        {
            After += async (e) =>
            {
                e.Response.Dispose();
            };
            Get<Response>("/GetAreas", delegate (dynamic a)
            {
                return Response.AsJson(SessionDispatcher.SharedSession.Areas);
            });
        }
    }
}
