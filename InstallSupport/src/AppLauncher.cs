using SensorView;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

namespace InstallSupport
{
    /// <summary>
    /// Convenience class that wraps interactions with the setup tool.
    /// </summary>
    public static class AppLauncher
    {
        /// <summary>
        /// Starts the setup process with the given command line.
        /// </summary>
        /// <param name="commandLine">the command line to pass to the process.</param>
        /// <param name="exePath">path to sv-setup.exe</param>
        /// <param name="logAllOutput">whether to log stderr when successful</param>
        /// <param name="exitCode">exit code returned by sv-setup.exe</param>
        /// <returns>true if the process returns success (exit code 0)</returns>
        public static bool InvokeApp(string commandLine, string exePath, bool logAllOutput, out int exitCode)
        {
            string stdout;
            return InvokeApp(commandLine, exePath, logAllOutput, out stdout, out exitCode);
        }

        /// <summary>
        /// Starts the setup process with the given command line.
        /// </summary>
        /// <param name="commandLine">the command line to pass to the process.</param>
        /// <param name="exePath">path to sv-setup.exe</param>
        /// <param name="logAllOutput">whether to log stderr when successful</param>
        /// <param name="stdOut">stdout from the process</param>
        /// <param name="exitCode">exit code returned by sv-setup.exe</param>
        /// <returns>true if the process returns success (exit code 0)</returns>
        public static bool InvokeApp(string commandLine, string exePath, bool logAllOutput, out string stdOut, out int exitCode)
        {
            // The working directory defaults to the folder that holds the exe. A bare file name
            // resolves against the current directory.
            return InvokeApp(commandLine, exePath, logAllOutput, new FileInfo(exePath).Directory.FullName, out stdOut,
                out exitCode);
        }

        /// <summary>
        /// Starts the setup process with the given command line.
        /// </summary>
        /// <param name="commandLine">the command line to pass to the process.</param>
        /// <param name="exePath">path to sv-setup.exe</param>
        /// <param name="logAllOutput">whether to log stderr when successful</param>
        /// <param name="workingDirectory">the working directory to start in</param>
        /// <param name="exitCode">exit code returned by sv-setup.exe</param>
        /// <returns>true if the process returns success (exit code 0)</returns>
        public static bool InvokeApp(string commandLine, string exePath, bool logAllOutput, string workingDirectory, out int exitCode)
        {
            string stdout;
            return InvokeApp(commandLine, exePath, logAllOutput, workingDirectory, out stdout, out exitCode);
        }

        /// <summary>
        /// Starts the setup process with the given command line.
        /// </summary>
        /// <param name="commandLine">the command line to pass to the process.</param>
        /// <param name="exePath">path to sv-setup.exe</param>
        /// <param name="logAllOutput">whether to log stderr when successful</param>
        /// <param name="workingDirectory">the working directory to start in</param>
        /// <param name="stdOut">stdout from the process</param>
        /// <param name="exitCode">exit code returned by sv-setup.exe</param>
        /// <returns>true if the process returns success (exit code 0)</returns>
        public static bool InvokeApp(string commandLine, string exePath, bool logAllOutput, string workingDirectory, out string stdOut, out int exitCode)
        {
            stdOut = string.Empty;
            var output = new StringBuilder();
            var error = new StringBuilder();

            using (var p = new Process())
            {
                p.StartInfo.FileName = exePath;
                p.StartInfo.Arguments = commandLine;
                p.StartInfo.UseShellExecute = false;
                // Output is redirected, so the window that opens stays empty; the tool's messages
                // go only to the log and stdOut.
                p.StartInfo.CreateNoWindow = false;
                p.StartInfo.RedirectStandardError = true;
                p.StartInfo.RedirectStandardOutput = true;
                p.StartInfo.WorkingDirectory = workingDirectory;
                // At end of stream the handler receives null data, which AppendLine turns into one
                // extra trailing line break.
                p.OutputDataReceived += (s, e) => { output.AppendLine(e.Data); };
                p.ErrorDataReceived += (s, e) => { error.AppendLine(e.Data); };

                p.Start();
                // Both streams are read asynchronously, so the child cannot block on a full pipe
                // buffer while WaitForExit is pending.
                p.BeginErrorReadLine();
                p.BeginOutputReadLine();
                // The parameterless WaitForExit also waits for the async readers to reach end of
                // stream, so both buffers are complete when it returns.
                p.WaitForExit();

                // A failure always logs the command line and both streams, whatever logAllOutput
                // says.
                if (p.ExitCode != 0)
                {
                    Log.WriteLog(string.Format(@"""{0}"" failed with command line:  ""{1}"".  Exit code = {2}", exePath, commandLine, p.ExitCode.ToString()));
                    Log.WriteLog(string.Format("stdout = \"{0}\"", output.ToString()));
                    Log.WriteLog(string.Format("stderr = \"{0}\"", error.ToString()));
                }
                else if (logAllOutput)
                {
                    Log.WriteLog(string.Format(@"Results of ""{0}"" with command line:  ""{1}"".", exePath, commandLine));
                    Log.WriteLog(string.Format("stdout = {0}", output.ToString()));
                    // Stderr is logged on success only if the buffer is non-empty; after the
                    // end-of-stream line break it normally holds at least a newline.
                    if (!string.IsNullOrEmpty(error.ToString()))
                    {
                        Log.WriteLog(string.Format("stderr = {0}", error.ToString()));
                    }
                }

                stdOut = output.ToString();
                exitCode = p.ExitCode;
                // Only exit code 0 counts as success; the code is returned in any case for the
                // caller to interpret.
                return exitCode == 0;
            }
        }

        /// <summary>
        /// Run sv-setup to list the contents of the archive at archivePath.
        /// </summary>
        /// <param name="exePath">The path to sv-setup.exe</param>
        /// <param name="archivePath">The path to the archive</param>
        /// <param name="contents">The list of individual files contained within the archive</param>
        /// <returns>true on success, otherwise false.</returns>
        public static bool TryListArchiveContents(string exePath, string archivePath, out string[] contents)
        {
            return new SevenZWrapper(exePath).TryListArchiveContents(archivePath, out contents);
        }
    }
}
