using System.Net;
using System.Net.Sockets;

namespace MineRia.Net
{
    /// <summary>
    /// UdpClient that exposes its connection state and socket timeouts, and that still sends
    /// when an endpoint is passed after Connect.
    /// </summary>
    class UDPClientImpl : UdpClient
    {
        public UDPClientImpl()
        {
        }


        public UDPClientImpl(int port) : base(port)
        {
        }


        public UDPClientImpl(string hostName, int port) : base(hostName, port)
        {
        }


        public bool Connected
        {
            get { return Active; }
        }


        public int SendTimeout
        {
            get { return Client.SendTimeout; }
            set { Client.SendTimeout = value; }
        }


        public int ReceiveTimeout
        {
            get { return Client.ReceiveTimeout; }
            set { Client.ReceiveTimeout = value; }
        }


        /// <summary>
        /// A connected client sends to its remote host; the base class would refuse the endpoint.
        /// </summary>
        public new int Send(byte[] dgram, int bytes, IPEndPoint endPoint)
        {
            if (Active)
            {
                return base.Send(dgram, bytes);
            }
            return base.Send(dgram, bytes, endPoint);
        }
    }
}
