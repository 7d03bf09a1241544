// Stand-in for the setup.exe in every build folder SensorView\App\<build>\ that InstallSupport's
// AppSetupWrapper drives. Copied under other names it also stands in for aspnet_regiis.exe and the
// legacy IISConfg.exe and Plugins\uninstall.bat, which only record their calls.
//
// Every call appends its arguments to calls.log beside the exe. --configuration prints the
// "Key: Value" lines of configuration.txt beside it; --set-proxy="URI" stores Proxy there.
// --install makes this build the active one (App\Active.txt names it, App\Active points at it);
// --update-from-active first takes configuration.txt from the build that was active, then does the
// same, and exits 1 when no build is active. --uninstall removes Active.txt and Active. The
// service and COM-kit switches are only recorded.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

internal static class Setup
{
    private const int GenericError = 1;

    [DllImport("libc", SetLastError = true)]
    private static extern int symlink(string target, string linkPath);

    /// <summary>
    /// The folder of this exe. Started by a Windows path, its location keeps the backslashes.
    /// </summary>
    private static string BuildDir
    {
        get { return Path.GetDirectoryName(typeof(Setup).Assembly.Location.Replace('\\', '/')); }
    }

    private static string AppDir
    {
        get { return Path.GetDirectoryName(BuildDir); }
    }

    private static string ActiveTxt
    {
        get { return Path.Combine(AppDir, "Active.txt"); }
    }

    private static string ActiveLink
    {
        get { return Path.Combine(AppDir, "Active"); }
    }

    private static int Main(string[] args)
    {
        File.AppendAllText(Path.Combine(BuildDir, "calls.log"), string.Join(" ", args) + Environment.NewLine);

        foreach (var arg in args)
        {
            if (arg == "--configuration")
            {
                foreach (var pair in ReadConfiguration(BuildDir))
                {
                    Console.WriteLine("{0}: {1}", pair.Key, pair.Value);
                }
            }
            else if (arg.StartsWith("--set-proxy="))
            {
                var configuration = ReadConfiguration(BuildDir);
                configuration["Proxy"] = arg.Substring("--set-proxy=".Length).Trim('"');
                WriteConfiguration(configuration);
            }
            else if (arg == "--install")
            {
                Activate();
            }
            else if (arg == "--update-from-active")
            {
                if (!File.Exists(ActiveTxt))
                {
                    Console.Error.WriteLine("No active build to update from.");
                    return GenericError;
                }

                WriteConfiguration(ReadConfiguration(Path.Combine(AppDir, File.ReadAllText(ActiveTxt))));
                Activate();
            }
            else if (arg == "--uninstall")
            {
                Deactivate();
            }
        }

        return 0;
    }

    private static Dictionary<string, string> ReadConfiguration(string buildDir)
    {
        var configuration = new Dictionary<string, string>();
        var file = Path.Combine(buildDir, "configuration.txt");
        if (File.Exists(file))
        {
            foreach (var line in File.ReadAllLines(file))
            {
                var pair = line.Split(new[] { ": " }, 2, StringSplitOptions.None);
                if (pair.Length == 2)
                {
                    configuration[pair[0]] = pair[1];
                }
            }
        }

        return configuration;
    }

    private static void WriteConfiguration(Dictionary<string, string> configuration)
    {
        var lines = new List<string>();
        foreach (var pair in configuration)
        {
            lines.Add(pair.Key + ": " + pair.Value);
        }

        File.WriteAllLines(Path.Combine(BuildDir, "configuration.txt"), lines);
    }

    private static void Activate()
    {
        Deactivate();
        var build = Path.GetFileName(BuildDir);
        File.WriteAllText(ActiveTxt, build);
        if (symlink(build, ActiveLink) != 0)
        {
            throw new IOException("Could not link " + ActiveLink + ", error " + Marshal.GetLastWin32Error());
        }
    }

    private static void Deactivate()
    {
        File.Delete(ActiveTxt);
        if (File.Exists(ActiveLink) || Directory.Exists(ActiveLink))
        {
            File.Delete(ActiveLink);
        }
    }
}
