/*
 * Declares an internal, member-less SalesHub class that does not derive from Hub.
 */
using System.Dynamic;
using PrisaLor.Module;
using LorsaLio.Module;
using IxnoNo;
using Microsoft.AspNet.SignalR;
using MoreLinq;
using Newtonsoft.Json;

namespace PrisaLor.Hubs
{
    class SalesHub
    {
    }
}
