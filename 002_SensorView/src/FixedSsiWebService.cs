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
	}
}
