// Stand-in-Programm: startet eine Insika-TIM (TimCard) an 127.0.0.1:<port> und läuft, bis es beendet wird (Strg+C, kill).
// Aufruf: InsikaTim.exe [port] [TIM-Version]   (Vorgabe: 35963, T.1.2.0)
using System;
using System.Threading;

namespace InsikaTim
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var card = new TimCard();
            if (args.Length > 1)
                card.Version = args[1];
            var server = new TimServer(card, args.Length > 0 ? int.Parse(args[0]) : 35963);
            server.Start();
            Console.WriteLine("Insika-TIM-Stand-in {0} ({1}) auf 127.0.0.1:{2}", card.TaxPayerId, card.Version, server.Port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
