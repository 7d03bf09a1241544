using System;
using System.Xml.XPath;
using System.Net;

namespace InstallSupport
{
	/// <summary>
	/// Class that manages proxy settings for the web service
	/// </summary>
	public class ProxyConfig
	{
		public static string Hostname { get; set; }
		public static string Port { get; set; }
		public static string Username { get; set; }
		public static string Pass { get; set; }

        /// <summary>
        /// Creates and returns a IWebProxy based on the current settings
        /// </summary>
        public static IWebProxy Proxy
        {
            get
            {
                var proxyUrl = String.IsNullOrEmpty(Port) ? "http://{0}" : "http://{0}:{1}";
                var proxyUri = new Uri(String.Format(proxyUrl, Hostname, Port));
                NetworkCredential credentials = null;
                // Credentials are attached only with a username; a password alone is ignored.
                if (!String.IsNullOrEmpty(Username))
                {
                    credentials = new NetworkCredential(Username, Pass);
                }

                // false means local addresses still go through the proxy; no bypass list is used.
                return new WebProxy(proxyUri, false, null, credentials);
            }
        }

        /// <summary>
        /// Returns whether or not the ProxyConfig stored settings have hostname (ie proxy) enabled
        /// </summary>
        public static bool UseProxy
        {
            get
            {
                // empty hostname == no proxy, so just check if it is empty
                return !String.IsNullOrEmpty(Hostname);
            }
        }
	}
}
