using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace MineRia.Net
{
    public class DisconnectedEventArgs : EventArgs
    {
        public BLTcpClient Client { get; set; }
    }


    public class DataAvailableEventArgs : EventArgs
    {
        public byte[] Data { get; set; }
    }


	public class BLTcpClient : BLClient
	{
		public EventHandler<DataAvailableEventArgs>	DataAvailable;
        public System.Net.Sockets.TcpClient     Client { get; private set; }
		private byte[]			receiveBuffer;
		private object			receiveLock = new object();
		private Thread			readThread = null;
		/// <summary>
		/// Receive buffer for the read thread; each read is at most 2048 bytes, and the data is
		/// copied out before handlers see it.
		/// </summary>
		byte[] buffer = new byte[2048];
		private SslStream		sslStream = null;
		private int	sleepInterval = 100;
		private AutoResetEvent	abortEvent = new AutoResetEvent(false);


		/// <summary>
		/// constructor
		/// </summary>
		public BLTcpClient() : base()
		{
			readThread = new Thread(ReadDataStream);
			readThread.Start();
		}


		/// <summary>
		/// constructor
		/// </summary>
		/// <param name="hostName">host name</param>
		/// <param name="port">port number</param>
		public BLTcpClient(string hostName, int port) : base(hostName, port)
		{
			readThread = new Thread(ReadDataStream);
			readThread.Start();
		}


		/// <summary>
		/// constructor
		/// </summary>
		/// <param name="client">TCP Client object</param>
        public BLTcpClient(TcpClient client) 
		{
			// save client
			Client = client;

			// set defaults
			Client.SendTimeout = SendTimeout;
			Client.ReceiveTimeout = ReceiveTimeout;

			readThread = new Thread(ReadDataStream);
			// Only this constructor makes the reader a background thread; with the other
			// constructors, an undisposed client keeps the process alive.
			readThread.IsBackground = true;
			readThread.Start();
		}


        private void CreateNewClient()
        {
			Client = new TcpClient();
			Client.SendTimeout = SendTimeout;
			Client.ReceiveTimeout = ReceiveTimeout;
            Client.NoDelay = true;
        }


		public override void Dispose()
		{
			Disconnect();

			if (readThread != null)
			{
				// Wake the reader from its wait so that Join returns within one poll cycle.
				abortEvent.Set();
				readThread.Join();
				readThread = null;
			}
		}


		~BLTcpClient()
		{
			Dispose();
		}


		public event EventHandler<DisconnectedEventArgs> Disconnected;
		


        #region Public

		public override int SendTimeout
		{
			get 
			{
				return base.SendTimeout;
			}
			set
			{
				base.SendTimeout = value;
				if (this.Client != null)
				{
					Client.SendTimeout = value;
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
				if (this.Client != null)
				{
					Client.ReceiveTimeout = value;
				}
			}
		}



		public override bool IsConnected 
        {
            get
            {
				return Client != null && Client.Connected;
            }
        }



		public override void Flush()
		{
			if (this.Client != null)
			{
				try
				{
					this.GetStream().Flush();
				}
				catch (Exception e)
				{
					this.LastError = e.Message;
				}
			}
		}


		/// <summary>
		/// disconnect client
		/// </summary>
		public override void Disconnect()
		{
			if (Client != null)
			{
				// close client
				try
				{
                    // Handlers only run when the socket is still connected, and they run before
                    // Close, so they can still read the endpoint.
                    if (Client != null && Client.Connected)
                    {
                        // fire disonnect event
                        if (Disconnected != null)
                        {
                            Disconnected(this, new DisconnectedEventArgs() { Client = this });
                        }

                        Client.Close();
                        Client = null;
                    }
				}
				catch (Exception e)
				{
					this.LastError = e.Message;
				}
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
			if (Client == null)
			{
				CreateNewClient();
			}

            // verify client is instialized
			if (Client != null)
			{
				while (true)
				{
					try
					{
						// get IP address
						IPAddress	ipAddress;
						if (!IPAddress.TryParse(hostName, out ipAddress))
						{
							// get from DNS
							IPAddress	[]ips = Dns.GetHostAddresses(hostName);
							if (ips != null)
							{
								foreach (IPAddress addr in ips)
								{
									// Only IPv4 addresses are taken; a host that only has IPv6
									// addresses leaves ipAddress null and no connect is attempted.
									if (addr.AddressFamily == AddressFamily.InterNetwork)
									{
										ipAddress = addr;
										break;
									}
								}
							}
						}
						if (ipAddress != null)
						{
							// create remote endpoint
							IPEndPoint		ep = new IPEndPoint(ipAddress, port);

							// connect to server
							Client.Connect(ep);
						}
					
						if (Client.Connected)
						{
							// see if SSL options enabled; the read thread keeps off the stream until
							// the login is done
							lock (receiveLock)
							if (!string.IsNullOrEmpty(Username))
							{
								// start SSL
								sslStream = new SslStream(Client.GetStream());

								// authenticate server; the certificate is checked against hostName
								sslStream.AuthenticateAsClient(hostName);

								// log in to POP3 server
								byte[]		tBuffer = new byte[2048];
								int			nBytesRead = sslStream.Read(tBuffer, 0, tBuffer.Length);

								// send the user name
								string		strCmd;
								strCmd = string.Format("USER {0}\r\n", Username);
                                byte[]      data = System.Text.Encoding.ASCII.GetBytes(strCmd);
								sslStream.Write(data);

								// see if password is required
								nBytesRead = sslStream.Read(tBuffer, 0, tBuffer.Length);

								// send the password
								strCmd = string.Format("PASS {0}\r\n", Password);
								data = System.Text.Encoding.ASCII.GetBytes(strCmd);
                                sslStream.Write(data);

								// see if connection succeeded
								nBytesRead = sslStream.Read(tBuffer, 0, tBuffer.Length);
								string		strReply = System.Text.Encoding.ASCII.GetString(tBuffer, 0, nBytesRead);
								if (!strReply.StartsWith("+OK"))
								{
									throw new Exception(strReply.Trim());
								}
							}
							else
							{
								// destroy SSL objects
								if (sslStream != null)
								{
									sslStream.Dispose();
									sslStream = null;
								}
							}

							// return IP Address and port; help caller with knowing connection params
							Host = hostName;
							Port = port;

							// the reader ends when a connection is closed; start it again for this one
							if (readThread != null && !readThread.IsAlive)
							{
								readThread = new Thread(ReadDataStream);
								readThread.Start();
							}

							// return success
							return true;
						}
					}
					catch (Exception e)
					{
						LastError = "Connect failed - " + e.Message;
						return false;
					}

					// The loop runs only once; every path returns or breaks.
					break;
				}
			}
			return false;
		}



        public string		Username { get; set; }
        public string		Password { get; set; }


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
					Stream str = GetStream();
					str.Write(data, 0, data.Length);
					return true;
				}
			}
			catch (Exception e)
			{
				LastError = "Send failed - " + e.Message;
			}
			
			return false;
		}



		public string RemoteEndPoint
		{
			get
			{
				if (Client != null && Client.Client != null)
				{
					IPEndPoint	ep = (IPEndPoint)Client.Client.RemoteEndPoint;
					if (ep != null)
					{
						return ep.Address.ToString();
					}
				}
				return string.Empty;
			}
		}


		/// <summary>
		/// returns the SSL stream when present, otherwise the client stream
		/// </summary>
		public Stream GetStream()
		{
			if (sslStream != null)
			{
				return sslStream;
			}
			if (Client != null)
			{
				return Client.GetStream();
			}
			return null;
		}


        #endregion

        #region Private



		/// <summary>
		/// ReadDataStream
		/// </summary>
		private void ReadDataStream()
		{
			try
			{
				while (true)
				{
					lock (receiveLock)
					{
						TcpClient client = Client;
						Stream stream = (client != null && client.Connected) ? GetStream() : null;
						// Poll says "readable" with zero bytes available when the peer has closed the
						// connection, so this ends the reader.
						if (client != null && client.Connected && client.Client.Poll(1, SelectMode.SelectRead) && (client.Client.Available == 0))
						{
							//Disconnected from server
							break;
						}

						//check to see if there is data waiting to be read
						if (client != null && client.Connected && client.Client.Available > 0)
						{
							int count = stream.Read(buffer, 0, buffer.Length);

							//read data
							if (count > 0 && DataAvailable != null)
							{
								var data = new byte[count];
								Array.Copy(buffer, data, count);

								DataAvailable(this, new DataAvailableEventArgs { Data = data });
							}
						}
					}
					// Waits up to sleepInterval ms (100) between polls; a signal from Dispose ends
					// the loop.
					if (abortEvent.WaitOne(sleepInterval))
					{
						break;
					}
				}
			}
			catch (Exception e)
			{
				LastError = "Read failed - " + e.Message;
			}
			finally
			{
				// Fires only while the reader still holds the connection; Disconnect has fired
				// it already when it closed the client.
				if (Disconnected != null && Client != null)
				{
					Disconnected(this, new DisconnectedEventArgs() { Client = this });
				}

                if (Client != null)
                {
					Client.Close();
					Client = null;
                }
			}
		}


        #endregion Private
    }
}
