using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

/// <summary>
/// The update web service's stand-in (stubs/ssi) on a free loopback port, serving the Stable
/// channel's builds 7.10.0 and 8.0.1 as make-install-tree archives them.
/// </summary>
public sealed class SsiServer : IDisposable
{
    public readonly Tree Builds = new Tree("--archive", "8.0.1", "--archive", "7.10.0");
    public readonly int Port = FreePort();
    private readonly Process _process;

    public SsiServer()
    {
        Directory.CreateDirectory(Builds.Dir + "/builds/Stable");
        foreach (var build in new[] { "8.0.1", "7.10.0" })
        {
            File.Copy(Builds.Dir + "/" + build + ".7z", Builds.Dir + "/builds/Stable/" + build + ".7z");
        }

        var exe = Path.Combine(InstallSupportExe.Root, "stubs", "ssi", "bin", "Debug", "net48", "ssi.exe");
        _process = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" {1} \"{2}/builds\"", exe, Port, Builds.Dir))
        {
            UseShellExecute = false,
            RedirectStandardOutput = true
        });
        var listening = new System.Threading.ManualResetEvent(false);
        _process.OutputDataReceived += (s, e) => listening.Set();
        _process.BeginOutputReadLine();
        listening.WaitOne(30000);
    }

    public string Url { get { return string.Format("http://127.0.0.1:{0}/registration/webservice.asmx", Port); } }

    public static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public void Dispose()
    {
        _process.Kill();
        _process.WaitForExit();
        Builds.Dispose();
    }
}

public class WebServiceTests : IClassFixture<SsiServer>
{
    private readonly SsiServer _server;

    public WebServiceTests(SsiServer server)
    {
        _server = server;
    }

    private InstallSupportExe.Result Download(Tree tree, string output)
    {
        return tree.Run(null, "--download-application", "--output-file", output, "--installer-version", "Installer 3.2.1", "--install-path", tree.Dir + "/scratch/");
    }

    private static string Log(Tree tree)
    {
        return File.ReadAllText(tree.Dir + "/scratch/SensorView/Logs/Install.log");
    }

    [Fact]
    public void DownloadFetchesTheHighestBuildWithProgress()
    {
        using (var tree = new Tree())
        {
            tree.Configure("SsiWebServiceUrl", _server.Url);
            Assert.Equal(0, Download(tree, tree.Dir + "/app.7z").ExitCode);
            Assert.Equal(File.ReadAllBytes(_server.Builds.Dir + "/8.0.1.7z"), File.ReadAllBytes(tree.Dir + "/app.7z"));
            Assert.Contains("Successfully downloaded application archive", Log(tree));
            Assert.DoesNotContain("ProgressExtension did not appear to load properly", Log(tree));
        }
    }

    [Fact]
    public void DownloadFetchesTheRequestedRevisionOrTheOfflineArchive()
    {
        using (var tree = new Tree())
        {
            tree.Configure("SsiWebServiceUrl", _server.Url, "UpdateRevision", "7.10.0");
            Assert.Equal(0, Download(tree, tree.Dir + "/requested.7z").ExitCode);
            Assert.Equal(File.ReadAllBytes(_server.Builds.Dir + "/7.10.0.7z"), File.ReadAllBytes(tree.Dir + "/requested.7z"));

            tree.Configure("SsiWebServiceUrl", "http://127.0.0.1:" + SsiServer.FreePort() + "/", "PathToUpdate", _server.Builds.Dir + "/7.10.0.7z");
            Assert.Equal(0, Download(tree, tree.Dir + "/offline.7z").ExitCode);
            Assert.Equal(File.ReadAllBytes(_server.Builds.Dir + "/7.10.0.7z"), File.ReadAllBytes(tree.Dir + "/offline.7z"));
            Assert.Contains("Using offline distribution for install at", Log(tree));
        }
    }

    [Fact]
    public void DownloadFailuresLeaveNoFile()
    {
        using (var tree = new Tree())
        {
            tree.Configure("SsiWebServiceUrl", _server.Url, "UpdateChannel", "Nightly");
            Assert.Equal(1, Download(tree, tree.Dir + "/a.7z").ExitCode);
            Assert.Contains("error = Unknown channel Nightly", Log(tree));

            tree.Configure("SsiWebServiceUrl", "http://127.0.0.1:" + SsiServer.FreePort() + "/");
            Assert.Equal(1, Download(tree, tree.Dir + "/a.7z").ExitCode);
            Assert.Contains("ConnectFailure", Log(tree));
            Assert.False(File.Exists(tree.Dir + "/a.7z"));

            File.WriteAllText(tree.Dir + "/a.7z", "mine");
            tree.Configure("SsiWebServiceUrl", _server.Url);
            Assert.Equal(1, Download(tree, tree.Dir + "/a.7z").ExitCode);
            Assert.Contains("already exists", Log(tree));
            Assert.Equal("mine", File.ReadAllText(tree.Dir + "/a.7z"));
        }
    }

    [Fact]
    public void PingChecksTheServiceWithTheInstalledChannel()
    {
        using (var tree = new Tree("--channel", "Beta"))
        {
            tree.Configure("SsiWebServiceUrl", _server.Url);
            Assert.Equal(0, tree.RunHere(null, "--install").ExitCode);
            Assert.Equal(0, tree.RunHere(null, "--ping").ExitCode);
            Assert.Contains("Setting channel to Beta", tree.Log);

            tree.Configure("SsiWebServiceUrl", "http://127.0.0.1:" + SsiServer.FreePort() + "/");
            Assert.Equal(1, tree.RunHere(null, "--ping").ExitCode);
        }
    }

    [Fact]
    public void PingGoesThroughTheProxyThatSetProxyNames()
    {
        using (var tree = new Tree())
        {
            var scratch = tree.Dir + "/scratch/";
            Assert.Equal(0, tree.Run(null, "--set-proxy", "http://127.0.0.1:" + _server.Port, "--ping", "--install-path", scratch).ExitCode);
            Assert.Equal(1, tree.Run(null, "--set-proxy", "http://127.0.0.1:" + SsiServer.FreePort(), "--ping", "--install-path", scratch).ExitCode);
        }
    }

    [Fact]
    public void OnlineUpdateAppliesTheHighestBuildOnce()
    {
        using (var tree = new Tree())
        {
            tree.Configure("SsiWebServiceUrl", _server.Url);
            Assert.Equal(0, tree.RunHere(null, "--install").ExitCode);

            Assert.Equal(0, tree.RunHere("yes\n", "--check-updates-available", "--installer-version", "Installer 3.2.1").ExitCode);
            Assert.Equal("8.0.1", File.ReadAllText(tree.App + "Active.txt"));
            Assert.Equal("--non-interactive --verbose --update-from-active\n", tree.Calls(tree.App + "8.0.1"));

            Assert.Equal(1, tree.RunHere(null, "--check-updates-available", "--installer-version", "Installer 3.2.1").ExitCode);
            Assert.Contains("User declined to update to SensorView 8.0.1", tree.Log);
        }
    }
}
