/*
 * Asks a product-info web service about one named product and reads a single field of its JSON
 * reply. Every public method repeats the same steps on its own, so each call makes its own HTTP
 * request: put the escaped name into URL, download the text, parse it as a JObject and trust it
 * only when ProductName equals the requested name. Nothing is kept between calls, and failures
 * come back as false or an empty string, never as an exception.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net;


namespace MineRia
{
    public class CheckForUpdates
    {
        /// <summary>
        /// The {0} placeholder takes the product name after Uri.EscapeDataString has escaped it.
        /// </summary>
        const string URL = @"https://updates.example/api/productinfo/{0}";



        public static bool IsUpToDate(string product, string version)
        {
            // return true for success
            try
            {
                WebClient client = new WebClient();
                // Escaping keeps the name inside one path segment; for example "My App" becomes
                // "My%20App".
                string url = string.Format(URL, Uri.EscapeDataString(product));
                string source = client.DownloadString(url);
                JObject jobj = JObject.Parse(source);
                string testProduct = (string)jobj["ProductName"];
                // The == check is case-sensitive, so a reply for "myapp" to a request for "MyApp"
                // goes to the false branch.
                if (testProduct == product)
                {
                    string productVersion = (string)jobj["Version"];
                    // The check is plain string equality, not a version ordering: "1.2" against
                    // "1.2.0" gives false. If the reply has no Version field, the cast gives null,
                    // and that only equals a null version.
                    return version == productVersion;
                }

                // assume something went wrong
                return false;
            }
            catch
            {
                // Download errors, HTTP error statuses and invalid JSON all land here, so an
                // unreachable server gives the same answer as a mismatch.
                return false;
            }
        }


        public static string GetCurrentVersion(string product)
        {
            try
            {
                WebClient client = new WebClient();
                string url = string.Format(URL, Uri.EscapeDataString(product));
                string source = client.DownloadString(url);
                JObject jobj = JObject.Parse(source);
                string testProduct = (string)jobj["ProductName"];
                if (testProduct == product)
                {
                    // A missing Version field returns null here, not string.Empty.
                    return (string)jobj["Version"];
                }

                // assume something went wrong
                return string.Empty;
            }
            catch
            {
                return string.Empty;
            }
        }


        public static string GetInstallerURL(string product)
        {
            try
            {
                WebClient client = new WebClient();
                string url = string.Format(URL, Uri.EscapeDataString(product));
                string source = client.DownloadString(url);
                JObject jobj = JObject.Parse(source);
                string testProduct = (string)jobj["ProductName"];
                if (testProduct == product)
                {
                    return (string)jobj["ProductInstallUri"];
                }

                // assume something went wrong
                return string.Empty;
            }
            catch
            {
                return string.Empty;
            }
        }


        public static string GetReleaseNotesURL(string product)
        {
            try
            {
                WebClient client = new WebClient();
                string url = string.Format(URL, Uri.EscapeDataString(product));
                string source = client.DownloadString(url);
                JObject jobj = JObject.Parse(source);
                string testProduct = (string)jobj["ProductName"];
                if (testProduct == product)
                {
                    return (string)jobj["ReleaseNotesUri"];
                }

                // assume something went wrong
                return string.Empty;
            }
            catch
            {
                return string.Empty;
            }
        }
    }
}
