// The SOAP client of the update web service (document/literal), in the form wsdl.exe writes one.
using System.ComponentModel;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace SensorView.SSIWebService
{
	[WebServiceBinding(Name = "SsiWebServiceSoap", Namespace = SsiWebService.Namespace)]
	public partial class SsiWebService : SoapHttpClientProtocol
	{
		/// <summary>
		/// Used both as the prefix of each SOAPAction and as the XML namespace of the wrapped
		/// request and response elements, so it must match the service's WSDL.
		/// </summary>
		public const string Namespace = "http://updates.example/registration/";

		public SsiWebService()
		{
			// A default only: FixedSsiWebService's constructor runs after this one and replaces
			// Url with its own address.
			Url = "http://updates.example/registration/webservice.asmx";
		}

		/// <summary>
		/// Raised only by the *Async methods, once their call completes; the synchronous methods
		/// never raise them.
		/// </summary>
		public event GetProductRev3CompletedEventHandler GetProductRev3Completed;
		public event GetProductRevList3CompletedEventHandler GetProductRevList3Completed;

		[SoapDocumentMethod(Namespace + "Ping", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public bool Ping()
		{
			// For a wrapped document/literal call, results[0] holds the method's return value.
			object[] results = Invoke("Ping", new object[0]);
			return (bool)results[0];
		}

		[SoapDocumentMethod(Namespace + "GetSensorViewUpdateRevisions", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public string GetSensorViewUpdateRevisions(string channel, string request)
		{
			object[] results = Invoke("GetSensorViewUpdateRevisions", new object[] { channel, request });
			return (string)results[0];
		}

		[SoapDocumentMethod(Namespace + "GetProductRev3", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		[SoapExtensions.ProgressExtension]
		[return: XmlElement(DataType = "base64Binary")]
		public byte[] GetProductRev3(string channel, string request)
		{
			object[] results = Invoke("GetProductRev3", new object[] { channel, request });
			return (byte[])results[0];
		}

		public void GetProductRev3Async(string channel, string request)
		{
			// The user state is null, so completion handlers cannot tell concurrent calls apart by
			// UserState.
			InvokeAsync("GetProductRev3", new object[] { channel, request }, OnGetProductRev3OperationCompleted, null);
		}

		private void OnGetProductRev3OperationCompleted(object arg)
		{
			// With no subscriber the completion is dropped, and with it any error the call
			// produced.
			if (GetProductRev3Completed != null)
			{
				var invokeArgs = (InvokeCompletedEventArgs)arg;
				GetProductRev3Completed(this, new GetProductRev3CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
			}
		}

		[SoapDocumentMethod(Namespace + "GetProductRevList3", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public string GetProductRevList3(string channel, string auth_key, string product, string curProductRev, string svRev, bool ssi,
			[XmlArrayItem("ArrayOfString")] [XmlArrayItem(NestingLevel = 1)] string[][] gateways)
		{
			object[] results = Invoke("GetProductRevList3", new object[] { channel, auth_key, product, curProductRev, svRev, ssi, gateways });
			return (string)results[0];
		}

		public void GetProductRevList3Async(string channel, string auth_key, string product, string curProductRev, string svRev, bool ssi, string[][] gateways)
		{
			// Passes the same seven values in the same order as the synchronous call, so the
			// request element is identical.
			InvokeAsync("GetProductRevList3", new object[] { channel, auth_key, product, curProductRev, svRev, ssi, gateways }, OnGetProductRevList3OperationCompleted, null);
		}

		private void OnGetProductRevList3OperationCompleted(object arg)
		{
			if (GetProductRevList3Completed != null)
			{
				var invokeArgs = (InvokeCompletedEventArgs)arg;
				GetProductRevList3Completed(this, new GetProductRevList3CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
			}
		}
	}

	public delegate void GetProductRev3CompletedEventHandler(object sender, GetProductRev3CompletedEventArgs e);

	public partial class GetProductRev3CompletedEventArgs : AsyncCompletedEventArgs
	{
		private readonly object[] results;

		internal GetProductRev3CompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState)
			: base(exception, cancelled, userState)
		{
			this.results = results;
		}

		/// <summary>
		/// Reading Result after a failed or cancelled call throws: RaiseExceptionIfNecessary wraps
		/// Error in a TargetInvocationException, or throws InvalidOperationException on
		/// cancellation.
		/// </summary>
		public byte[] Result
		{
			get
			{
				RaiseExceptionIfNecessary();
				return (byte[])results[0];
			}
		}
	}

	public delegate void GetProductRevList3CompletedEventHandler(object sender, GetProductRevList3CompletedEventArgs e);

	public partial class GetProductRevList3CompletedEventArgs : AsyncCompletedEventArgs
	{
		private readonly object[] results;

		internal GetProductRevList3CompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState)
			: base(exception, cancelled, userState)
		{
			this.results = results;
		}

		/// <summary>
		/// Like GetProductRev3CompletedEventArgs.Result, this throws on a failed or cancelled call,
		/// so handlers should check Error and Cancelled before reading it.
		/// </summary>
		public string Result
		{
			get
			{
				RaiseExceptionIfNecessary();
				return (string)results[0];
			}
		}
	}
}
