// Stand-in für das Kartenterminal mit gesteckter Insika-TIM: nimmt auf 127.0.0.1:<port> die Rahmen von stubs/PCSC an
// (2 Byte Länge big endian + APDU) und antwortet mit einem Rahmen (Antwortdaten + SW1 SW2) von TimCard.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace InsikaTim
{
    public class TimServer : IDisposable
    {
        private readonly TcpListener listener;
        private volatile bool running;

        public TimServer(TimCard card, int port)
        {
            Card = card;
            listener = new TcpListener(IPAddress.Loopback, port);
        }

        public TimCard Card { get; }
        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        public void Start()
        {
            listener.Start();
            running = true;
            new Thread(Accept) { IsBackground = true, Name = "TimServer" }.Start();
        }

        private void Accept()
        {
            while (running)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    NetworkStream stream = client.GetStream();
                    while (running)
                    {
                        byte[] head = ReadExactly(stream, 2);
                        if (head == null)
                            return;
                        byte[] apdu = ReadExactly(stream, (head[0] << 8) | head[1]);
                        if (apdu == null)
                            return;
                        byte[] response = Card.Process(apdu);
                        stream.Write(new[] { (byte)(response.Length >> 8), (byte)response.Length }, 0, 2);
                        stream.Write(response, 0, response.Length);
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            var buffer = new byte[count];
            for (int read = 0; read < count;)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n <= 0)
                    return null;
                read += n;
            }
            return buffer;
        }

        public void Stop()
        {
            running = false;
            listener.Stop();
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
