/*
 * Starts the GrapeListener TCP listener and then keeps the process alive by sleeping in an endless
 * loop. A "-verbose" argument sets the shared Verbose flag, and the application-exit event stops
 * the server.
 */
using System;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using PosDeviceListener.TcpServices.TcpCommunication;

namespace PosDeviceListener
{
    static class Program
    {
        public static bool Verbose { get; set; } = false;

        /// <summary>
        /// Der Haupteinstiegspunkt für die Anwendung.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            if (args.Contains("-verbose"))
                Verbose = true;

            // Subscribed before the listener starts, so an exit at any point afterwards reaches
            // StopServer.
            System.Windows.Forms.Application.ApplicationExit += App_Exit;
            
            GrapeListener.StartListener();
            
            // Main never returns; the listener runs on other threads, and this loop only keeps the
            // process from ending.
            while (true)
                Thread.Sleep(5000);
        }

        private static void App_Exit(object? sender, EventArgs e)
        {
            GrapeListener.StopServer();
        }       
    }
}
