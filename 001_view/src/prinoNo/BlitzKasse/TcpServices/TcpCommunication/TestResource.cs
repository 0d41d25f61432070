using System.Net.Sockets;

namespace Fenviza.TcpServices.TcpCommunication
{
    public class TestResource
    {

        public TestResource()
        {
        }

    }
}
