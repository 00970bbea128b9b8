/*
 * Sends UDP datagrams through a UDPClientImpl held in udpClient. Connect resolves the host,
 * replaces udpClient with a new one built for the port, and stores the target in endpoint. Send
 * then writes every datagram to that endpoint. Timeout changes are passed on to udpClient whenever
 * it exists. Disconnect and Dispose both close and null udpClient, and Connect needs a non-null
 * udpClient to proceed.
 */
using System;
using System.Net;

namespace MineRia.Net
{
    class BLUdpClient : BLClient
    {
        private byte[] receiveBuffer;
        private object receiveLock = new object();
        private UDPClientImpl udpClient = null;
        private IPEndPoint endpoint = null;

        
        /// <summary>
        /// The base constructor has already copied the default timeouts. The override setters
        /// skipped udpClient then, because it was still null, so the values are applied here.
        /// </summary>
        public BLUdpClient()
        {
            udpClient = new UDPClientImpl();
            udpClient.SendTimeout = SendTimeout;
            udpClient.ReceiveTimeout = ReceiveTimeout;
        }


        public BLUdpClient(string hostName, int port) : base(hostName, port)
        {
            udpClient = new UDPClientImpl(Host, Port);
            udpClient.SendTimeout = SendTimeout;
            udpClient.ReceiveTimeout = ReceiveTimeout;
        }

        /// <summary>
        /// Safe to repeat: once udpClient is null, later calls do nothing, including the one from
        /// the finalizer.
        /// </summary>
        public override void Dispose()
        {
            if (udpClient != null)
            {
                udpClient.Close();
                udpClient = null;
            }
        }


        ~BLUdpClient()
        {
            Dispose();
        }


        /// <summary>
        /// Stores the value in the base and passes it on to the live udpClient, if there is one.
        /// </summary>
        public override int SendTimeout
        {
            get
            {
                return base.SendTimeout;
            }
            set
            {
                base.SendTimeout = value;
                if (udpClient != null)
                {
                    udpClient.SendTimeout = value;
                }
            }
        }


        public override int ReceiveTimeout
        {
            get
            {
                return base.ReceiveTimeout;
            }
            set
            {
                base.ReceiveTimeout = value;
                if (udpClient != null)
                {
                    udpClient.ReceiveTimeout = value;
                }
            }
        }


        public override bool IsConnected
        {
            get
            {
                return udpClient != null && udpClient.Connected;
            }
        }


        public override void Flush()
        {
        }


        /// <summary>
        /// disconnect client
        /// </summary>
        public override void Disconnect()
        {
            // Flush does nothing for UDP. udpClient is cleared even when Close throws, so
            // IsConnected reports false afterwards.
            if (udpClient != null)
            {
                // flush stream in case there is un-flushed data
                Flush();

                // close client
                try
                {
                    if (udpClient != null)
                    {
                        udpClient.Close();
                    }
                }
                catch (Exception e)
                {
                    LastError = e.Message;
                }
                udpClient = null;
            }
        }


        /// <summary>
        /// connect to server
        /// </summary>
        /// <param name="hostName">host name</param>
        /// <param name="port">port number</param>
        public override bool Connect(string hostName, int port)
        {
            LastError = "";
            // After Disconnect or Dispose udpClient is null, so this returns false with LastError
            // left empty.
            if (udpClient != null)
            {
                try
                {
                    // get IP address
                    IPAddress ipAddress;
                    // A host name that isn't a literal address is resolved by DNS, and the first
                    // entry of AddressList is used whatever its address family. An empty list
                    // throws there, and the catch returns false.
                    if (!IPAddress.TryParse(hostName, out ipAddress))
                    {
                        // get from DNS
                        IPHostEntry hostEntry = Dns.GetHostEntry(hostName);
                        if (hostEntry != null)
                        {
                            ipAddress = hostEntry.AddressList[0];
                        }
                    }
                    if (ipAddress != null)
                    {
                        endpoint = new IPEndPoint(ipAddress, port);
                    }

                    // connect to server
                    udpClient.Close();
                    // The old client is closed and a new one is built with the same port as the
                    // remote end, then connected to endpoint.
                    udpClient = new UDPClientImpl(port);
                    udpClient.Connect(endpoint);
                    if (udpClient.Connected)
                    {
                        Host = hostName;
                        Port = port;
                        return true;
                    }
                }
                catch (Exception e)
                {
                    LastError = "Connect failed - " + e.Message;
                    return false;
                }
            }
            return false;
        }


        /// <summary>
        /// send data to server
        /// </summary>
        /// <param name="data">array to send</param>
        public override bool Send(byte[] data)
        {
            try
            {
                LastError = "";
                if (IsConnected)
                {
                    int bytesSent = udpClient.Send(data, data.Length, endpoint);
                    // Success needs the whole array sent; a short count returns false without
                    // setting LastError. A null array throws inside the try and is reported as
                    // "Send failed".
                    if (bytesSent == data.Length)
                    {
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                LastError = "Send failed - " + e.Message;
            }

            return false;
        }
    }
}
