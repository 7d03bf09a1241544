/*
 * Json.NET converter that writes a NumericVersion as its RawVersion value and reads one back with
 * ParseAllowEmpty.
 */
using Newtonsoft.Json;

namespace SensorView.WebService.Json
{
	public class NumericVersionConverter : JsonConverter
	{
		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			var productVersion = (NumericVersion) value;
			serializer.Serialize(writer, productVersion.RawVersion);
		}

		public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
		{
			// The token value is cast to string, so the JSON must hold a string or null; a numeric
			// token fails the cast.
			return NumericVersion.ParseAllowEmpty((string) reader.Value);
		}

		public override bool CanConvert(System.Type objectType)
		{
			return objectType == typeof (NumericVersion);
		}
	}
}
