using System;
using System.Linq;
using SensorView.SSIWebService;
using System.Web.Services;
using System.Net;

namespace InstallSupport
{
    /// <summary>
    /// Class that we use to access our SSI web service.  We override the base
    /// method GetWebRequest so we can enable / disable the KeepAlive flag to work
    /// around a weird bug in the plugin.
    /// </summary>
    public class SSI : SensorView.FixedSsiWebService
    {
        private static SSI _instance = null;
        private static object _lock = new Object();
        private static string _channel = "Stable";

        public static string Channel
        {
            get { return _channel; }
            set { _channel = value; }
        }

        /// <summary>
        /// Lazily created once under a lock, so every caller shares one client with one set of
        /// event handlers.
        /// </summary>
        public static SSI Instance
        {
            get
            {
                lock (_lock)
                {
                    if (_instance == null)
                    {
                        // Timeout is given in milliseconds here, while WebServiceCaller later
                        // overrides it with -1.
                        _instance = new SSI(Settings.GetValue("SsiWebServiceUrl", @"http://updates.example/registration/webservice.asmx"),
                            1000 * int.Parse(Settings.GetValue("WebServiceReadTimeout", "240")), ProxyConfig.UseProxy ? ProxyConfig.Proxy : null);
                    }
                    return _instance;
                }
            }
        }

        public void SetProxy(IWebProxy proxy)
        {
            base.Proxy = proxy;
        }

        protected SSI(string webServiceUrl, int timeout, IWebProxy proxy)
            : base(webServiceUrl, timeout, proxy)
        {
            Url = webServiceUrl;
            Timeout = timeout;
            Proxy = proxy;
            // Constructing the instance also resets the static Channel from setup.exe.config,
            // overwriting any earlier assignment.
            Channel = Settings.GetValue("UpdateChannel", "Stable");
        }

        public SensorView.SoapExtensions.ProgressDelegate ProgressEvent
        {
            get
            {
                return ProgressDelegate;
            }

            set
            {
                ProgressDelegate = value;
            }
        }

        /// <summary>
        /// Sets proxy
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        protected override System.Net.WebRequest GetWebRequest(Uri uri)
        {
			var baseRequest = base.GetWebRequest(uri);
            var httpRequest = baseRequest as HttpWebRequest;
            if (httpRequest != null)
            {
                // Each request uses a new connection instead of reusing a kept-alive one.
                httpRequest.KeepAlive = false;
	        }
	        // If the request is not an HttpWebRequest while a proxy is configured, this
	        // dereferences null.
	        if (ProxyConfig.UseProxy)
	        {
                // This may have already been set in base.Proxy.
                // However, the proxy is also controllable by its own settings.
                // The proxy from those settings is configured in ProxyConfig.Proxy
                httpRequest.Proxy = ProxyConfig.Proxy;
	        }

	        return baseRequest;
        }
    }
}
