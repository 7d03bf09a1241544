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
			// Writes the camel-case keys that ReadJson reads, in the order of the class's properties.
			// Handing the value back to the serializer would pick this converter again.
			new JObject(new JProperty("isNtWorkstation", windowsInformation.IsNtWorkstation), new JProperty("major", windowsInformation.Major), new JProperty("minor", windowsInformation.Minor)).WriteTo(writer);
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
