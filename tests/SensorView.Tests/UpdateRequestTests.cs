/*
 * Checks the JSON shape of update request messages: camelCase keys, versions written as strings,
 * and nested Windows information. Each message is also read back to confirm the round trip.
 * Further tests cover the Windows-info converter on its own, the revisions response parser, and
 * the defaults of the legacy request.
 */
using Newtonsoft.Json.Linq;
using SensorView.WebService;
using SensorView.WebService.Json;
using SensorView.Windows;
using Xunit;

public class UpdateRequestTests
{
    [Fact]
    public void RequestMessagesSerializeWithCamelCaseKeysAndReadBack()
    {
        var agent = new ProductInformation("Installer", "3.2.1");
        var messages = new[]
        {
            UpdateRequestMessage.GetProductRev3Message(new ProductInformation("SensorView", "7.10"), agent, "key", "8.1"),
            UpdateRequestMessage.GetSensorViewUpdateRevisionsMessage("Build 7.10", agent, "8.1")
        };

        foreach (var message in messages)
        {
            var json = JsonHelper.Serialize(message);
            var tree = JObject.Parse(json);
            Assert.Equal("3.2.1", (string)tree["agentRequestingUpdateVersion"]);
            Assert.Equal("8.1", (string)tree["requestedRevision"]);
            // The product version must remain a JSON string so that "7.10" is not read as the
            // number 7.1.
            Assert.Equal(JTokenType.String, tree["productToUpdateVersion"].Type);
            Assert.True((bool)tree["windowsInformation"]["isNtWorkstation"]);

            var back = JsonHelper.Deserialize<UpdateRequestMessage>(json);
            Assert.Equal(message.ProductToUpdateVersion.RawVersion, back.ProductToUpdateVersion.RawVersion);
            Assert.Equal("3.2.1", back.AgentRequestingUpdateVersion.ToString());
            Assert.Equal("8.1", back.RequestedRevision.ToString());
            // The messages carry this machine's Windows version, which must survive the round trip
            // intact.
            Assert.True(back.WindowsInformation == WindowsVersionHelper.SystemVersion);
            Assert.Equal(message.ProductToUpdateBuildName, back.ProductToUpdateBuildName);
        }

        // The raw text "7.10" is kept exactly, trailing zero included.
        Assert.Equal("7.10", (string)JObject.Parse(JsonHelper.Serialize(messages[0]))["productToUpdateVersion"]);

        var server = new WindowsVersionInfo(6, 1, false);
        var converter = new WindowsInfoConverter();
        var written = Newtonsoft.Json.JsonConvert.SerializeObject(server, converter);
        // The converter writes the workstation flag first, then major and minor.
        Assert.Equal("{\"isNtWorkstation\":false,\"major\":6,\"minor\":1}", written);
        Assert.True(Newtonsoft.Json.JsonConvert.DeserializeObject<WindowsVersionInfo>(written, converter) == server);
    }

    [Fact]
    public void RevisionsResponseReadsCamelCaseKeys()
    {
        // The response parser maps the camelCase keys onto the matching properties.
        var response = SensorViewUpdateRevisionsResponse.Deserialize(
            "{\"message\":\"m\",\"latestCompatible\":\"7.9\",\"latestAvailable\":\"8.0\"}");
        Assert.Equal("m", response.Message);
        Assert.Equal("7.9", response.LatestCompatible);
        Assert.Equal("8.0", response.LatestAvailable);
    }

    [Fact]
    public void LegacyRequestNamesSensorViewForAllArchitectures()
    {
        // Only the agent fields are set, so every other value checked below is a default.
        var message = new LegacyUpdateRequestMessage
        {
            AgentRequestingUpdateName = "Installer",
            AgentRequestingUpdateVersion = SensorView.NumericVersion.Parse("3.2.1")
        };
        var tree = JObject.Parse(JsonHelper.Serialize(message));
        Assert.Equal("SensorView", (string)tree["productToUpdateName"]);
        // The architecture is written as its integer value, while the framework is written as the
        // name "Unknown".
        Assert.Equal((int)ProcessorArchitecture.All, (int)tree["processorArchitecture"]);
        Assert.Equal("Unknown", (string)tree["maxInstalledFramework"]);
        // The agent is serialized as a nested object holding its name.
        Assert.Equal("Installer", (string)tree["agentRequestingUpdate"]["name"]);
    }
}
