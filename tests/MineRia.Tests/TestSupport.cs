/*
 * Helpers the test classes share: polling until a condition holds, reading files that another
 * writer keeps open, finding a free loopback port, and sending the command lines of launched host
 * programs to a record file.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

// ErrorLog and the stand-ins are shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MineRia.Tests
{
    static class TestSupport
    {
        public const string StubState = "/var/lib/mineria-stubs";

        public static bool WaitFor(Func<bool> condition, int timeoutMs = 10000)
        {
            // The condition is always checked at least once, then again every 50 ms until it holds
            // or the deadline passes. With the default of 10000 ms that is about 200 checks.
            DateTime end = DateTime.Now.AddMilliseconds(timeoutMs);
            while (!condition())
            {
                if (DateTime.Now > end)
                {
                    return false;
                }
                Thread.Sleep(50);
            }
            return true;
        }

        /// <summary>Reads a file that another writer may hold open.</summary>
        public static string ReadShared(string path)
        {
            if (!File.Exists(path))
            {
                return string.Empty;
            }
            // Allowing read, write and delete sharing lets the read succeed while the logger keeps
            // the file open.
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            using (StreamReader reader = new StreamReader(fs))
            {
                return reader.ReadToEnd();
            }
        }

        public static int FreePort()
        {
            // Port 0 lets the system choose a port, and stopping the listener frees it for the
            // caller.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>Points the notepad.exe and IExplore.exe stand-ins at a new record file.</summary>
        public static string RecordHostPrograms()
        {
            // GetTempFileName creates the file. Deleting it leaves a unique path that does not
            // exist yet, so File.Exists shows when a launch has been recorded.
            string record = Path.GetTempFileName();
            File.Delete(record);
            // The variable is set for this process, so programs it starts afterwards inherit it.
            Environment.SetEnvironmentVariable("STUB_OPEN_LOG", record);
            return record;
        }
    }
}
