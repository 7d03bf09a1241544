/*
 * Holds the server's answer about update revisions as three strings, parsed from JSON with
 * Json.NET's default, case-insensitive property matching.
 */
using Newtonsoft.Json;

namespace SensorView.WebService.Json
{
	public class SensorViewUpdateRevisionsResponse
	{
		public string Message { get; set; }
		public string LatestCompatible { get; set; }
		public string LatestAvailable { get; set; }

		public static SensorViewUpdateRevisionsResponse Deserialize(string json)
		{
			return JsonConvert.DeserializeObject<SensorViewUpdateRevisionsResponse>(json);
		}
	}
}
