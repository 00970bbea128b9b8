/*
 * Static helpers used across the program. They cover ordinal suffixes, file name and folder
 * listing, HTTP remoting channel setup for both client and server, and the local IPv4 address.
 * They also read product metadata from assembly attributes and file version info, find per-machine
 * and per-user data folders, and open web pages. The only settable shared state is
 * IsWpfApplication, which chooses the branch in BaseCommonAppPath and so affects AppDataPath on NT
 * 6.x. GetRemoteServer and RegisterRemoteServer both use the process-wide remoting channel
 * registry.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using System.Net;             // Needed for GetMyIPaddress()
using System.Net.Sockets;     // Needed for GetMyIPaddress()
using System.Diagnostics;     // Needed for GetVersionInfo()


namespace MineRia
{
    /// <summary>
    /// Summary description for Utilities.
    /// </summary>
    public class Utilities
    {
        /// <summary>
        /// Takes a number, and returns it appended with its th|rd|nd|st code.
        /// For example 213 will return 213th.
        /// </summary>
        /// <param name="num"></param>
        /// <returns></returns>
        public static string ThIt(int num)
        {
            return Utilities.ThIt(num, false);
        }

        /// <summary>
        /// Takes a number, and returns it appended with its th|rd|nd|st code.
        /// For example 213 will return 213th
        /// </summary>
        /// <param name="num"></param>
        /// <param name="postfixOnly"></param>
        /// <returns></returns>
        public static string ThIt(int num, bool postfixOnly)
        {
            string strTh = string.Empty;
            // Only the last two digits decide the suffix, so 213 is judged as 13 and 1001 as 1.
            int nEvaluate = (num > 99 ? num % 100 : num);
            int nMod = nEvaluate % 10;

            // The "> 20" tests keep 11, 12 and 13 on "th". For example, 122 gives 22 and nMod 2,
            // so "nd", while 112 gives 12, which matches no branch and falls to "th". A negative
            // input matches no branch, so it also gets "th".
            if (nEvaluate == 1 || (nEvaluate > 20 && nMod == 1))
            {
                strTh = "st";
            }
            else if (nEvaluate == 2 || (nEvaluate > 20 && nMod == 2))
            {
                strTh = "nd";
            }
            else if (nEvaluate == 3 || (nEvaluate > 20 && nMod == 3))
            {
                strTh = "rd";
            }
            else
            {
                strTh = "th";
            }

            if (postfixOnly)
                return strTh;

            return num.ToString() + strTh;
        }

        /// <summary>
        /// Given full path, returns just the file.
        /// </summary>
        /// <param name="strFile"></param>
        /// <returns></returns>
        public static string GetBaseFile(string strFile)
        {
            // A null argument throws here. An empty string is returned unchanged.
            if (strFile.Length > 0)
            {
                int fwdSlash = strFile.LastIndexOf('/');
                int backSlash = strFile.LastIndexOf('\\');

                if (fwdSlash >= 0 || backSlash >= 0)
                {
                    // Whichever separator appears last wins, so mixed paths work: "C:\dir/a\b.txt"
                    // yields "b.txt". A trailing separator yields an empty string.
                    int pos = (fwdSlash > backSlash ? fwdSlash : backSlash);
                    return strFile.Substring(pos + 1);
                }
            }
            return strFile;
        }

        /// <summary>
        /// Examine the specified folder and return a list of the names
        /// of all files in that folder.
        /// </summary>
        /// <param name="strFolder"></param>
        /// <returns></returns>
        public static string[] GetFileList(string strFolder)
        {
            DirectoryInfo di = new DirectoryInfo(strFolder);
            if (di.Exists)
            {
                FileInfo[] fileList = di.GetFiles();
                // Returns null both for a missing folder and for an empty one, never an empty
                // array. Only file names are listed, not subfolders.
                if (fileList.Length > 0)
                {
                    string[] sFileList = new string[fileList.Length];
                    for (int i = 0; i < fileList.Length; i++)
                    {
                        sFileList[i] = fileList[i].Name;
                    }
                    return sFileList;
                }
            }
            return null;
        }

        static public object GetRemoteServer(System.Type remoteType, string ipAddress, int port, string serverName)
        {
            try
            {
                // Create an instance of the channel sink provider that matches the
                // channels that the server has established. 
                // The channel is registered once per process; later calls reuse it.
                System.Runtime.Remoting.Channels.Http.HttpChannel channel = ChannelServices.GetChannel("http") as HttpChannel;
                // Port 0 makes the channel bind to any free port. The registry keeps the channel
                // under its default name "http", so GetChannel finds it on later calls.
                if (channel == null)
                {
                    channel = new HttpChannel(0);
                    ChannelServices.RegisterChannel(channel, false);
                }
                return RemotingServices.Connect(remoteType, @"http://" + ipAddress + ":" + port.ToString() + "/" + serverName);
            }
            catch (Exception e)
            {
                ErrorLog.Log(e.Message);
            }
            return null;
        }

        static public bool RegisterRemoteServer(System.Type remoteType, int port, string serverName)
        {
            try
            {
                // Registering a second channel with the same default name throws. The exception is
                // caught and the method returns false, so each process can host on one port only
                // through this method.
                System.Runtime.Remoting.Channels.Http.HttpChannel channel = new HttpChannel(port);
                ChannelServices.RegisterChannel(channel, false);
                // Singleton mode means one server object handles every client call.
                RemotingConfiguration.RegisterWellKnownServiceType(remoteType, serverName, WellKnownObjectMode.Singleton);
                return true;
            }
            catch (Exception e)
            {
                ErrorLog.Log(ErrorLogType.eError,
                    @"RegisterRemoteServer failed for Type=" + remoteType.ToString() +
                    " Port=" + port.ToString() +
                    " ServerName=" +serverName + ". Reason: " +
                    e.Message
                );
            }
            return false;
        }

        /// <summary>
        /// Retrieve the current machines IP Address (first found).
        /// </summary>
        /// <returns></returns>
        static public string GetMyIPaddress()
        {
            IPHostEntry host = Dns.GetHostEntry(Dns.GetHostName());
            foreach (IPAddress ip in host.AddressList)
            {
                // Returns the first IPv4 address in DNS order and skips IPv6 entries. If there is
                // no IPv4 address, the result is an empty string.
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    return ip.ToString();
                }
            }
            return string.Empty;
        }

		static public string CompanyName
		{
			get
			{
				string strCompanyName = string.Empty;
				// Reads the attribute from the entry assembly. If the attribute is absent, the
				// result is an empty string.
				Object[] objAttributes = Assembly.GetEntryAssembly().GetCustomAttributes(typeof (System.Reflection.AssemblyCompanyAttribute), false);
				if (objAttributes.Length > 0)
				{
					AssemblyCompanyAttribute objDesctAttr = objAttributes[0] as AssemblyCompanyAttribute;
					strCompanyName = objDesctAttr.Company;
				}
				return strCompanyName; 
			}
		}
		
		static public string ProductName
		{
			get
			{
				string strProductName = string.Empty;
				Object[] objAttributes = Assembly.GetEntryAssembly().GetCustomAttributes(typeof (System.Reflection.AssemblyProductAttribute), false);
				if (objAttributes.Length > 0)
				{
					AssemblyProductAttribute objDesctAttr = objAttributes[0] as AssemblyProductAttribute;
					strProductName = objDesctAttr.Product;
				}
				return strProductName; 
			}
		}

		static public string ProductVersion
		{
			get
			{
				FileVersionInfo  myFileVersionInfo;
				myFileVersionInfo = FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetEntryAssembly().Location);
				return myFileVersionInfo.ProductVersion.ToString();
			}
		}

		static public string Copyright
		{
			get
			{
				FileVersionInfo  myFileVersionInfo;
				myFileVersionInfo = FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);
				return string.Format("{0} {1}", myFileVersionInfo.LegalCopyright, myFileVersionInfo.CompanyName);
			}
		}

		static public string Build
		{
			get
			{
				FileVersionInfo  myFileVersionInfo;
				myFileVersionInfo = FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);
				return myFileVersionInfo.FileVersion.ToString();
			}
		}

        static public string BaseCommonAppPath()
        {
            string strPath = string.Empty;
            if (IsWpfApplication)
            {
                // For WPF the path is CommonApplicationData\CompanyName\ProductName, built from
                // the entry assembly's attributes.
                strPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), CompanyName);
                strPath = Path.Combine(strPath, ProductName);
            }
            else
            {
                strPath = Application.CommonAppDataPath;
                DirectoryInfo di = new DirectoryInfo(strPath);
                while (di.Root.Name != di.Name)
                {
                    if (string.Compare(di.Name, Application.ProductName, true) == 0)
                    {
                        return di.FullName;
                    }
                    di = new DirectoryInfo(di.Parent.FullName);
                }
            }
            return strPath;
        }

        static public string BaseUserAppPath()
        {
            string strPath = Application.UserAppDataPath;
            DirectoryInfo di = new DirectoryInfo(strPath);
            // Same walk as BaseCommonAppPath, but over the per-user path, and without a WPF
            // branch.
            while (di.Root.Name != di.Name)
            {
                if (string.Compare(di.Name, Application.ProductName, true) == 0)
                {
                    return di.FullName;
                }
                di = new DirectoryInfo(di.Parent.FullName);
            }
            return strPath;
        }

        static public bool IsOSWin7()
        {
            // Matches any NT kernel with major version 6, not just one release.
            if ((System.Environment.OSVersion.Platform == PlatformID.Win32NT) &&
                  (System.Environment.OSVersion.Version.Major == 6))
                return true;
            else
                return false;
        }
        /// <summary>
        /// For Windows NT 6.x AppDataPath = BaseCommonAppPath(), and for all other OS, return
        /// Application.StartupPath as the AppDataPath. The returned path will end with a '\\' character.
        /// </summary>
        static public string AppDataPath
        {
            get
            {
                if (IsOSWin7())
                    return BaseCommonAppPath() + @"\";
                else
                    return Application.StartupPath + @"\";
            }
        }

        /// <summary>
        /// Defaults to false. It must be set before BaseCommonAppPath or AppDataPath is first read
        /// to have any effect.
        /// </summary>
        static public bool IsWpfApplication
        { get; set; }

		static public string SettingsFolder
		{
			get
			{
				// A fixed folder under CommonApplicationData, independent of the assembly
				// attributes. It is not created here.
				string strPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
				strPath = Path.Combine(strPath, @"Vendor Company");
				return strPath; 
			}
		}

        static public void StartProcess(string strURL, bool bUseIE)
        {
            // With bUseIE the URL is passed as an argument to that executable. Otherwise
            // Process.Start hands the URL to the shell's default handler.
            if (bUseIE)
                System.Diagnostics.Process.Start("IExplore.exe", strURL);
            else
                System.Diagnostics.Process.Start(strURL);
        }

        static public void StartProcessContactUs()
        {
            // The parameterless overloads always use the default handler.
            Utilities.StartProcessContactUs(false);
        }

        static public void StartProcessSupport()
        {
            Utilities.StartProcessSupport(false);
        }

        static public void StartProcessContactUs(bool bUseIE)
        {
            Utilities.StartProcess("http://www.vendorcompany.example/Company/Contact-Us", bUseIE);
        }

        static public void StartProcessSupport(bool bUseIE)
        {
            Utilities.StartProcess("http://support.vendorcompany.example", bUseIE);
        }
   }
}
