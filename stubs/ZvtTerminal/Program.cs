// Stand-in for a ZVT card payment terminal (PT) on the network, the device that QUALARA's ZVTService
// (QUALARA.IO) talks to over TCP or TLS (PosDeviceListener EcPaymentResponse_Feig, Fenviza EcModal). Written from those callers.
//
//   mono ZvtTerminal.exe [--port N] [--tls | --serial] [--max-amount CENTS] [--tid 8DIGITS]
//
// Listens on 127.0.0.1 (port 0 = a free port) and prints "ZvtTerminal listening on 127.0.0.1:<port> (TCP|TLS)";
// with --serial it is on a serial line instead (a pseudo terminal, see SerialLine.cs) and prints
// "ZvtTerminal listening on <device> (serial)".
// With --tls it makes itself a self-signed certificate (Portable.BouncyCastle) at start.
// It answers the APDUs of the ECR as a PT does: 80 00 00 acknowledge, 04 FF intermediate status,
// 04 0F status information with the amount asked for, 06 D1 print lines, 06 0F completion (payment 06 01, refund
// 06 31, end-of-day 06 50); it refuses what it
// cannot do: 84 83 (function not possible) for unknown commands, 84 6B before registration, 84 9A for a payment
// without amount, abort 06 1E C3 for an amount above --max-amount. No card, no host: every payment up to the limit
// is approved and counted for the end-of-day (06 50).
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;

namespace ZvtTerminal
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 0;
            bool tls = false;
            bool serial = false;
            long maxAmount = 999999;
            string tid = "52500001";
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--port": port = int.Parse(args[++i]); break;
                    case "--tls": tls = true; break;
                    case "--serial": serial = true; break;
                    case "--max-amount": maxAmount = long.Parse(args[++i]); break;
                    case "--tid": tid = args[++i]; break;
                    default:
                        Console.Error.WriteLine("usage: ZvtTerminal.exe [--port N] [--tls | --serial] [--max-amount CENTS] [--tid 8DIGITS]");
                        return 2;
                }
            }

            var terminal = new Terminal(tid, maxAmount);
            if (serial)
            {
                FileStream master = SerialLine.OpenPseudoTerminal(out string device);
                Console.WriteLine("ZvtTerminal listening on " + device + " (serial)");
                Console.Out.Flush();
                SerialLine.Serve(master, terminal);
            }

            X509Certificate2 certificate = tls ? SelfSignedCertificate.Create("CN=ZVT terminal stand-in") : null;
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("ZvtTerminal listening on 127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + (tls ? " (TLS)" : " (TCP)"));
            Console.Out.Flush();

            while (true)
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    try
                    {
                        Stream stream = client.GetStream();
                        if (tls)
                        {
                            var ssl = new SslStream(stream, false);
                            ssl.AuthenticateAsServer(certificate, false, SslProtocols.Tls12, false);
                            stream = ssl;
                        }
                        terminal.Serve(stream);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("connection closed: " + e.Message);
                    }
                }
            }
        }
    }
}
