/*
 * Declares an internal class holding only an empty constructor.
 */
using PrisaLor.Model;
using Nancy;
using Nancy.Extensions;
using Nancy.Json;

namespace PrisaLor.Module
{
    internal class SystemLogModule
    {
        public SystemLogModule()
        {
        }
    }
}
