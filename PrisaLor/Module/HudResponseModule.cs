/*
 * Answers both GET and POST on /blitzkasse_restaur/ with true, without reading the request.
 */
using Nancy;

namespace PrisaLor.Module
{
    public class HudResponseModule : NancyModule
    {
        public HudResponseModule()
        {
            Get("/blitzkasse_restaur/", _ =>
            {
                return true;
            });
            
            Post("/blitzkasse_restaur/", _ =>
            {
                return true;
            });
        }
    }
}
