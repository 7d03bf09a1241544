/*
 * Intercepts the SOAP streams of methods marked with ProgressExtensionAttribute and reports
 * response reading to the client's ProgressDelegate. ChainStream swaps a MemoryStream in for the
 * network stream. After serialization the buffered request is copied out to the network. Before
 * deserialization the response is pulled from the network in 8192-byte chunks into the buffer,
 * with a Started report, one InProgress report per chunk and a Completed report. The total comes
 * from the ResponseContentLength that FixedSsiWebService records in GetWebResponse before these
 * stages run.
 */
using System;
using System.IO;
using System.Web.Services.Protocols;

namespace SensorView.SoapExtensions
{
	/// <summary>
	/// Reports the reading of a web-service response to the client's ProgressDelegate, a chunk at
	/// a time: bytes read so far, the total from Content-Length (or -1), one guid per call.
	/// </summary>
	public class ProgressExtension : SoapExtension
	{
		private const int ChunkSize = 8192;
		/// <summary>
		/// Made once per extension instance, so every report of the same transfer carries the same
		/// guid and a listener can tell concurrent transfers apart.
		/// </summary>
		private readonly string _guid = System.Guid.NewGuid().ToString();
		private Stream _wireStream;
		private Stream _chainedStream;

		public override Stream ChainStream(Stream stream)
		{
			_wireStream = stream;
			_chainedStream = new MemoryStream();
			return _chainedStream;
		}

		public override object GetInitializer(LogicalMethodInfo methodInfo, SoapExtensionAttribute attribute)
		{
			return null;
		}

		public override object GetInitializer(Type serviceType)
		{
			return null;
		}

		public override void Initialize(object initializer)
		{
		}

		public override void ProcessMessage(SoapMessage message)
		{
			switch (message.Stage)
			{
				case SoapMessageStage.AfterSerialize:
					// The serializer leaves the buffer positioned at its end, so without rewinding
					// CopyTo would send an empty request.
					_chainedStream.Position = 0;
					_chainedStream.CopyTo(_wireStream);
					break;
				case SoapMessageStage.BeforeDeserialize:
					ReadResponse(message as SoapClientMessage);
					break;
			}
		}

		private void ReadResponse(SoapClientMessage message)
		{
			// A client of another type, or a server-side message, still gets its response
			// buffered; it just receives no reports and a total of -1.
			var client = message == null ? null : message.Client as FixedSsiWebService;
			var total = client == null ? -1 : client.ResponseContentLength;
			var buffer = new byte[ChunkSize];
			var processed = 0;
			Report(client, processed, total, ProgressState.Started);
			int read;
			while ((read = _wireStream.Read(buffer, 0, buffer.Length)) > 0)
			{
				_chainedStream.Write(buffer, 0, read);
				processed += read;
				Report(client, processed, total, ProgressState.InProgress);
			}

			Report(client, processed, total, ProgressState.Completed);
			// Rewinds the filled buffer so the deserializer reads the response from its first
			// byte.
			_chainedStream.Position = 0;
		}

		private void Report(FixedSsiWebService client, int processed, long total, ProgressState state)
		{
			if (client != null && client.ProgressDelegate != null)
			{
				client.ProgressDelegate(client, new ProgressEventArgs(processed, total, _guid, state));
			}
		}
	}

	/// <summary>
	/// Puts the ProgressExtension on a web-service method.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class ProgressExtensionAttribute : SoapExtensionAttribute
	{
		public override Type ExtensionType
		{
			get { return typeof(ProgressExtension); }
		}

		public override int Priority { get; set; }
	}
}
