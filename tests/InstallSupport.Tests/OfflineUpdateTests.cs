using System.IO;
using Xunit;

public class OfflineUpdateTests
{
    private static Tree InstalledTreeWithArchive()
    {
        var tree = new Tree("--archive", "8.0.1");
        Assert.Equal(0, tree.RunHere(null, "--install").ExitCode);
        tree.Configure("PathToUpdate", tree.Dir + "/8.0.1.7z");
        return tree;
    }

    [Fact]
    public void AppliesANewerBuildFromTheOfflineArchive()
    {
        using (var tree = InstalledTreeWithArchive())
        {
            var result = tree.RunHere("yes\n", "--check-updates-available", "--installer-version", "Installer 3.2.1");

            Assert.Equal(0, result.ExitCode);
            Assert.Contains("Upgrading SensorView to 8.0.1 may cause ADC devices to become incompatible", result.Error);
            Assert.Contains("Build name of revision is 8.0.1", tree.Log);
            Assert.True(File.Exists(tree.App + "8.0.1/setup.exe"));
            Assert.Equal("--non-interactive --verbose --update-from-active\n", tree.Calls(tree.App + "8.0.1"));
            Assert.Equal("8.0.1", File.ReadAllText(tree.App + "Active.txt"));
            Assert.Contains("Registration: REG-7.9.0", File.ReadAllText(tree.App + "8.0.1/configuration.txt"));

            var again = tree.RunHere("yes\nyes\n", "--check-updates-available");
            Assert.Equal(1, again.ExitCode);
            Assert.Contains("Version 8.0.1 is already installed", tree.Log);
            Assert.Single(tree.Calls(tree.App + "8.0.1").Split('\n'), call => call.EndsWith("--update-from-active"));
        }
    }

    [Fact]
    public void AnsweringNoDeclinesTheUpdate()
    {
        using (var tree = InstalledTreeWithArchive())
        {
            Assert.Equal(1, tree.RunHere("no\n", "--check-updates-available").ExitCode);
            Assert.Contains("User declined to update to SensorView 8.0.1", tree.Log);
            Assert.False(Directory.Exists(tree.App + "8.0.1"));
        }
    }

    [Fact]
    public void AnArchiveWithoutSetupIsRefused()
    {
        using (var tree = InstalledTreeWithArchive())
        {
            Directory.CreateDirectory(tree.Dir + "/bad/App/9.0");
            File.WriteAllText(tree.Dir + "/bad/App/9.0/readme.txt", "no setup here");
            InstallSupportExe.Start(new System.Diagnostics.ProcessStartInfo("7za", "a -bd ../bad.7z App"), tree.Dir + "/bad", null);
            tree.Configure("PathToUpdate", tree.Dir + "/bad.7z");

            Assert.Equal(1, tree.RunHere("yes\n", "--check-updates-available").ExitCode);
            Assert.Contains("Offline archive at path \"" + tree.Dir + "/bad.7z\" is invalid", tree.Log);
            Assert.False(Directory.Exists(tree.App + "9.0"));
        }
    }
}
