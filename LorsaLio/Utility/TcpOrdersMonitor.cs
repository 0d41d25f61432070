using System;
using System.Net.Sockets;
using System.Text;

namespace LorsaLio.Utility
{
    public class TcpOrdersMonitor
    {
        public static string END_COMMAND = "#@";
        public static string ADD_TO_PREPARATION_LIST_COMMAND = "11";
        public static string ADD_TO_READY_LIST_COMMAND = "44";
        public static string DELETE_FROM_PREPARATION_LIST_COMMAND = "22";
        public static string DELETE_FROM_READY_LIST_COMMAND = "55";
        public static string MOVE_TO_READY_LIST_FROM_PREPARATION_LIST_COMMAND = "33";
        public static string MOVE_TO_PREPARATION_LIST_FROM_READY_LIST_COMMAND = "66";
        public static string GET_LIST_FROM_SERVER_COMMAND = "77";

        public static void SendAddNewOrderToPreparationList(string message)
        {
            message += ADD_TO_PREPARATION_LIST_COMMAND + END_COMMAND;
            Send(StaticHelpers.StaticConfig.TcpOrderStatusDisplayHost, StaticHelpers.StaticConfig.TcpOrderStatusDisplayPort, Encoding.UTF8.GetBytes(message));
        }

        public static void SendOrderReadyToPreparationList(string message)
        {
            message += MOVE_TO_READY_LIST_FROM_PREPARATION_LIST_COMMAND + END_COMMAND;
            Send(StaticHelpers.StaticConfig.TcpOrderStatusDisplayHost, StaticHelpers.StaticConfig.TcpOrderStatusDisplayPort, Encoding.UTF8.GetBytes(message));
        }


        private static void Send(string address, int port, byte[] message)
        {
            try
            {
                TcpClient clientSocket = new TcpClient(address, port);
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
    }
}
