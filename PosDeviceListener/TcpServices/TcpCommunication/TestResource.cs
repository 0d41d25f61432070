/*
 * Declares an empty class with no routes or members.
 */
using System.Net.Sockets;

namespace PosDeviceListener.TcpServices.TcpCommunication
{
    public class TestResource
    {

        public TestResource()
        {
        }

    }
}
