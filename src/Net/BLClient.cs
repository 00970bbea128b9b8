/*
 * Sets the shared settings and operations for the transport clients. Static defaults are set once
 * in the static constructor. Each instance copies them in its constructor, so changing a default
 * later affects only clients created after the change. Subclasses supply connecting, sending,
 * flushing and disposing.
 */
using System;
using System.Text;

namespace MineRia.Net
{
    public abstract class BLClient : IDisposable
    {
        public static int DefaultSendTimeout { get; set; }
        public static int DefaultReceiveTimeout { get; set; }
        public static Encoding DefaultEncoding { get; set; }
        public static int DefaultBufferSize { get; set; }


        static BLClient()
        {
            DefaultSendTimeout = 2000;
            DefaultReceiveTimeout = 2000;
            DefaultEncoding = Encoding.Unicode;
            DefaultBufferSize = 2048;
        }


        /// <summary>
        /// These setters are virtual, so a subclass override runs here before that subclass's own
        /// constructor body does. An override that touches subclass fields sees only their
        /// initializer values.
        /// </summary>
        protected BLClient()
        {
            // set defaults
            Encoding = DefaultEncoding;
            SendTimeout = DefaultSendTimeout;
            ReceiveTimeout = DefaultReceiveTimeout;
            BufferSize = DefaultBufferSize;
        }


        protected BLClient(string hostName, int port) : this()
        {
            Host = hostName;
            Port = port;
        }


        public abstract void Dispose();


        public virtual bool IsConnected { get; protected set; }


        public virtual string Host { get; protected set; }


        public virtual int Port { get; protected set; }


        public virtual Encoding Encoding { get; set; }


        public virtual int SendTimeout { get; set; }


        public virtual int ReceiveTimeout { get; set; }


        public virtual string LastError { get; protected set; }


        public virtual int BufferSize { get; protected set; }


        public abstract void Disconnect();


        public abstract void Flush();


        /// <summary>
        /// Connects to the IPv4 loopback address on the given port through the abstract overload.
        /// </summary>
        public virtual bool Connect(int port)
        {
            return this.Connect("127.0.0.1", port);
        }


        public abstract bool Connect(string hostName, int port);


        public abstract bool Send(byte[] data);
    }
}
