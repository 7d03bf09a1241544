/*
 * Holds the command-line switches, which the CommandLine library fills by matching each public
 * field's [Option] long name; every short name is null. String options default to empty and
 * boolean flags to false, so an omitted switch reads the same as an empty one. Nothing in the
 * class checks that action flags are mutually exclusive or that paths are supplied.
 * UninstallSiteNameValid, GetUsage and InstallerInformation are derived views over these fields.
 */
using System;
using CommandLine;
using CommandLine.Text;
using SensorView;
using SensorView.WebService;

namespace InstallSupport
{
    public sealed class Options
    {
        /// <summary>
        /// Takes a string value, unlike the boolean action flags below, and stays empty when the
        /// switch is absent.
        /// </summary>
        [Option(null, "set-proxy", HelpText = "Instructs tool to configure proxy.")]
        public string SetProxy = string.Empty;

        /// <summary>
        /// Not required, so callers must handle the empty default themselves.
        /// </summary>
        [Option(null, "install-path", Required = false,
            HelpText = "Path to installation (SyraVik) root.")]
        public string InstallPath = string.Empty;

        [Option(null, "icon-path", Required = false,
            HelpText = "Path to icons.")]
        public string IconPath = string.Empty;

        [Option(null, "desktop-path", Required = false,
            HelpText = "Path to desktop.")]
        public string DesktopPath = string.Empty;

        [Option(null, "start-path", Required = false,
            HelpText = "Path to start menu.")]
        public string StartPath = string.Empty;

        [Option(null, "installer-version", Required = false,
            HelpText = "Indicates current version of requesting installer.")]
        public string InstallerVersion = string.Empty;

        /// <summary>
        /// Empty unless supplied; no default filename is chosen here.
        /// </summary>
        [Option(null, "output-file", Required = false,
            HelpText = "Indicates filename to output zip archive to .")]
        public string OutputFile = string.Empty;

        [Option(null, "download-application", HelpText = "Instructs tool to download SensorView application.")]
        public bool DownloadApplication = false;

        [Option(null, "fix-icon", HelpText = "Instructs tool to refresh system icons.")]
        public bool FixIcons = false;

        [Option(null, "ping", HelpText = "Instructs tool to ping web service to validate connectivity.")]
        public bool Ping = false;

        [Option(null, "install-comkit", Required = false, HelpText = "Performs installation of comkit.")]
        public bool InstallComkit = false;

        [Option(null, "install-plugins", Required = false, HelpText = "Performs installation of plugins.")]
        public bool InstallPlugins = false;

        [Option(null, "uninstall-plugins", Required = false, HelpText = "Performs uninstallation of plugins.")]
        public bool UninstallPlugins = false;

        [Option(null, "uninstall-comkit", Required = false, HelpText = "Performs uninstallation of comkit.")]
        public bool UninstallComkit = false;

        [Option(null, "install", Required = false, HelpText = "Installs SensorView to IIS.")]
        public bool InstallSensorView = false;

        [Option(null, "uninstall", Required = false, HelpText = "Uninstalls SensorView.")]
        public bool UninstallSensorView = false;

        [Option(null, "uninstall-site-name", Required = false, HelpText = "Indicates current name of SensorView website.")]
        public string UninstallSiteName = string.Empty;

        [Option(null, "check-updates-available", Required = false, HelpText = "Checks if there are any SensorView updates availabe.")]
        public bool CheckUpdatesAvailable = false;

        /// <summary>
        /// Only records the request; printing usage is up to whoever reads this flag, for example
        /// through GetUsage.
        /// </summary>
        [Option(null, "help", Required = false, HelpText = "Print usage.")]
        public bool Help = false;

        [Option(null, "clean-install-directory", Required = false, 
			HelpText = "Checks that SensorView was completely uninstalled and removes any leftover files.")]
        public bool CleanInstallDirectory = false;

        /// <summary>
        /// False for both null and empty, so an empty site name counts as not given.
        /// </summary>
        public bool UninstallSiteNameValid
        {
            get
            {
                return !string.IsNullOrEmpty(UninstallSiteName);
            }
        }

        /// <summary>
        /// Builds help text from this instance's attributed fields, with a blank line after each
        /// option, and returns it through HelpText's conversion to string.
        /// </summary>
        public string GetUsage()
        {
            var help = new HelpText(new HeadingInfo("InstallRegistration"));
            help.AdditionalNewLineAfterOption = true;
            help.AddOptions(this);

            return help;
        }

        /// <summary>
        /// Parses InstallerVersion afresh on each read and wraps its name and version in a
        /// ProductInformation. With no --installer-version, it parses the empty string.
        /// </summary>
        public ProductInformation InstallerInformation
        {
            get
            {
                ProductNumber number = new ProductNumber(InstallerVersion);
                return new ProductInformation(number.Name, number.Version.ToString());
            }
        }
    }
}
