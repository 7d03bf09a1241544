using System;
using System.Net;
using SensorView.SoapExtensions;

namespace SensorView
{
	/// <summary>
	/// The update web service's client with its address, timeout and proxy fixed at construction,
	/// and the delegate that the progress extension reports to.
	/// </summary>
	public class FixedSsiWebService : SSIWebService.SsiWebService
	{
		public FixedSsiWebService(string webServiceUrl, int timeout, IWebProxy proxy)
		{
			Url = webServiceUrl;
			Timeout = timeout;
			Proxy = proxy;
		}

		public ProgressDelegate ProgressDelegate { get; set; }

		/// <summary>
		/// The Content-Length of the last response, -1 when it had none; the progress extension
		/// reports it as the total.
		/// </summary>
		internal long ResponseContentLength { get; private set; }

		protected override WebResponse GetWebResponse(WebRequest request)
		{
			return Remember(base.GetWebResponse(request));
		}

		protected override WebResponse GetWebResponse(WebRequest request, IAsyncResult result)
		{
			return Remember(base.GetWebResponse(request, result));
		}

		private WebResponse Remember(WebResponse response)
		{
			ResponseContentLength = response.ContentLength;
			return response;
		}
	}
}
