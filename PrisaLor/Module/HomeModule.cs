/*
 * Serves the web front end's pages. The root route and /Home pick a master view from the software
 * edition in the shared session's config. /RemoteLogin, /Dash and /Home first look up the session
 * id from the "me" query parameter in SessionDispatcher.Sessions. /RemoteLogin returns an embedded
 * HTML page with that id written into it. /Dash and /RemoteLogin answer BadRequest when the id is
 * unknown or any step throws, while /Home falls back to the Login view.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using PrisaLor.Model;
using Nancy;
using Nancy.Responses.Negotiation;

namespace PrisaLor.Module
{
    /// <summary>
    /// The HomeModule
    /// </summary>
    public sealed class HomeModule : NancyModule
    {
        public CompanyInfo Info { get; set; }

        public HomeModule()
        {
            Info = new CompanyInfo();
            
            Get("/", _ =>
            {
                // The edition is matched case-insensitively by substring. Since "handelj" also
                // contains "handel", it is tested inside this branch: "HandelJ" gives
                // masterJRetail and "Handel" gives masterRetail.
                if (SessionDispatcher.SharedSession.CurrentConfig.SoftwareEdition.ToLower().Contains("handel") || SessionDispatcher.SharedSession.CurrentConfig.SoftwareEdition.ToLower().Contains("exkahane")) 
                {
                    if (SessionDispatcher.SharedSession.CurrentConfig.SoftwareEdition.ToLower().Contains("handelj"))
                    {
                        return View["masterJRetail"];
                    }

                    return View["masterRetail"];
                }
 
                return View["master"];
            });
            
            Get("/Login", _ =>
            {
                return View["Login"];
            });
            
            Get<Response>("/RemoteLogin", _ =>
            {
                try
                {
                    // Quotes and slashes are stripped from the id, so "\"ab12/\"" becomes "ab12".
                    // A missing parameter makes Replace throw, and the catch turns that into
                    // BadRequest.
                    var sessionId = ((string)Request.Query.me.Value).Replace("\"", "").Replace("/", "");

                    // First throws when no session matches, which also ends in the catch below.
                    // The null branch is reached only when there are no sessions at all.
                    var requestedSession = SessionDispatcher.Sessions.Any() ? SessionDispatcher.Sessions.First(x => x.SessionId.Equals(sessionId)) : null;
                    if (requestedSession == null)
                    {
                        new Response().StatusCode = HttpStatusCode.BadRequest;
                        return HttpStatusCode.BadRequest;
                    }
                    
                    var assembly = Assembly.GetExecutingAssembly();
                    // The page is an embedded resource named after the assembly, such as
                    // "PrisaLor.Views.RemoteLogin.html" for an assembly named PrisaLor. A missing
                    // resource gives a null stream and an InvalidOperationException.
                    var resourceName = assembly.GetName().Name + ".Views.RemoteLogin.html";
                    
                    using (Stream stream = assembly.GetManifestResourceStream(resourceName))
                    using (var reader = new StreamReader(stream ?? throw new InvalidOperationException()))
                    {
                        var result = reader.ReadToEnd();

                        // Every occurrence of "placeholder" in the page becomes the session id
                        // before the text is encoded as UTF-8.
                        var toReturn = Encoding.UTF8.GetBytes(result.Replace("placeholder", sessionId));
                        // The bytes are written when Nancy sends the response body.
                        return new Response
                        {
                            ContentType = "text/html",
                            Contents = s => s.Write(toReturn, 0, toReturn.Length)
                        };
                    }
                }
                catch (Exception)
                {
                    new Response().StatusCode = HttpStatusCode.BadRequest;
                    return HttpStatusCode.BadRequest;
                }
            });
            
            Get("/Test", _ =>
            {
                return View["Test"];
            });
            
            Get("/Dash", _ =>
            {
                try
                {
                    var sessionId = ((string)Request.Query.me.Value).Replace("\"", "").Replace("/", "");

                    var requestedSession = SessionDispatcher.Sessions.Any() ? SessionDispatcher.Sessions.First(x => x.SessionId.Equals(sessionId)) : null;
                    
                    if (requestedSession == null)
                    {
                        new Response().StatusCode = HttpStatusCode.BadRequest;
                        return HttpStatusCode.BadRequest;
                    }
                    
                    return View["Dash"];
                }
                catch (Exception)
                {
                    new Response().StatusCode = HttpStatusCode.BadRequest;
                    return HttpStatusCode.BadRequest;
                }
            });
            
            Get("/Home", _ =>
            {
                var sessionId = ((string)Request.Query.me.Value).Replace("\"", "").Replace("/", "");
                
                // FirstOrDefault returns null for an unknown id, so that case shows the Login view
                // instead of an error.
                var requestedSession = SessionDispatcher.Sessions.Any() ? SessionDispatcher.Sessions.FirstOrDefault(x => x.SessionId.Equals(sessionId)) : null;
                
                if (requestedSession == null)
                {
                    return View["Login"];
                }
                // Only "handel" is checked here, so "handelj" editions get masterRetail and
                // "exkahane" editions get master on this route.
                if (SessionDispatcher.SharedSession.CurrentConfig.SoftwareEdition.ToLower().Contains("handel"))
                {
                    return View["masterRetail"];
                }

                return View["master"];
            });
            
            Get("/HomeViewModel", new Func<dynamic, Task<object>>(_ =>
            {
                return null;
            }));
        }
        
    }
}
