using System.IO;
using Xunit;

public class InstallTests
{
    [Fact]
    public void FixIconWritesBothShortcuts()
    {
        using (var tree = new Tree())
        {
            var desktop = tree.Dir + "/desktop.url";
            var start = tree.Dir + "/start.url";
            var result = tree.RunHere(null, "--fix-icon", "--icon-path", "C:\\icons\\sv.ico", "--desktop-path", desktop, "--start-path", start);

            Assert.Equal(0, result.ExitCode);
            foreach (var shortcut in new[] { desktop, start })
            {
                var text = File.ReadAllText(shortcut);
                Assert.Contains("URL=http://localhost/SensorView", text);
                Assert.Contains("IconFile=C:\\icons\\sv.ico", text);
            }
        }
    }

    [Fact]
    public void InstallRunsSetupActivatesTheBuildAndRegistersAspNet()
    {
        using (var tree = new Tree())
        {
            var result = tree.RunHere(null, "--install");

            Assert.Equal(0, result.ExitCode);
            Assert.Equal("--non-interactive --verbose --install\n", tree.Calls(tree.App + "7.9.0"));
            Assert.Equal("7.9.0", File.ReadAllText(tree.App + "Active.txt"));
            Assert.True(File.Exists(tree.App + "Active/setup.exe"));
            Assert.Equal("-i\n", tree.Calls(tree.Windir + "/Microsoft.NET/Framework/v4.0.30319"));
            Assert.Contains("SensorView successfully installed from 7.9.0", tree.Log);
        }
    }

    [Fact]
    public void SetProxyHandsTheEscapedProxyToSetup()
    {
        using (var tree = new Tree())
        {
            var result = tree.RunHere(null, "--set-proxy", "http://user:pa%40ss@127.0.0.1:3128", "--install");

            Assert.Equal(0, result.ExitCode);
            Assert.Contains("--install --set-proxy=http://user:pa%40ss@127.0.0.1:3128/", tree.Calls(tree.App + "7.9.0"));
            Assert.Contains("Proxy: http://user:pa%40ss@127.0.0.1:3128/", File.ReadAllText(tree.App + "7.9.0/configuration.txt"));
        }
    }

    [Theory]
    [InlineData("--install-comkit", "--install-com-kit", "Comkit successfully installed from 7.9.0")]
    [InlineData("--install-plugins", "--install-service", "Plugins successfully installed from 7.9.0")]
    [InlineData("--uninstall-plugins", "--uninstall-service", "Plugins successfully uninstalled")]
    [InlineData("--uninstall-comkit", null, "Comkit successfully uninstalled")]
    public void ComponentJobsRunTheActiveSetup(string option, string setupSwitch, string logged)
    {
        using (var tree = new Tree())
        {
            Assert.Equal(0, tree.RunHere(null, "--install").ExitCode);
            var result = tree.RunHere(null, option);

            Assert.Equal(0, result.ExitCode);
            var calls = tree.Calls(tree.App + "7.9.0").Split('\n');
            Assert.Equal(setupSwitch == null ? "--non-interactive --verbose --install" : "--non-interactive --verbose " + setupSwitch, calls[calls.Length - 2]);
            Assert.Contains(logged, tree.Log);
        }
    }

    [Theory]
    [InlineData("--install")]
    [InlineData("--install-comkit")]
    [InlineData("--install-plugins")]
    public void FailingSetupFailsTheInstallJobs(string option)
    {
        using (var tree = new Tree())
        {
            if (option != "--install")
            {
                Assert.Equal(0, tree.RunHere(null, "--install").ExitCode);
                File.Delete(tree.App + "7.9.0/calls.log");
            }

            // setup.exe exits 1 when it cannot append to its calls.log.
            Directory.CreateDirectory(tree.App + "7.9.0/calls.log");
            var result = tree.RunHere(null, option);

            Assert.Equal(1, result.ExitCode);
            Assert.Contains("failed with command line", tree.Log);
        }
    }

    [Fact]
    public void UninstallRunsSetupAndNeedsTheSiteName()
    {
        using (var tree = new Tree())
        {
            Assert.Equal(0, tree.RunHere(null, "--install").ExitCode);

            Assert.Equal(1, tree.RunHere(null, "--uninstall").ExitCode);
            Assert.Contains("Missing required argument in command line", tree.Log);
            Assert.True(File.Exists(tree.App + "Active.txt"));

            Assert.Equal(0, tree.RunHere(null, "--uninstall", "--uninstall-site-name", "Default Web Site").ExitCode);
            Assert.EndsWith("--non-interactive --verbose --uninstall\n", tree.Calls(tree.App + "7.9.0"));
            Assert.False(File.Exists(tree.App + "Active.txt"));
            Assert.False(Directory.Exists(tree.App + "Active"));
            Assert.Contains("SensorView successfully uninstalled", tree.Log);
        }
    }

    [Fact]
    public void LegacyUninstallsRunTheLegacyTools()
    {
        using (var tree = new Tree("--legacy"))
        {
            Assert.Equal(0, tree.RunHere(null, "--uninstall-plugins").ExitCode);
            Assert.False(Directory.Exists(tree.InstallPath + "Plugins"));
            Assert.Contains("Plugins successfully uninstalled", tree.Log);

            Assert.Equal(0, tree.RunHere(null, "--uninstall", "--uninstall-site-name", "Default Web Site").ExitCode);
            Assert.Equal("UnInstall Default Web Site " + tree.InstallPath + "SensorView/Logs/Install.log\n",
                tree.Calls(tree.InstallPath + "SensorView/bin"));
        }
    }

    [Fact]
    public void CleanKeepsOnlyLogsAndBackups()
    {
        using (var tree = new Tree())
        {
            Directory.CreateDirectory(tree.InstallPath + "SensorView/Backups/old");
            File.WriteAllText(tree.InstallPath + "SensorView/Backups/old/backup.zip", "b");
            Directory.CreateDirectory(tree.InstallPath + "SensorView/Logs");
            File.WriteAllText(tree.InstallPath + "SensorView/Logs/Install.log", "kept");
            File.WriteAllText(tree.InstallPath + "leftover.txt", "x");

            Assert.Equal(0, tree.RunHere(null, "--clean-install-directory").ExitCode);

            Assert.Equal(new[] { tree.InstallPath + "SensorView" }, Directory.GetFileSystemEntries(tree.InstallPath));
            Assert.True(File.Exists(tree.InstallPath + "SensorView/Backups/old/backup.zip"));
            Assert.True(File.Exists(tree.InstallPath + "SensorView/Logs/Install.log"));
            Assert.Equal(2, Directory.GetFileSystemEntries(tree.InstallPath + "SensorView").Length);
        }
    }
}
