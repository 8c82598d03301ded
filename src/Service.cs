/*
 * Lists, reads and stores user data on the server over HTTP. Each call goes through Request, which
 * builds a userdata/verb URL from ServerUrl with ns, section, group and key escaped. It then sends
 * a GET, or a POST carrying the data when data is not null.
 */
using System;
using System.Net;
using System.Text;

namespace M4.modulusfe.platform
{
    /// <summary>The platform's user-data client: keys and values stored on the server (Settings.ServerUrl).</summary>
    public sealed class Service
    {
        public object[] ListUserData(string ns, string section, string group)
        {
            // The reply holds one key per line; empty lines are dropped, so an empty reply gives
            // an empty array.
            return Request("list", ns, section, group, string.Empty, null).Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
        }

        public string GetUserData(string ns, string section, string group, string key)
        {
            return Request("get", ns, section, group, key, null);
        }

        /// <summary>Stores data under the key; empty data removes the key.</summary>
        public void SetUserData(string ns, string section, string group, string key, string data)
        {
            // The data must not be null, since a null value makes Request send a GET instead of
            // storing anything.
            Request("set", ns, section, group, key, data);
        }

        private static string Request(string verb, string ns, string section, string group, string key, string data)
        {
            string url = M4.Properties.Settings.Default.ServerUrl + "userdata/" + verb + "?ns=" + Uri.EscapeDataString(ns)
                + "&section=" + Uri.EscapeDataString(section) + "&group=" + Uri.EscapeDataString(group) + "&key=" + Uri.EscapeDataString(key);
            using (WebClient client = new WebClient())
            {
                client.Encoding = Encoding.UTF8;
                return data == null ? client.DownloadString(url) : client.UploadString(url, data);
            }
        }
    }
}
