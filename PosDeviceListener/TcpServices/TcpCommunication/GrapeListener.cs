/*
 * Hosts the Grapevine REST server on all interfaces at port 8005 and adds permissive CORS headers
 * before routing. Start and stop act on one static server instance.
 */
using PrisaLor.Containers;
using Grapevine.Interfaces.Server;
using Grapevine.Server;
using Grapevine.Server.Attributes;
using Grapevine.Shared;
using Newtonsoft.Json;
using System;

namespace PosDeviceListener.TcpServices.TcpCommunication
{
    public class GrapeListener
    {
        /// <summary>
        /// Assigned only by StartListener, so StopServer needs StartListener to have run first;
        /// otherwise this is null.
        /// </summary>
        private static RestServer _server;

        /// <summary>
        /// Starts the listener.
        /// </summary>
        public static void StartListener()
        {
            _server = new RestServer
            {
                Host = "*",
                Port = "8005"
            };

            // BeforeRouting runs for every request, so every route's response carries the CORS
            // headers.
            _server.Router.BeforeRouting += MyCorsPolicy;

            try
            {
                _server.Start();
            }
            catch (Exception ex)
            {
                // A start failure is only logged; the caller is not told the server is down.
                Console.WriteLine(Properties.Resources.GrapeListener_StartListener_Catch_Log + ex);
            }

        }

        /// <summary>
        /// Adds the CORS headers to the response.
        /// </summary>
        /// <param name="context"></param>
        private static void MyCorsPolicy(IHttpContext context)
        {
            context.Response.AddHeader("Access-Control-Allow-Origin", "*");
            context.Response.AddHeader("Access-Control-Allow-Headers", "X-Requested-With");
        }

        /// <summary>
        /// Stops the server.
        /// </summary>
        public static void StopServer()
        {
            _server.Stop();
        }
    }
}
