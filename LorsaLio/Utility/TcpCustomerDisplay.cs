using System;
using System.Net.Sockets;
using System.Text;

namespace LorsaLio.Utility
{
    public class TcpCustomerDisplay
    {
        private static string IpAdress { get; set; }

        private static int Port { get; set; }

        public TcpCustomerDisplay(string ipAdress, int port)
        {
            IpAdress = ipAdress;
            Port = port;
        }

        private static void Send(byte[] message)
        {
            try
            {
                TcpClient clientSocket = new TcpClient(IpAdress, Port);
                var client = clientSocket.Client;
                int i = 0;
                do
                {
                    i += client.Send(message, i, message.Length, SocketFlags.None);
                } while (i < message.Length);
                client.Close();
                client.Dispose();
            }
            catch (Exception exception)
            {
                Console.WriteLine("Error!\n" + exception.Message + "\n" + exception.StackTrace);
            }
        }

        private static void ReSend(byte[] message)
        {
            try
            {
                TcpClient clientSocket = new TcpClient(IpAdress, Port + 1);
                var client = clientSocket.Client;
                int i = 0;
                do
                {
                    i += client.Send(message, i, message.Length, SocketFlags.None);
                } while (i < message.Length);
                client.Close();
                client.Dispose();
            }
            catch (Exception exception)
            {
                Console.WriteLine("Error!\n" + exception.Message + "\n" + exception.StackTrace);
            }
        }

        public void SendReceipt(string receiptNumber)
        {
            Send(Encoding.UTF8.GetBytes("1@#Bon@#" + receiptNumber + "@#0@#\r\n\u001a"));
            try
            {
                ReSend(Encoding.UTF8.GetBytes("1@#Bon@#" + receiptNumber + "@#0@#\r\n\u001a"));
            }
            catch (Exception)
            {
            }
        }

        public void SendOrders(string orderString)
        {
            Send(Encoding.UTF8.GetBytes(orderString));
            try
            {
                ReSend(Encoding.UTF8.GetBytes(orderString));
            }
            catch (Exception)
            {
            }
        }

        public void SendCancelation()
        {
            Send(Encoding.UTF8.GetBytes("1@#Strono@#@#0@#\r\n\u001a"));
            
            try
            {
                ReSend(Encoding.UTF8.GetBytes("1@#Strono@#@#0@#\r\n\u001a"));
            }
            catch (Exception)
            {

            }
        }
    }
}
