/*
 * Registers GET and POST handlers for the MetaData route, and both handler delegates return null
 * instead of a task.
 */
using System;
using System.Threading.Tasks;
using Nancy;

namespace PrisaLor.Module
{
    public class MetaModule : NancyModule
    {
        public MetaModule()
        {
            
            Get("/MetaData", new Func<dynamic, Task<object>>(_ => null));
            Post("MetaData", new Func<dynamic, Task<object>>(_ => null));
        }
    }
}
