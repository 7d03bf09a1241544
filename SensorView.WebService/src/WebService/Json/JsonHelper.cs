/*
 * Static Json.NET helpers: Serialize writes camel-case property names, while Deserialize uses
 * Json.NET's default settings.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace SensorView.WebService.Json
{
    public static class JsonHelper
    {
        public static string Serialize<T>(T objectToSerialize)
        {
            var settings = new JsonSerializerSettings {ContractResolver = new CamelCasePropertyNamesContractResolver()};
            return JsonConvert.SerializeObject(objectToSerialize, settings);
        }

        public static T Deserialize<T>(string inputJson)
        {
            // Json.NET matches property names case-insensitively by default, so the camel-case
            // output of Serialize can be read back into PascalCase properties.
            return JsonConvert.DeserializeObject<T>(inputJson);
        }
    }
}
