/*
 * Covers the Utilities helpers: ordinal suffixes, file names and listings, the local IPv4 address,
 * product and path information, launching the contact page, and remoting between AppDomains. Two
 * tests use a second AppDomain. One runs EntryPoint, so the paths are computed with an entry
 * assembly present and handed back through SetData. The other creates RemoteHost there, so
 * RemoteEcho is served from that domain and its replies carry that domain's name.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace MineRia.Tests
{
    public class RemoteEcho : MarshalByRefObject
    {
        public string Where(string text)
        {
            // The reply carries the friendly name of the domain that runs the call, which shows
            // whether the call crossed into another domain.
            return text + "@" + AppDomain.CurrentDomain.FriendlyName;
        }
    }

    /// <summary>Registers the remote server inside the AppDomain it is created in.</summary>
    public class RemoteHost : MarshalByRefObject
    {
        public bool Register(int port)
        {
            // The test expects true on the first call and false on a second call in the same
            // domain with another port.
            return Utilities.RegisterRemoteServer(typeof(RemoteEcho), port, "echo");
        }
    }

    /// <summary>
    /// Runs in a second AppDomain with this assembly as the entry assembly, as in an application;
    /// the test host has none.
    /// </summary>
    public static class EntryPoint
    {
        public static void Main()
        {
            // Stores the common app path, the common app data path and the product name, which the
            // calling domain reads back with GetData.
            AppDomain.CurrentDomain.SetData("paths", new[] { Utilities.BaseCommonAppPath(), Application.CommonAppDataPath, Application.ProductName });
        }
    }

    public class UtilitiesTests
    {
        [Fact]
        public void ThItAppendsOrdinalSuffix()
        {
            // The teens take th whatever their last digit, so 11 to 13 and 111 to 113 give th.
            // Other numbers follow their last digit, as in 122nd and 213th.
            int[] numbers = { 1, 2, 3, 4, 11, 12, 13, 21, 22, 23, 100, 101, 111, 112, 113, 122, 213 };
            string[] expected = { "1st", "2nd", "3rd", "4th", "11th", "12th", "13th", "21st", "22nd", "23rd",
                "100th", "101st", "111th", "112th", "113th", "122nd", "213th" };
            Assert.Equal(expected, numbers.Select(n => Utilities.ThIt(n)).ToArray());
            // With the second argument true, only the suffix is returned, so 43 gives rd.
            Assert.Equal("rd", Utilities.ThIt(43, true));
        }

        [Fact]
        public void GetBaseFileTakesTheNameAfterEitherSlash()
        {
            // Either kind of slash separates the parts, and the text after the last slash is the
            // name.
            Assert.Equal("c.txt", Utilities.GetBaseFile(@"a/b\c.txt"));
            Assert.Equal("c.txt", Utilities.GetBaseFile(@"a\b/c.txt"));
            Assert.Equal("plain.txt", Utilities.GetBaseFile("plain.txt"));
            Assert.Equal("", Utilities.GetBaseFile(""));
        }

        [Fact]
        public void GetFileListNamesFilesOrGivesNull()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Assert.Null(Utilities.GetFileList(dir));
            Directory.CreateDirectory(dir);
            // An empty directory gives null, as a missing one does, rather than an empty array.
            Assert.Null(Utilities.GetFileList(dir));
            File.WriteAllText(Path.Combine(dir, "a.txt"), "a");
            File.WriteAllText(Path.Combine(dir, "b.ini"), "b");
            Assert.Equal(new[] { "a.txt", "b.ini" }, Utilities.GetFileList(dir).OrderBy(s => s).ToArray());
            Directory.Delete(dir, true);
        }

        [Fact]
        public void GetMyIPaddressIsAnIPv4AddressOfThisHost()
        {
            IPAddress address = IPAddress.Parse(Utilities.GetMyIPaddress());
            Assert.Equal(AddressFamily.InterNetwork, address.AddressFamily);
            // The address must be one of those that DNS returns for this host's own name.
            Assert.Contains(address, Dns.GetHostAddresses(Dns.GetHostName()));
        }

        [Fact]
        public void ProductInfoAndPathsComeFromTheLibraryAndApplication()
        {
            Assembly library = typeof(Utilities).Assembly;
            Assert.Equal(library.GetCustomAttribute<AssemblyFileVersionAttribute>().Version, Utilities.Build);
            AssemblyCopyrightAttribute copyright = library.GetCustomAttribute<AssemblyCopyrightAttribute>();
            Assert.Equal((copyright == null ? "" : copyright.Copyright) + " " +
                library.GetCustomAttribute<AssemblyCompanyAttribute>().Company, Utilities.Copyright);

            AppDomain domain = AppDomain.CreateDomain("application", null, AppDomain.CurrentDomain.SetupInformation);
            // ExecuteAssembly runs EntryPoint.Main in the new domain, where this test assembly is
            // the entry assembly.
            domain.ExecuteAssembly(typeof(EntryPoint).Assembly.Location);
            string[] paths = (string[])domain.GetData("paths");
            AppDomain.Unload(domain);
            // The base common path ends in a folder named after the product, and the common app
            // data path lies beneath that folder.
            Assert.Equal(paths[2], Path.GetFileName(paths[0]));
            Assert.StartsWith(paths[0] + Path.DirectorySeparatorChar, paths[1]);

            Assert.False(Utilities.IsOSWin7());
            // AppDataPath is the startup folder with a trailing backslash.
            Assert.Equal(Application.StartupPath + @"\", Utilities.AppDataPath);
        }

        [Fact]
        public void StartProcessContactUsOpensTheContactPageInIExplore()
        {
            string record = TestSupport.RecordHostPrograms();
            Utilities.StartProcessContactUs(true);
            Assert.True(TestSupport.WaitFor(() => File.Exists(record) && File.ReadAllText(record).EndsWith("\n")));
            // The recorded line is the program name, a space and the contact page address,
            // followed by a newline.
            Assert.Equal("IExplore.exe http://www.vendorcompany.example/Company/Contact-Us\n", File.ReadAllText(record));
        }

        [Fact]
        public void RemoteServerAnswersThroughTheProxy()
        {
            int port = TestSupport.FreePort();
            AppDomain domain = AppDomain.CreateDomain("server", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                RemoteHost host = (RemoteHost)domain.CreateInstanceAndUnwrap(
                    typeof(RemoteHost).Assembly.FullName, typeof(RemoteHost).FullName);
                // The server is registered inside the second domain through the proxy to
                // RemoteHost.
                Assert.True(host.Register(port));
                // A second registration in the same domain fails, even on a new port.
                Assert.False(host.Register(TestSupport.FreePort()));

                // GetRemoteServer returns a proxy for the type at the given host, port and name.
                // Calls run in the server domain, so the replies end with @server, and a second
                // proxy reaches the same server.
                RemoteEcho echo = (RemoteEcho)Utilities.GetRemoteServer(typeof(RemoteEcho), "127.0.0.1", port, "echo");
                Assert.Equal("hi@server", echo.Where("hi"));
                echo = (RemoteEcho)Utilities.GetRemoteServer(typeof(RemoteEcho), "127.0.0.1", port, "echo");
                Assert.Equal("again@server", echo.Where("again"));
            }
            finally
            {
                // Unloading the domain in finally removes the registered server even when an
                // assertion fails.
                AppDomain.Unload(domain);
            }
        }
    }
}
