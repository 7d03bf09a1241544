using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SensorView.Windows;

namespace SensorView.WebService.Json
{
	public class WindowsInfoConverter : JsonConverter
	{
		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			var windowsInformation = (WindowsVersionInfo) value;
			// Writes with the serializer's normal contract. This converter only changes how the
			// value is read.
			serializer.Serialize(writer, windowsInformation);
		}

		public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
		{
			var jsonObject = JObject.Load(reader);
			// Expects the camel-case keys that JsonHelper.Serialize produces, and rebuilds the
			// value through its constructor.
			return new WindowsVersionInfo(jsonObject["major"].Value<int>(), jsonObject["minor"].Value<int>(), jsonObject["isNtWorkstation"].Value<bool>());
		}

		public override bool CanConvert(System.Type objectType)
		{
			return objectType == typeof (WindowsVersionInfo);
		}
	}
}
