using System;
using System.Collections.Generic;
using System.Linq;

namespace InstallSupport
{
    /// <summary>
    /// Wraps the interactions with the AppSetup command line tool, handling
    /// the calls to AppLauncher and maintaining an argument queue.
    /// </summary>
    public class AppSetupWrapper
    {
        private bool _logAllOutput;

        /// <summary>
        /// The path to the exe to use.
        /// </summary>
        public string ExePath { get; private set; }

        private List<string> Args { get; set; }

        /// <summary>
        /// The last exit code returned from the setup tool
        /// </summary>
        public SetupExitCodes ExitCode { get; private set; }

        /// <summary>
        /// A wrapper around the AppSetup command line tool.
        /// </summary>
        /// <param name="exePath">Path to the exe.</param>
        public AppSetupWrapper(string exePath)
        {
            // This constructor never sets ExitCode, so it keeps the enum default, which is Success
            // (0), until Run is called.
            _logAllOutput = false;
            ExePath = exePath;
            ResetArgs();
        }

        /// <summary>
        /// A wrapper around the AppSetup command line tool.
        /// </summary>
        /// <param name="exePath">Path to the exe.</param>
        /// <param name="logAllOutput">whether to log stderr for success cases.</param>
        public AppSetupWrapper(string exePath, bool logAllOutput)
        {
            _logAllOutput = logAllOutput;
            ExePath = exePath;
            ResetArgs();
            ExitCode = SetupExitCodes.Success;
        }

        protected void ResetArgs()
        {
            // Every queued batch starts with these two flags, so the tool never prompts and always
            // produces detailed output.
            Args = new List<string>() { "--non-interactive", "--verbose" };
        }

        /// <summary>
        /// Queue a request to install the app.
        /// </summary>
        public void QueueInstall()
        {
            Args.Add("--install");
        }

        /// <summary>
        /// Queue a request to install the service.
        /// </summary>
        public void QueueInstallService()
        {
            Args.Add("--install-service");
        }

        /// <summary>
        /// Queue a request to install the com kit.
        /// </summary>
        public void QueueInstallComKit()
        {
            Args.Add("--install-com-kit");
        }

        /// <summary>
        /// Queue a request to set the proxy configuration.
        /// </summary>
        /// <param name="uri">The uri to set.</param>
        public void QueueSetProxy(Uri uri)
        {
            // The uri is wrapped in quotes, so a value with spaces still reaches the tool as a
            // single argument.
            Args.Add(string.Format("--set-proxy=\"{0}\"", uri));
        }

        /// <summary>
        /// Queue a request to uninstall the app.
        /// </summary>
        public void QueueUninstall()
        {
            Args.Add("--uninstall");
        }

        /// <summary>
        /// Queue a request to uninstall the service.
        /// </summary>
        public void QueueUninstallService()
        {
            Args.Add("--uninstall-service");
        }

        /// <summary>
        /// Queues a request to switch to inactive.
        /// </summary>
        public void QueueSwitch()
        {
            Args.Add("--switch");
        }

        /// <summary>
        /// Queues a request to migrate the configuration from active running
        /// to the installer before an install operation.
        /// </summary>
        public void QueueMigrateFromActive()
        {
            Args.Add("--migrate-from-active");
        }

        /// <summary>
        /// Queues a request to migrate the configuration from the installer to
        /// active running before an update operation.
        /// </summary>
        public void QueueUpdateFromActive()
        {
            Args.Add("--update-from-active");
        }

        /// <summary>
        /// Executes the queued requests.
        /// </summary>
        /// <returns>True if the call succeeded, otherwise false.</returns>
        public bool Run()
        {
            int exitCode;
            try
            {
                // Queued arguments are joined with single spaces and not quoted; any argument that
                // contains spaces is split by the tool unless the caller quotes it.
                var success = AppLauncher.InvokeApp(string.Join(" ", Args.ToArray()), ExePath, _logAllOutput, out exitCode);
                // The raw process exit code is cast without range checks, so a code outside the
                // enum keeps its number, e.g. 5 becomes (SetupExitCodes)5.
                ExitCode = (SetupExitCodes)exitCode;

                return success;
            }
            finally
            {
                // The queue is reset even if launching throws, so a failed run never leaks its
                // requests into the next call.
                ResetArgs();
            }
        }

        /// <summary>
        /// Executes the requests with the provided args.
        /// </summary>
        /// <param name="args">As many string arguments as desired.  Each 
        /// argument is added as-is.</param>
        /// <returns>True if the call succeeds, otherwise false.</returns>
        public bool RunWith(params string[] args)
        {
            // Clear drops the default non-interactive and verbose flags as well, so RunWith sends
            // exactly the given arguments; Run then restores the defaults.
            Args.Clear();
            foreach (var a in args)
            {
                Args.Add(a);
            }
            return Run();
        }

        /// <summary>
        /// Query the active running configuration.
        /// </summary>
        /// <param name="configuration">The configuration found, if any.</param>
        /// <returns>true if the call succeeds, otherwise false.</returns>
        public bool TryGetConfiguration(out ActiveAppConfiguration configuration)
        {
            try
            {
                configuration = new ActiveAppConfiguration();
                // Any requests already queued are sent together with the configuration query, and
                // they are discarded afterwards.
                Args.Add("--configuration");

                string stdout;
                int exitCode;
                // ExitCode is not updated by this query; it still holds the result of the last
                // Run.
                if (!AppLauncher.InvokeApp(string.Join(" ", Args.ToArray()), ExePath, _logAllOutput, out stdout,
                    out exitCode))
                {
                    return false;
                }

                // Lines are split on Environment.NewLine, which matches how the launcher appends
                // each output line with AppendLine.
                var splitString = stdout.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
                foreach (var s in splitString)
                {
                    var pair = s.Split(new string[] { ": " }, 2, StringSplitOptions.None);
                    if (pair.Length > 1)
                    {
                        // NameValueCollection.Add appends rather than replaces, so a repeated key
                        // reads back as comma-joined values.
                        configuration.Add(pair[0], pair[1]);
                    }
                }

                return true;
            }
            finally
            {
                ResetArgs();
            }
        }

        /// <summary>
        /// The exit codes for the tool.
        /// </summary>
        public enum SetupExitCodes : int
        {
            /// <summary>
            /// No errors - success!
            /// </summary>
            Success = 0,
            /// <summary>
            /// Generic failure
            /// </summary>
            GenericError,
            /// <summary>
            /// Some plugin failed to stop.
            /// </summary>
            FailedToStopPlugins
        }
    }
}
