/*
 * Serves the test.html view for GET requests to /Test.
 */
using Nancy;
using Nancy.Responses;

namespace PrisaLor.Module
{
    public class TestModule : NancyModule
    {
        public TestModule()
        {
            Get("/Test", _ => View["test.html"]);
        }
    }
}
