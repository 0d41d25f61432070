/*
 * Listens on a TCP port and pipes the raw bytes of each connection into the standard input of a
 * new /usr/bin/lp process, handling one connection at a time. Main reads the printer, port and
 * verbose options from the arguments, starts the listener, then loops: accept a socket, start lp
 * through StartPrint, copy the stream to lp until the peer stops sending, close lp's input and
 * wait for it to exit, then close the socket. The listener sits in a static field so the
 * process-exit handler can stop it.
 */
using System;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Diagnostics;

namespace BlitzTcpLpMapper
{
    static class Program
    {
        private static TcpListener _listener;

        static void Main(string[] args)
        {
            var printerName = String.Empty;
            var port = 9100;
            var verbose = false;

            //Checking the command line arguments
            foreach (var arg in args)
            {
                if (arg.Contains("printer="))
                {
                    // args.First is used, so if several printer= arguments are given, the first
                    // one always wins; for example printer=Office becomes -d "Office" after any
                    // quotes are stripped and re-added.
                    var argument = args.First(x => x.Contains("printer=")).Split('=');
                    printerName = "-d \"" + argument[1].Replace("\"", String.Empty) + "\"";        
                }
                if (arg.Contains("port="))
                {
					var argument=args.First(x=>x.Contains("port=")).Split('=');
					try
					{
						// An unparsable value such as port=abc throws here and falls back to 9100.
						port=Int32.Parse(argument[1]);
					}
					catch(Exception)
					{
						Console.WriteLine("Port parsing failed!");
						port=9100;
					}                     
                }
                // Any argument containing "verbose" anywhere turns on the echo of received data.
                if (arg.Contains("verbose"))
                {
                    verbose = true;
                }
            }
            AppDomain.CurrentDomain.ProcessExit += CurrentDomain_ProcessExit;

            try
            {
                Console.WriteLine("Starting TCP listener...");
                _listener = new TcpListener(IPAddress.Any, port);
                _listener.Start();

                // Connections are served strictly one after another, because the next AcceptSocket
                // is only reached after lp has exited.
                while (true)
                {
                    Console.WriteLine("Server is listening on " + _listener.LocalEndpoint);
                    Console.WriteLine("Waiting for a connection...");
                    Socket socket = _listener.AcceptSocket();
                    Console.WriteLine("Connection accepted.");
                    Console.WriteLine("Running lp command...");
                    Console.WriteLine("PrinterName: " +
                                      (String.IsNullOrWhiteSpace(printerName) ? "DEFAULT" : printerName)
                        );

                    var printerProcess = StartPrint(printerName);
                    Console.WriteLine("Reading data...");

                    var ns = new NetworkStream(socket);
                    var bytes = new Byte[1024]; // read in 1k blocks
                    Console.WriteLine("Writing stdin to lp....");
                    // Writing to the base stream skips the text writer's encoding, so binary print
                    // data reaches lp unchanged.
                    var lpInput = printerProcess.StandardInput.BaseStream;
                    int i;
                    try
                    {
                        // Read returns 0 once the peer closes its sending side. An IOException
                        // ends the job early, but the bytes already written still go to lp.
                        while ((i = ns.Read(bytes, 0, bytes.Length)) > 0)
                        {
                            lpInput.Write(bytes, 0, i);
                            if (verbose)
                            {
                                Console.Write(Encoding.ASCII.GetString(bytes, 0, i));
                            }
                        }
                    }
                    catch (IOException ex)
                    {
                        Console.WriteLine("Connection error while reading data: " + ex.Message);
                    }
                    if (verbose)
                    {
                        Console.WriteLine();
                    }
                    Console.WriteLine("Sending EOF to lp command...");
                    printerProcess.StandardInput.BaseStream.Flush();
                    // Closing lp's input gives it end of file, which lets it submit the job and
                    // exit.
                    printerProcess.StandardInput.BaseStream.Close();
                    printerProcess.WaitForExit(); // erst nach der Übergabe an CUPS den nächsten Auftrag annehmen, sonst kann er den vorigen überholen

                    Console.Write("Closing network connection...");
                    socket.Close();
                }
            }
            catch (Exception ex)
            {
                // Any other exception leaves the accept loop for good and waits for Enter before
                // Main returns.
                Console.WriteLine("Error: " + ex.StackTrace);
                Console.ReadLine();
            }
        }

        static void CurrentDomain_ProcessExit(object sender, EventArgs e)
        {
            if (_listener != null)
            {
                _listener.Stop();
            }
        }

        /// <summary>
        /// An empty deviceName runs lp with no arguments, so the job goes to the default
        /// destination.
        /// </summary>
        static Process StartPrint(string deviceName)
        {
            var printProcess = new Process
            {
                StartInfo =
                {
                    FileName = "/usr/bin/lp",
                    Arguments = deviceName,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardInput = true,
                    CreateNoWindow = true
                }
            };

            printProcess.Start();
            return printProcess;
        }
    }
}
