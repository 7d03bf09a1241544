/*
 * A request message that reuses the base update fields but pins the product to update and reports
 * fixed placeholder values for product version, processor and Windows, while the requesting
 * agent's name and version come from the caller.
 */
using SensorView.WebService.Json;
using SensorView.Windows;

namespace SensorView.WebService.Json
{
	public class LegacyUpdateRequestMessage : BaseUpdateRequestMessage, IProductRequest
	{
		public LegacyUpdateRequestMessage()
		{
			// Giving the field a value stops the base getter from querying the registry.
			MaxInstalledFramework = "Unknown";
		}

		public string AgentRequestingUpdateName { get; set; }
		public NumericVersion AgentRequestingUpdateVersion { get; set; }

		public ProductNumber ProductToUpdate
		{
			get { return new ProductNumber(ProductToUpdateName, ProductToUpdateVersion.ToString()); }
		}

		public ProductNumber AgentRequestingUpdate
		{
			get { return new ProductNumber(AgentRequestingUpdateName, AgentRequestingUpdateVersion.ToString()); }
		}

		/// <summary>
		/// These properties repeat base property names without override, so they hide the base
		/// ones: code typed as this class sees the constants, code typed as the base class sees the
		/// base values.
		/// </summary>
		public string ProductToUpdateName
		{
			get { return "SensorView"; }
		}

		public NumericVersion ProductToUpdateVersion
		{
			get { return NumericVersion.ParseAllowEmpty(string.Empty); }
		}

		public ProcessorArchitecture ProcessorArchitecture
		{
			get { return ProcessorArchitecture.All; }
		}

		public WindowsVersionInfo WindowsInfo
		{
			get { return new WindowsVersionInfo(0, 0, false); }
		}
	}
}
