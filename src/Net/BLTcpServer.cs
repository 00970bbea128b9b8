/*
 * Runs a TCP listener on a background thread that accepts clients and wraps each one in a
 * BLTcpClient. Each client is kept in a list and announced through Connected, and its own
 * Disconnected event is re-raised with the server as sender. Start launches the thread; Stop
 * disconnects the tracked clients, signals abortEvent and joins the thread. Send frames a message
 * as the Header bytes, an 8-byte length, then the payload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace MineRia.Net
{
	public class ConnectedEventArgs : EventArgs
	{
		public BLTcpClient Client { get; set; }
	}

	public class BLTcpServer : IDisposable
	{
		public event EventHandler<ConnectedEventArgs> Connected;
		public event EventHandler<DisconnectedEventArgs> Disconnected;

		public bool IsRunning { get; private set; }
		public int Port { get; private set; }
		public byte[] Header { get; set; }


		/// <summary>
		/// Stop sets this to end the listen loop, and Start resets it so a stopped server can run
		/// again.
		/// </summary>
		private EventWaitHandle abortEvent = new ManualResetEvent(false);
		
		List<BLTcpClient> connections = new List<BLTcpClient>();
		
		private Thread mthrServer;

		/// <summary>
		/// A port of 0 lets the operating system pick a free port, which Listen then writes back
		/// into Port.
		/// </summary>
		public BLTcpServer(int port = 0)
		{
			this.Port = port;
			Header = Encoding.UTF8.GetBytes("<SelveTra>");
		}

		~BLTcpServer()
		{
			Dispose();
		}

		public void Dispose()
		{
			Stop();
		}

		public bool Start()
		{
			// While a listener thread exists, further Start calls do nothing and still return
			// true.
			if (mthrServer == null)
			{
				abortEvent.Reset();
				mthrServer = new Thread(Listen);
				mthrServer.IsBackground = true;
				mthrServer.Start();
			}

			return true;
		}

		public bool Stop()
		{
			connections.ForEach(x =>
			{
				if (x.IsConnected)
				{
					x.Disconnect();
				}
			});
			connections.Clear();

			if (mthrServer == null)
			{
				return false;
			}

			abortEvent.Set();
			mthrServer.Join();
			mthrServer = null;
			return true;
		}

		public bool Send(TcpClient tcpClient, string data, Encoding encoding)
		{
			return Send(tcpClient, encoding.GetBytes(data));
		}

		public bool Send(TcpClient tcpClient, byte[] data, int offset = 0, int length = -1)
		{

			bool bReturn = false;
			if (tcpClient != null)
			{
				NetworkStream stream = tcpClient.GetStream();
				if (stream != null)
				{
					if (stream.CanWrite)
					{
						// A negative length takes the rest of data after offset as the byte count.
						long count = length < 0 ? data.Length - offset : length;
						stream.Write(Header, 0, Header.Length);
						// With the default 10-byte header, sending 5 bytes puts 10 + 8 + 5 = 23
						// bytes on the wire. The count is written in this machine's byte order.
						stream.Write(BitConverter.GetBytes(count), 0, 8);
						stream.Write(data, offset, (int)count);
						bReturn = true;
					}
				}
			}

			return bReturn;
		}

		private void Listen()
		{
			TcpListener listen = null;
			try
			{
				listen = new TcpListener(IPAddress.Any, Port);
				listen.Server.NoDelay = true;
				listen.Start();
				Port = ((IPEndPoint)listen.LocalEndpoint).Port;
				IsRunning = true;
				while (true)
				{
					// WaitOne returns at once when Stop signals and otherwise after a second, so
					// at most one pending client is accepted per second.
					if (abortEvent.WaitOne(1000))
						break;

					if (listen.Pending())
					{
						TcpClient client = listen.AcceptTcpClient();
						ConnectClient(client);
					}
				}
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine("Error in BLSocket.Server.doWork: " + e.Message);
			}
			finally 
			{
				IsRunning = false;
                if(listen != null)
                {
                    listen.Stop();
                }
			}
		}

		private BLTcpClient ConnectClient(TcpClient client)
		{
			BLTcpClient bltcpClient = null;
			if (client != null)
			{
				bltcpClient = new BLTcpClient(client);
				bltcpClient.Disconnected += (s, e) =>
				{
					if (Disconnected != null)
					{
						Disconnected(this, new DisconnectedEventArgs() { Client = bltcpClient });
					}
				};
				
				connections.Add(bltcpClient);

				if (Connected != null)
				{
					Connected(this, new ConnectedEventArgs() { Client = bltcpClient });
				}
			}

			return bltcpClient;
		}
	}
}
