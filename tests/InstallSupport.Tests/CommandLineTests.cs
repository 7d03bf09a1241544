using System.IO;
using Xunit;

public class CommandLineTests
{
    [Fact]
    public void HelpPrintsTheHeadingAndEveryOption()
    {
        var result = InstallSupportExe.Run(Path.GetTempPath(), null, null, "--help");
        Assert.Equal(0, result.ExitCode);
        Assert.StartsWith("InstallRegistration", result.Out);
        Assert.Contains("--set-proxy", result.Out);
        Assert.Contains("Instructs tool to configure proxy.", result.Out);
        Assert.Contains("--clean-install-directory", result.Out);
        Assert.Contains("removes any leftover files.", result.Out);
        Assert.Equal(20, result.Out.Split(new[] { "  --" }, System.StringSplitOptions.None).Length - 1);
    }

    [Fact]
    public void AnUnknownOptionOrAMissingValueExitsWithOne()
    {
        var unknown = InstallSupportExe.Run(Path.GetTempPath(), null, null, "--bogus");
        Assert.Equal(1, unknown.ExitCode);
        Assert.Contains("--bogus", unknown.Error);

        var noValue = InstallSupportExe.Run(Path.GetTempPath(), null, null, "--install-path");
        Assert.Equal(1, noValue.ExitCode);
        Assert.Contains("--install-path", noValue.Error);
    }
}
