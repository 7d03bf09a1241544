/*
 * Update request with two factory methods. One builds a product update request that carries auth
 * and a requested revision. The other asks about SensorView's own revisions, using an empty seed
 * version and leaving Auth unset. Both turn a null requested revision into an empty string before
 * parsing, so RequestedRevision is set explicitly and the base getter's empty-version fallback is
 * not used.
 */
using Newtonsoft.Json;
using SensorView.WebService.Json;
using SensorView.Windows;

namespace SensorView.WebService.Json
{
	using System;

	public class UpdateRequestMessage : BaseUpdateRequestMessage, IProductRequest
	{
		public string ProductToUpdateBuildName { get; set; }

		/// <summary>
		/// The converter writes the version as its raw string instead of serializing the
		/// NumericVersion object.
		/// </summary>
		[JsonConverter(typeof (NumericVersionConverter))]
		public NumericVersion AgentRequestingUpdateVersion { get; set; }

		public string AgentRequestingUpdateName { get; set; }

		/// <summary>
		/// Copies name, version and build name from productToUpdate, so a ProductInformation made
		/// with the parameterless constructor passes null for all three.
		/// </summary>
		public static UpdateRequestMessage GetProductRev3Message(ProductInformation productToUpdate,
			ProductInformation agentRequestingUpdate, string auth, string requestedRevision)
		{
			return new UpdateRequestMessage
			{
				ProductToUpdateName = productToUpdate.Name,
				ProductToUpdateVersion = productToUpdate.Version,
				AgentRequestingUpdateName = agentRequestingUpdate.Name,
				AgentRequestingUpdateVersion = agentRequestingUpdate.Version,
				ProductToUpdateBuildName = productToUpdate.BuildName,
				Auth = auth,
				RequestedRevision = NumericVersion.ParseAllowEmpty(requestedRevision ?? string.Empty)
			};
		}

		/// <summary>
		/// requestedRevision is optional; when it is omitted, it becomes an empty version.
		/// </summary>
		public static UpdateRequestMessage GetSensorViewUpdateRevisionsMessage(string sensorViewBuildName, 
			ProductInformation agentRequestingInformation, string requestedRevision = null)
		{
			return new UpdateRequestMessage
			{
				// Need a seed version, since technically this is another product request.
				ProductToUpdateName = "SensorView",
				ProductToUpdateVersion = NumericVersion.ParseAllowEmpty(string.Empty),
				ProductToUpdateBuildName = sensorViewBuildName,
				RequestedRevision = NumericVersion.ParseAllowEmpty(requestedRevision ?? string.Empty),
				AgentRequestingUpdateName = agentRequestingInformation.Name,
				AgentRequestingUpdateVersion = agentRequestingInformation.Version
			};
		}


	}
}
