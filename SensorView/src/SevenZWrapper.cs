using System.Collections.Generic;
using System.Diagnostics;

namespace SensorView
{
    /// <summary>
    /// Runs the 7-Zip command line.
    /// </summary>
    public class SevenZWrapper
    {
        private readonly string _exePath;

        public SevenZWrapper(string exePath)
        {
            _exePath = exePath;
        }

        /// <summary>
        /// Gives the Path of every entry of the archive, folders included, in listing order; false
        /// with an empty array when 7-Zip fails.
        /// </summary>
        public bool TryListArchiveContents(string archivePath, out string[] contents)
        {
            contents = new string[0];
            var startInfo = new ProcessStartInfo(_exePath, string.Format("l -slt \"{0}\"", archivePath))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                CreateNoWindow = true
            };

            using (var process = Process.Start(startInfo))
            {
                process.ErrorDataReceived += (s, e) => { };
                process.BeginErrorReadLine();
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                {
                    return false;
                }

                // The archive's own properties, its Path among them, come before the line of
                // dashes; the entries follow it.
                var entries = new List<string>();
                var inEntries = false;
                foreach (var line in output.Split('\n'))
                {
                    var text = line.TrimEnd('\r');
                    if (text == "----------")
                    {
                        inEntries = true;
                    }
                    else if (inEntries && text.StartsWith("Path = "))
                    {
                        entries.Add(text.Substring("Path = ".Length));
                    }
                }

                contents = entries.ToArray();
                return true;
            }
        }
    }
}
