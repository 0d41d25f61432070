using Nancy;

namespace PrisaLor.Module
{
    public class HudResponseModule : NancyModule
    {
        public HudResponseModule()
        {
            Get("/blitzkasse_restaur/?huajax=1", _ =>
            {
                return true;
            });
            
            Post("/blitzkasse_restaur/?huajax=1", _ =>
            {
                return true;
            });
        }
    }
}
