/*
 * Defines two-character command codes and a terminator for a text protocol that manages orders on
 * a preparation list and a ready list. It also has a helper that writes a byte buffer over a new
 * TCP connection. The string helpers build payload, then command code, then terminator. Send
 * connects, writes, closes, and prints any failure to the console instead of throwing.
 */
using System;
using System.Windows;
using System.Diagnostics;
using System.Net.Sockets;
using System.Windows.Threading;

namespace Fenviza.TcpServices
{
    public class TcpOrdersMonitor
    {
        /// <summary>
        /// Terminator placed after the command code at the end of each message.
        /// </summary>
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
            message = message+ADD_TO_PREPARATION_LIST_COMMAND+END_COMMAND;
        }

        public static void SendOrderReadyToPreparationList(string message)
        {
            message = message + MOVE_TO_READY_LIST_FROM_PREPARATION_LIST_COMMAND + END_COMMAND;
        }


       private static void Send(string address, int port, byte[] message)
        {
            try {
                Socket socket = new TcpClient(address, port).Client;
                int offset = 0;
                do
                {
                    // Socket.Send can write fewer bytes than requested, so its return value is
                    // added to offset and the loop repeats while offset is below the buffer
                    // length.
                    offset += socket.Send(message, offset, message.Length, SocketFlags.None);

                } while (offset < message.Length);

                socket.Close();
                socket.Dispose();
            } catch (Exception e)
            {
                Console.WriteLine("Error!\n"+ e.Message+ "\n"+ e.StackTrace);
            }

        }


    }
}
