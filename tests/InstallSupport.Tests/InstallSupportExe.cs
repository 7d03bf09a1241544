using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

/// <summary>
/// Runs the built InstallSupport.exe under Mono, as the README's start does.
/// </summary>
public static class InstallSupportExe
{
    public static readonly string Root = FindRoot();
    public static readonly string ExePath = Path.Combine(Root, "InstallSupport", "bin", "Debug", "net48", "InstallSupport.exe");

    public class Result
    {
        public int ExitCode;
        public string Out;
        public string Error;
    }

    private static string FindRoot()
    {
        var dir = AppDomain.CurrentDomain.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "InstallSupport.sln")))
        {
            dir = Path.GetDirectoryName(dir.TrimEnd('/'));
        }

        return dir;
    }

    public static Result Run(string workingDirectory, string input, string windir, params string[] args)
    {
        var quoted = new StringBuilder("\"" + ExePath + "\"");
        foreach (var arg in args)
        {
            quoted.Append(" \"").Append(arg).Append('"');
        }

        var start = new ProcessStartInfo("mono", quoted.ToString());
        start.EnvironmentVariables["MONO_IOMAP"] = "all";
        if (windir != null)
        {
            start.EnvironmentVariables["windir"] = windir;
        }

        return Start(start, workingDirectory, input);
    }

    public static Result Start(ProcessStartInfo start, string workingDirectory, string input)
    {
        start.UseShellExecute = false;
        start.RedirectStandardInput = true;
        start.RedirectStandardOutput = true;
        start.RedirectStandardError = true;
        start.WorkingDirectory = workingDirectory;
        using (var process = Process.Start(start))
        {
            var error = process.StandardError.ReadToEndAsync();
            process.StandardInput.Write(input ?? string.Empty);
            process.StandardInput.Close();
            var output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return new Result { ExitCode = process.ExitCode, Out = output, Error = error.Result };
        }
    }
}

/// <summary>
/// A tree that stubs/make-install-tree lays out, with a working folder for setup.exe.config.
/// </summary>
public sealed class Tree : IDisposable
{
    public readonly string Dir = Path.Combine(Path.GetTempPath(), "tree-" + Guid.NewGuid().ToString("N"));

    public Tree(params string[] options)
    {
        var script = new StringBuilder(Path.Combine(InstallSupportExe.Root, "stubs", "make-install-tree"));
        foreach (var option in options)
        {
            script.Append(' ').Append(option);
        }

        var made = InstallSupportExe.Start(new ProcessStartInfo("bash", script + " " + Dir), Path.GetTempPath(), null);
        if (made.ExitCode != 0)
        {
            throw new InvalidOperationException(made.Error);
        }

        Directory.CreateDirectory(WorkDir);
    }

    public string InstallPath { get { return Dir + "/install/"; } }
    public string Windir { get { return Dir + "/windir"; } }
    public string WorkDir { get { return Dir + "/work"; } }
    public string App { get { return InstallPath + "SensorView/App/"; } }
    public string Log { get { return File.ReadAllText(InstallPath + "SensorView/Logs/Install.log"); } }

    public InstallSupportExe.Result Run(string input, params string[] args)
    {
        return InstallSupportExe.Run(WorkDir, input, Windir, args);
    }

    /// <summary>
    /// Runs the program with --install-path of this tree.
    /// </summary>
    public InstallSupportExe.Result RunHere(string input, params string[] args)
    {
        var all = new string[args.Length + 2];
        args.CopyTo(all, 0);
        all[args.Length] = "--install-path";
        all[args.Length + 1] = InstallPath;
        return Run(input, all);
    }

    /// <summary>
    /// Writes setup.exe.config into the working folder with these appSettings.
    /// </summary>
    public void Configure(params string[] keysAndValues)
    {
        var settings = new StringBuilder();
        for (var i = 0; i < keysAndValues.Length; i += 2)
        {
            settings.AppendFormat("<add key=\"{0}\" value=\"{1}\" />", keysAndValues[i], keysAndValues[i + 1]);
        }

        File.WriteAllText(Path.Combine(WorkDir, "setup.exe.config"),
            "<?xml version=\"1.0\"?><configuration><appSettings>" + settings + "</appSettings></configuration>");
    }

    /// <summary>
    /// The lines a setup stand-in recorded; waits a while for one that runs unwatched.
    /// </summary>
    public string Calls(string folder)
    {
        var log = Path.Combine(folder, "calls.log");
        for (var i = 0; i < 100 && !File.Exists(log); i++)
        {
            Thread.Sleep(100);
        }

        return File.Exists(log) ? File.ReadAllText(log) : string.Empty;
    }

    public void Dispose()
    {
        Directory.Delete(Dir, true);
    }
}
