/*
 * Runs the TCP and UDP wrappers over loopback, plus a TCP login over SSL to a POP3 server on port
 * 995. The server raises Connected with a BLTcpClient for each accepted connection, and replies to
 * it are sent through that object's Client. Data arrives through DataAvailable events on other
 * threads, so received bytes are collected under locks and checked with WaitFor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using MineRia.Net;
using Xunit;

namespace MineRia.Tests
{
    public class NetTests
    {
        [Fact]
        public void TcpServerAndClientExchangeFramedData()
        {
            int port = TestSupport.FreePort();
            using (BLTcpServer server = new BLTcpServer(port))
            using (BLTcpClient client = new BLTcpClient())
            {
                BLTcpClient serverSide = null;
                List<byte> atServer = new List<byte>(), atClient = new List<byte>();
                ManualResetEventSlim connected = new ManualResetEventSlim(), disconnected = new ManualResetEventSlim();
                server.Connected += (s, e) =>
                {
                    // The data handler is attached before connected is set, and the client sends
                    // only after that wait, so no incoming bytes are missed.
                    e.Client.DataAvailable += (s2, d) => { lock (atServer) atServer.AddRange(d.Data); };
                    serverSide = e.Client;
                    connected.Set();
                };
                server.Disconnected += (s, e) => disconnected.Set();
                client.DataAvailable += (s, d) => { lock (atClient) atClient.AddRange(d.Data); };
                server.Start();
                // IsRunning is polled because listening is not assumed to have begun when Start
                // returns.
                Assert.True(TestSupport.WaitFor(() => server.IsRunning));

                Assert.True(client.Connect(port), client.LastError);
                Assert.True(connected.Wait(5000));
                // Data the client sends arrives unframed, so the server sees exactly the five raw
                // bytes.
                Assert.True(client.Send(Encoding.ASCII.GetBytes("hello")));
                Assert.True(TestSupport.WaitFor(() => { lock (atServer) return atServer.Count == 5; }));
                Assert.Equal("hello", Encoding.ASCII.GetString(atServer.ToArray()));

                Assert.True(server.Send(serverSide.Client, "abc", Encoding.ASCII));
                // Data the server sends is framed as the Header bytes, then the payload length as
                // the eight bytes BitConverter gives for a long, then the payload. For "abc" the
                // frame is Header.Length + 11 bytes long.
                byte[] expected = server.Header.Concat(BitConverter.GetBytes(3L)).Concat(Encoding.ASCII.GetBytes("abc")).ToArray();
                Assert.True(TestSupport.WaitFor(() => { lock (atClient) return atClient.Count == expected.Length; }));
                Assert.Equal(expected, atClient.ToArray());

                lock (atClient) atClient.Clear();
                // The offset overload skips the first byte, so sending "xabc" from index 1 sends
                // "abc" and gives the same frame.
                Assert.True(server.Send(serverSide.Client, Encoding.ASCII.GetBytes("xabc"), 1));
                Assert.True(TestSupport.WaitFor(() => { lock (atClient) return atClient.Count == expected.Length; }));
                Assert.Equal(expected, atClient.ToArray());

                client.Disconnect();
                // Disconnecting on the client side raises Disconnected on the server.
                Assert.True(disconnected.Wait(5000));
            }
        }

        [Fact]
        public void TcpServerWithDefaultPortReportsItAndRestarts()
        {
            // No port is given here, and the test reads the actual one back from server.Port.
            using (BLTcpServer server = new BLTcpServer())
            using (BLTcpClient client = new BLTcpClient())
            {
                BLTcpClient serverSide = null;
                int received = 0;
                server.Connected += (s, e) => serverSide = e.Client;
                client.DataAvailable += (s, d) => Interlocked.Add(ref received, d.Data.Length);
                for (int round = 1; round <= 2; round++)
                {
                    server.Start();
                    Assert.True(TestSupport.WaitFor(() => server.IsRunning));
                    // the same client reconnects after the server closed its connection
                    Assert.True(client.Connect(server.Port), client.LastError);
                    Assert.True(TestSupport.WaitFor(() => serverSide != null));
                    Assert.True(server.Send(serverSide.Client, new byte[1]));
                    // One framed zero byte is Header.Length + 8 length bytes + 1 payload byte. The
                    // received count keeps growing across rounds, so round 2 expects twice that.
                    Assert.True(TestSupport.WaitFor(() => received == round * (server.Header.Length + 9)));
                    serverSide = null;
                    // Stopping the server ends the accepted connection, and the client then
                    // reports IsConnected as false. The second round shows that the same server
                    // can start again and the same client can connect again.
                    server.Stop();
                    Assert.True(TestSupport.WaitFor(() => !client.IsConnected));
                }
            }
        }

        [Fact]
        public void TcpConnectToAClosedPortFails()
        {
            using (BLTcpClient client = new BLTcpClient())
            {
                // Nothing listens on a port that was just freed, so Connect returns false and
                // LastError starts with the failure prefix.
                Assert.False(client.Connect(TestSupport.FreePort()));
                Assert.StartsWith("Connect failed - ", client.LastError);
            }
        }

        [Fact]
        public void Pop3LoginOverSslServesLaterCommandsAndRefusesAWrongPassword()
        {
            // With Username and Password set, Connect performs the login itself, so a failed login
            // makes Connect return false.
            using (BLTcpClient client = new BLTcpClient { Username = "tester", Password = "pop3secret", ReceiveTimeout = 10000 })
            {
                StringBuilder text = new StringBuilder();
                client.DataAvailable += (s, d) => { lock (text) text.Append(Encoding.ASCII.GetString(d.Data)); };
                // the server's certificate names the host, not its address
                Assert.True(client.Connect("localhost", 995), client.LastError);
                Assert.True(client.Send(Encoding.ASCII.GetBytes("STAT\r\n")));
                // A line ending in CRLF marks a complete reply.
                Assert.True(TestSupport.WaitFor(() => { lock (text) return text.ToString().EndsWith("\r\n"); }));
                Assert.StartsWith("+OK", text.ToString());
            }

            using (BLTcpClient client = new BLTcpClient { Username = "tester", Password = "wrong", ReceiveTimeout = 10000 })
            {
                Assert.False(client.Connect("localhost", 995));
                // The server's -ERR reply to the wrong password ends up in LastError.
                Assert.Contains("-ERR", client.LastError);
            }
        }

        [Fact]
        public void UdpClientSendsDatagrams()
        {
            using (UdpClient listener = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                listener.Client.ReceiveTimeout = 5000;
                // A BLUdpClient built with a host and port can send at once, and the listener
                // receives the same three bytes.
                BLUdpClient client = new BLUdpClient("127.0.0.1", ((IPEndPoint)listener.Client.LocalEndPoint).Port);
                Assert.True(client.Send(new byte[] { 1, 2, 3 }));
                IPEndPoint from = null;
                Assert.Equal(new byte[] { 1, 2, 3 }, listener.Receive(ref from));
                client.Dispose();
            }

            BLUdpClient connected = new BLUdpClient();
            // Connecting a UDP client only fixes the remote end, so Connect and Send succeed with
            // nothing listening on the port.
            Assert.True(connected.Connect("127.0.0.1", TestSupport.FreePort()), connected.LastError);
            Assert.True(connected.Send(new byte[] { 4 }));
            connected.Dispose();
        }
    }
}
