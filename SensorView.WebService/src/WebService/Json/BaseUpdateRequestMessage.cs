using Newtonsoft.Json;
using SensorView.WebService.Json;
using SensorView.Windows;

namespace SensorView.WebService.Json
{
	/// <summary>
	/// Fields shared by request messages. Processor and framework values that are never set fall
	/// back to the running machine when read, so the serialized request describes the local system.
	/// </summary>
	public class BaseUpdateRequestMessage
	{
		private NumericVersion _requestedRevision;
		private WindowsVersionInfo _windowsInfo;
		private string _maxInstalledFramework;
		private ProcessorArchitecture? _processor;

		protected BaseUpdateRequestMessage()
		{
			// Captures the system version when the message is built, so the getter's fallback only
			// applies if null is assigned later.
			WindowsInformation = WindowsVersionHelper.SystemVersion;
		}

		[JsonConverter(typeof (NumericVersionConverter))]
		public NumericVersion ProductToUpdateVersion { get; set; }
		public string ProductToUpdateName { get; set; }
		public string Auth { get; set; }

		public ProcessorArchitecture ProcessorArchitecture
		{
			// If the processor hasn't been set, get from the system.
			get { return _processor ?? WindowsVersionHelper.SystemArchitecture; }

			set { _processor = value; }
		}

		public string MaxInstalledFramework
		{
			// If the framework hasn't been set, get from registry.
			get { return _maxInstalledFramework ?? RegistryHelper.GetMaxInstalledFrameworkVersion(); }
			set { _maxInstalledFramework = value; }
		}

		[JsonConverter(typeof (WindowsInfoConverter))]
		public WindowsVersionInfo WindowsInformation
		{
			// If the windows information hasn't been set, get from the system.
			get { return _windowsInfo ?? WindowsVersionHelper.SystemVersion; }
			set { _windowsInfo = value; }
		}

		[JsonConverter(typeof (NumericVersionConverter))]
		public NumericVersion RequestedRevision
		{
			// If it hasn't been set, request an empty version.
			get { return _requestedRevision ?? NumericVersion.ParseAllowEmpty(string.Empty); }
			set { _requestedRevision = value; }
		}
	}
}
