using System;
using System.Diagnostics;
using System.IO;
using System.Text;

/// <summary>
/// Runs the built InstallSupport.exe under Mono, as the README's start does.
/// </summary>
public static class InstallSupportExe
{
    public static readonly string Root = FindRoot();
    public static readonly string ExePath = Path.Combine(Root, "001_InstallSupport", "bin", "Debug", "net48", "InstallSupport.exe");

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

    public static Result Run(string workingDirectory, string input, params string[] args)
    {
        var quoted = new StringBuilder("\"" + ExePath + "\"");
        foreach (var arg in args)
        {
            quoted.Append(" \"").Append(arg).Append('"');
        }

        var start = new ProcessStartInfo("mono", quoted.ToString())
        {
            UseShellExecute = false,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            WorkingDirectory = workingDirectory
        };
        start.EnvironmentVariables["MONO_IOMAP"] = "all";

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
