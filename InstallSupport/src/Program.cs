namespace InstallSupport
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Runtime.InteropServices;
    using System.Security.Principal;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Windows.Forms;

    using CommandLine;
    using SensorView;
    using SensorView.FileSystem;
    using SensorView.Utils;
    using SensorView.WebService;
    using SensorView.WebService.Json;
    using SensorView.Windows;

    using DirectoryInfo = System.IO.DirectoryInfo;
    using Environment = System.Environment;
    using FileInfo = System.IO.FileInfo;
    using Path = System.IO.Path;

    /// <summary>
    /// The main program for installation actions.
    /// </summary>
    internal class Program
    {
        /// <summary>
        /// The regular expression to match against a simple user response of yes or no.
        /// </summary>
        public static readonly Regex YesRegex = new Regex("^(Yes|True|On|Please|Sure)$", RegexOptions.Compiled | RegexOptions.IgnoreCase);

        /// <summary>
        /// The constant to show a question mark icon for a message box.
        /// </summary>
        private const int MB_QUESTION = 32;

        /// <summary>
        /// The constant to show the yes question user option for the message box.
        /// </summary>
        private const int MB_YESNO = 4;

        /// <summary>
        /// The constant for the answer "yes" on the question box.
        /// </summary>
        private const int MB_YES_ANSWER = 6;

        /// <summary>
        /// The constant to show only an OK button for the message box.
        /// </summary>
        private const int MB_OK = 0;

        /// <summary>
        /// The constant to show an information icon for a message box.
        /// </summary>
        private const int MB_ICON_INFO = 64;

        /// <summary>
        /// The message box that shows a cross, if there was an error.
        /// </summary>
        private const int MB_ICON_ERROR = 16;

        #region WindowsUI

        /// <summary>
        /// Shows a native Windows message box.
        /// </summary>
        /// <param name="HWND"> windows handle to procedure parameter </param>
        /// <param name="text">The text in the dialog.</param>
        /// <param name="caption">The caption in the dialog box.</param>
        /// <param name="type">The type of messagebox to show.</param>
        /// <returns>
        /// The dialog result.
        /// </returns>
        [DllImport("User32.dll")]
        private static extern int MessageBox(int HWND, string text, string caption, int type);

        #endregion

        #region File Permissions

        /// <summary>
        /// Describes the permissions for a file.
        /// </summary>
        public enum Permissions
        {
            /// <summary>
            /// Sets read access.
            /// </summary>
            GenericRead = unchecked((int)0x80000000),

            /// <summary>
            /// Sets write access.
            /// </summary>
            GenericWrite = 0x40000000,

            /// <summary>
            /// Sets full access.
            /// </summary>
            GenericAll = 0x10000000,

            /// <summary>
            /// Sets delete access.
            /// </summary>
            Delete = 0x00010000,

            /// <summary>
            /// Sets read control permissions.
            /// </summary>
            ReadControl = 0x00020000,
        }

        /// <summary>
        /// Disables file system redirection for the calling thread.
        /// </summary>
        /// <param name="oldValue">Receives the previous redirection state.</param>
        /// <returns>True if successful.</returns>
        [DllImport("Kernel32.dll")]
        private static extern bool Wow64DisableWow64FsRedirection([Out] IntPtr oldValue);

        /// <summary>
        /// Restores file system redirection for the calling thread.
        /// </summary>
        /// <param name="oldValue">The previous redirection state.</param>
        /// <returns>True if successful.</returns>
        [DllImport("Kernel32.dll")]
        private static extern bool Wow64RevertWow64FsRedirection([In] IntPtr oldValue);

        /// <summary>
        /// Determines whether the specified process is running under WOW64.
        /// </summary>
        /// <param name="hProcess">The handle of the process.</param>
        /// <param name="wow64Process">Receives true if the process runs under WOW64.</param>
        /// <returns>True if successful.</returns>
        [DllImport("Kernel32.dll")]
        public static extern bool IsWow64Process([In] IntPtr hProcess, out bool wow64Process);

        /// <summary>
        /// Changes permissions on a file stored in the 32-bit file system.
        /// </summary>
        /// <param name="path">The path of the file or directory to change permissions on.</param>
        /// <param name="permissions">One of the above constants.</param>
        [DllImport("InstallDllSupport.dll")]
        public static extern void SetFilePermissions([MarshalAs(UnmanagedType.LPWStr)] string path, uint permissions);
        #endregion

        /// <summary>
        /// Gets a boolean determining if the current user is an administrator.
        /// </summary>
        private static bool IsAdministrator
        {
            get
            {
                return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
            }
        }

        /// <summary>
        /// The main method and entry point
        /// </summary>
        /// <param name="args">The command line args to this process</param>
        /// <returns>The exit code, with 0 being no error</returns>
        private static int Main(string[] args)
        {
            Options options;
            ICommandLineParser parser;
            StringBuilder argsString;

            try
            {
                if (!IsAdministrator)
                {
                    throw new Exception("Application must be run as administrator, operation failed!");
                }

                options = new Options();
                parser = new CommandLineParser(new CommandLineParserSettings(Console.Error));

                if (!parser.ParseArguments(args, options))
                {
                    return 1;
                }

                if (options.Help)
                {
                    Console.WriteLine(options.GetUsage());
                }

                Log.InstallPath = string.Format("{0}\\SensorView\\Logs", options.InstallPath);

                ////Disable 100-continue response used by default by webclient for faster downloads
                ServicePointManager.Expect100Continue = false;

                if (options.SetProxy != string.Empty)
                {
                    SetProxySettings(options.SetProxy);
                }

                if (options.DownloadApplication && !DownloadApplication(options))
                {
                    return 1;
                }

                if (options.Ping && !PingWebService(options.InstallPath))
                {
                    return 1;
                }

                if (options.FixIcons)
                {
                    SetIcons(options.IconPath, options.DesktopPath, options.StartPath);
                }

                if (options.InstallSensorView && !InstallSensorView(options.InstallPath))
                {
                    return 1;
                }

                if (options.InstallComkit && !InstallComkit(GetInstalledSetupPath(options.InstallPath)))
                {
                    return 1;
                }

                if (options.InstallPlugins && !InstallPlugins(GetInstalledSetupPath(options.InstallPath)))
                {
                    return 1;
                }

                if (options.UninstallPlugins && !options.UninstallSensorView)
                {
                    UninstallPlugins(options.InstallPath);
                }

                if (options.UninstallComkit)
                {
                    UninstallComkit(options.InstallPath);
                }

                if (options.UninstallSensorView)
                {
                    UninstallSensorView(options.InstallPath, options.UninstallSiteName);
                }

                if (options.CheckUpdatesAvailable)
                {
                    return UpdateSv(options.InstallPath, options.InstallerInformation) ? 0 : 1;
                }

                if (options.CleanInstallDirectory)
                {
                    CleanRecursively(options.InstallPath);
                }
            }
            catch (Exception e)
            {
                argsString = new StringBuilder();

                foreach (string s in args)
                {
                    Uri argUri;
                    argsString.AppendFormat("{0} ", Uri.TryCreate(s, UriKind.Absolute, out argUri) && !string.IsNullOrEmpty(argUri.UserInfo) ? "****" : s);
                }

                Log.WriteLog(string.Format("Encountered error processing command line:  {0}.  Error = {1}", argsString.ToString(), e.ToString()));
                return 1;
            }


            return 0;
        }

        /// <summary>
        /// Prepares the local proxy values for installation to use.
        /// </summary>
        /// <param name="proxyString">The URI of the proxy server.</param>
        private static void SetProxySettings(string proxyString)
        {
            try
            {
                System.UriBuilder builder = new System.UriBuilder(proxyString);
                ProxyConfig.Hostname = builder.Host;
                ProxyConfig.Port = builder.Port.ToString();
                ProxyConfig.Username = Uri.UnescapeDataString(builder.UserName);
                ProxyConfig.Pass = Uri.UnescapeDataString(builder.Password);
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("Failed to configure proxy!  Error = {0}", e));
            }
        }

        /// <summary>
        /// Downloads the current SensorView application as a 7zip archive.
        /// </summary>
        /// <param name="options"> download options</param>
        /// <returns>True if successful.</returns>
        private static bool DownloadApplication(Options options)
        {
            string frameworkVersion = RegistryHelper.GetMaxInstalledFrameworkVersion();

            Program.ValidateArgs(options.OutputFile, frameworkVersion);

            try
            {
                byte[] image;
                WebServiceCaller caller = new WebServiceCaller();

                if (!Settings.UseOfflineDistribution)
                {
                    Log.WriteLog("Downloading from " + SSI.Channel + " channel");

                    if (SensorView.Windows.WindowsVersionHelper.SystemVersion <= SensorView.Windows.WindowsVersionHelper.WindowsXp)
                    {
                        Log.WriteLog("Windows Xp detected. Installing the latest supported version");
                    }
                    else if (string.IsNullOrEmpty(Settings.UpdateRevision))
                    {
                        Log.WriteLog("User requested to install latest available version of SensorView");
                    }
                    else
                    {
                        Log.WriteLog(string.Format("User requested to install version {0} of SensorView", Settings.UpdateRevision));
                    }

                    caller.GetSensorView(SSI.Channel, options.InstallerInformation, Settings.UpdateRevision, string.Empty);
                    caller.RequestCompleted.WaitOne();
                    if (!caller.ProgressExtensionLoaded)
                    {
                        Log.WriteLog("ProgressExtension did not appear to load properly");
                    }

                    if (caller.RequestError != null)
                    {
                        throw caller.RequestError;
                    }

                    image = (byte[])caller.RequestResult;
                }
                else
                {
                    if (!File.Exists(Settings.PathToUpdate))
                    {
                        throw new Exception(string.Format("Offline install path set, no file exists at {0}", Settings.PathToUpdate));
                    }

                    Log.WriteLog(string.Format("Using offline distribution for install at {0}", Settings.PathToUpdate));
                    image = File.ReadAllBytes(Settings.PathToUpdate);
                }

                if (image == null || image.Length == 0)
                {
                    if (image == null)
                    {
                        Log.WriteLog("Error, binary image retrieved null");
                    }
                    else
                    {
                        Log.WriteLog("Error, binary image retrieved 0 length");
                    }

                    Log.WriteLog(string.Format("Attempted to download:  {0}, {1}, {2}", SSI.Channel, options.InstallerVersion, frameworkVersion));
                    throw new Exception("Application archive is either null or empty");
                }

                using (FileStream fileStream = new FileStream(options.OutputFile, FileMode.CreateNew))
                {
                    BinaryWriter writer = new BinaryWriter(fileStream);
                    writer.Write(image, 0, image.Length);
                    writer.Flush();
                    writer.Close();
                    fileStream.Close();
                }

                Log.WriteLog("Successfully downloaded application archive");
                return true;
            }
            catch (Exception exception)
            {
                Log.WriteLog("Error while retrieving application files, error = " + exception.Message);
                return false;
            }
        }

        /// <summary>
        /// Sets the correct icons for the desktop and start start menu.
        /// </summary>
        /// <param name="iconPath">The local path of the environment.</param>
        /// <param name="desktopPath">The desktop path of the environment.</param>
        /// <param name="startPath">The start path of the environment.</param>
        /// <returns>True if successful.</returns>
        private static bool SetIcons(string iconPath, string desktopPath, string startPath)
        {
            Program.ValidateArgs(iconPath, desktopPath, startPath);
            bool success = false;

            try
            {
                string shortcutXml = "[Internet Shortcut]\r\nURL=http://localhost/SensorView\r\nIconIndex=0\r\nIconFile=" + iconPath;
                File.WriteAllText(desktopPath, shortcutXml);
                File.WriteAllText(startPath, shortcutXml);
                Log.WriteLog("Successfully set shortcut icons");
                success = true;
            }
            catch (Exception exception)
            {
                Log.WriteLog("Could not set shortcut icons, error = " + exception.Message);
            }

            return success;
        }

        /// <summary>
        /// Determines if web service is currently connection-less.
        /// </summary>
        /// <param name="installRoot">Desired install location where web base config file resides.</param>
        /// <returns>True if it pings and responds.</returns>
        public static bool PingWebService(string installRoot)
        {
            if (!string.IsNullOrEmpty(installRoot))
            {
                if (ActiveInstallationExists(installRoot) || Directory.Exists(CombinePaths(
                    installRoot,
                    "SensorView",
                    "WebUI")))
                {
                    SetupConfig(installRoot);
                }
            }

            return Settings.UseOfflineDistribution || SSI.Instance.Ping();
        }

        /// <summary>
        /// Determines if an Active.txt file exists at the root of the App directory with a
        /// respective build name as its contents.
        /// </summary>
        /// <param name="installRoot">The current root directory with the installation.</param>
        /// <returns>True if so.</returns>
        private static bool ActiveInstallationExists(string installRoot)
        {
            List<PathString> checkFiles = new List<PathString>()
            {
                PathString.Combine(installRoot, "SensorView", "App", "Active.txt"),
                PathString.Combine(installRoot, "SensorView", "App", "Active", "setup.exe"),
            };

            return checkFiles.TrueForAll(f => f.Exists);
        }

        /// <summary>
        /// Retrieves whether the commissioning component is installed.
        /// </summary>
        /// <param name="installRoot">The root local path location of the installation.</param>
        /// <returns>True if the component is installed on the machine.</returns>
        public static bool IsCommissioningInstalled(string installRoot)
        {
            return Directory.Exists(CombinePaths(installRoot, "Commissioning"));
        }

        /// <summary>
        /// Retrieves whether the plugins service is installed.
        /// </summary>
        /// <returns>True if the component is installed on the machine.</returns>
        public static bool IsPluginsInstalled()
        {
            try
            {
                new System.ServiceProcess.ServiceController("nLight Plugin Host Service", Environment.MachineName);
                return true;
            }
            catch (InvalidOperationException)
            {
                return false;
            }
        }

        /// <summary>
        /// Validates correctness of input argument.
        /// </summary>
        /// <param name="args">String array of arguments available during call.</param>
        public static void ValidateArgs(params string[] args)
        {
            foreach (string item in args)
            {
                if (string.IsNullOrEmpty(item))
                {
                    throw new ArgumentException("Missing required argument in command line, operation failed!");
                }
            }
        }

        /// <summary>
        /// Provides the execution environment with the setup file.
        /// </summary>
        /// <param name="installRoot">The install root.</param>
        /// <returns>Installer File.</returns>
        private static string FindSetupPath(string installRoot)
        {
            return Path.Combine(FindSetupDir(installRoot), "setup.exe");
        }

        /// <summary>
        /// Find an executable setup file under App directory.
        /// </summary>
        /// <param name="installRoot">The install root.</param>
        /// <returns>The path.</returns>
        private static string FindSetupDir(string installRoot)
        {
            string appRoot = CombinePaths(installRoot, "SensorView", "App");

            if (!Directory.Exists(appRoot))
            {
                throw new Exception("App directory is missing, operation failed!");
            }

            string[] dirs = Directory.GetDirectories(appRoot);

            if (dirs.Length != 1)
            {
                throw new Exception("Unexpected number of SensorView installs exist in App");
            }

            return dirs[0];
        }

        /// <summary>
        /// Gets the installed setup dir.
        /// </summary>
        /// <param name="installRoot">The install root.</param>
        /// <returns>The path.</returns>
        private static string GetInstalledSetupDir(string installRoot)
        {
            // get name of directory containing setup file
            string activeTxt = CombinePaths(installRoot, "SensorView", "App", "Active.txt");

            if (!File.Exists(activeTxt))
            {
                throw new Exception("File Active.txt is missing from App directory!  Failed to locate active install dir");
            }

            return File.ReadAllText(activeTxt);
        }

        /// <summary>
        /// Gets the installed setup path.
        /// </summary>
        /// <param name="installRoot">The install root.</param>
        /// <returns>Path.</returns>
        private static string GetInstalledSetupPath(string installRoot)
        {
            string setupPath = CombinePaths(installRoot, "SensorView", "App", GetInstalledSetupDir(installRoot), "setup.exe");

            if (!File.Exists(setupPath))
            {
                throw new Exception("File setup.exe is missing from active directory!  Failed to manage component");
            }

            return setupPath;
        }

        /// <summary>
        /// Gets the version number from the setup path.
        /// </summary>
        /// <param name="setupPath"> setup path</param>
        /// <returns> the version</returns>
        private static string GetVersionFromSetup(string setupPath)
        {
            FileInfo setup = new FileInfo(setupPath);
            return setup.Directory.Name;
        }

        /// <summary>
        /// Launch's the setup.exe installer and installs the COMkit.
        /// </summary>
        /// <param name="setupPath">Path to setup file.</param>
        /// <returns>True if successful.</returns>
        public static bool InstallComkit(string setupPath)
        {
            Program.ValidateArgs(setupPath);

            AppSetupWrapper wrapper = new AppSetupWrapper(setupPath);
            wrapper.QueueInstallComKit();
            bool success = wrapper.Run();

            if (success)
            {
                Log.WriteLog(string.Format("Comkit successfully installed from {0}", GetVersionFromSetup(setupPath)));
            }

            return success;
        }

        /// <summary>
        /// Uninstalls the current COMkit, no longer applicable as this is now included in SensorView
        /// </summary>
        /// <param name="installRoot">Path to setup file.</param>
        /// <returns>True if successful.</returns>
        public static bool UninstallComkit(string installRoot)
        {
            Program.ValidateArgs(installRoot);
            Log.WriteLog("Comkit successfully uninstalled");
            return true;
        }

        /// <summary>
        /// Installs the plugin service if it is not already installed.
        /// </summary>
        /// <param name="setupPath">The local environment path of the installation to run.</param>
        /// <returns>True if successful.</returns>
        public static bool InstallPlugins(string setupPath)
        {
            Program.ValidateArgs(setupPath);

            AppSetupWrapper wrapper = new AppSetupWrapper(setupPath);
            wrapper.QueueInstallService();
            bool success = wrapper.Run();

            if (success)
            {
                Log.WriteLog(string.Format("Plugins successfully installed from {0}", GetVersionFromSetup(setupPath)));
            }

            return success;
        }

        /// <summary>
        /// Uninstalls the plugin service if it is currently installed.
        /// </summary>
        /// <param name="installRoot">The local path environment of the installation.</param>
        public static void UninstallPlugins(string installRoot)
        {
            Program.ValidateArgs(installRoot);

            if (LegacySvConfig.IsLegacyInstall(installRoot))
            {
                int exitCode;
                AppLauncher.InvokeApp(
                    string.Empty,
                    CombinePaths(installRoot, "Plugins", "uninstall.bat"),
                    false,
                    out exitCode);
                Directory.Delete(CombinePaths(installRoot, "Plugins"), true);
            }
            else
            {
                AppSetupWrapper wrapper = new AppSetupWrapper(GetInstalledSetupPath(installRoot));
                wrapper.QueueUninstallService();
                if (!wrapper.Run())
                    throw new Exception("Failed to uninstall plugins!");
            }

            Log.WriteLog("Plugins successfully uninstalled");
        }

        /// <summary>
        /// Runs the setup.exe from the 7Zip SFX.
        /// </summary>
        /// <param name="installRoot">Path to setup file.</param>
        /// <returns>True if successful.</returns>
        public static bool InstallSensorView(string installRoot)
        {
            Program.ValidateArgs(installRoot);
            SetInstallPermissions(installRoot);
            Log.WriteLog(string.Format("Installing SensorView to \"{0}\"", installRoot));

            AppSetupWrapper wrapper = new AppSetupWrapper(FindSetupPath(installRoot));
            wrapper.QueueInstall();
            if (ProxyConfig.UseProxy)
            {
                UriBuilder builder = new System.UriBuilder("http", ProxyConfig.Hostname, int.Parse(ProxyConfig.Port));
                builder.UserName = Uri.EscapeDataString(ProxyConfig.Username);
                builder.Password = Uri.EscapeDataString(ProxyConfig.Pass);
                wrapper.QueueSetProxy(builder.Uri);
            }

            bool success = wrapper.Run();

            if (success)
            {
                Log.WriteLog(string.Format("SensorView successfully installed from {0}", GetInstalledSetupDir(installRoot)));
            }

            RegisterAspNetWithIIS();

            return success;
        }

        /// <summary>
        /// Registers if necessary.
        /// </summary>
        public static void RegisterAspNetWithIIS()
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo()
            {
                FileName = string.Format(
                    "{0}\\Microsoft.NET\\Framework\\v4.0.30319\\aspnet_regiis.exe",
                    Environment.GetEnvironmentVariable("windir")),
                Arguments = "-i",
                WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden,
            });
        }

        /// <summary>
        /// Ensures the installation directory has the appropriate WOW64 permissions.
        /// </summary>
        /// <param name="installRoot">The root location of the installation.</param>
        private static void SetInstallPermissions(string installRoot)
        {
            const uint Permissions =
                (uint)Program.Permissions.GenericAll | (uint)Program.Permissions.ReadControl | (uint)Program.Permissions.Delete;
            SetFilePermissions(CombinePaths(installRoot, "SensorView"), Permissions);
            SetFilePermissions(installRoot, Permissions);

            string windir = System.Environment.GetEnvironmentVariable("windir");
            if (!string.IsNullOrEmpty(windir))
            {
                SetFilePermissions(CombinePaths(windir, "Temp"), Permissions);
            }
            else
            {
                Log.WriteLog("Environment variable \"windir\" is null!  Unable to set permissions in Windows\\Temp");
            }
        }

        /// <summary>
        /// Combines an amount paths and returns as one string.
        /// </summary>
        /// <param name="paths">Strings to concatenate.</param>
        /// <returns>Concatenated string.</returns>
        private static string CombinePaths(params string[] paths)
        {
            string path = string.Empty;

            foreach (string s in paths)
            {
                path = Path.Combine(path, s);
            }

            return path;
        }

        /// <summary>
        /// Uses the InstallManagerBackend to uninstall SensorView.
        /// </summary>
        /// <param name="installRoot">The install directory of SensorView.</param>
        /// <param name="uninstallSiteName">The name of the website to remove, to keep from removing both building management's and ours.</param>
        public static void UninstallSensorView(string installRoot, string uninstallSiteName)
        {
            Program.ValidateArgs(installRoot, uninstallSiteName);

            if (LegacySvConfig.IsLegacyInstall(installRoot))
            {
                string launchParameters = string.Format(
                    "UnInstall \"{0}\" {1}",
                    uninstallSiteName,
                    CombinePaths(installRoot, "SensorView", "Logs", "Install.log"));

                int exitCode;
                AppLauncher.InvokeApp(
                    launchParameters,
                    CombinePaths(installRoot, "SensorView", "bin", "IISConfg.exe"),
                    true,
                    out exitCode);
            }
            else
            {
                AppSetupWrapper wrapper = new AppSetupWrapper(GetInstalledSetupPath(installRoot));
                wrapper.QueueUninstall();

                if (!wrapper.Run())
                    throw new Exception("Failed to uninstall SensorView");
            }

            Log.WriteLog("SensorView successfully uninstalled");
        }

        /// <summary>
        /// Gets the build name of the revision which should be installed.
        /// </summary>
        /// <param name="installRoot">Install path to verify proxy settings.</param>
        /// <param name="auth">Authentication token even if not logged in.</param>
        /// <param name="installerInformation">Information about the installed environment.</param>
        /// <returns>The build name of the SensorView update to run.</returns>
        private static string GetBuildName(string installRoot, string auth, ProductInformation installerInformation)
        {
            if (Settings.UseOfflineDistribution)
            {
                Log.WriteLog(string.Format("Attempting to use offline distribution at \"{0}\"", Settings.PathToUpdate));
                if (!ValidateArchiveContents(installRoot, Settings.PathToUpdate))
                {
                    throw new Exception(string.Format("Offline archive at path \"{0}\" is invalid", Settings.PathToUpdate));
                }

                return GetBuildNameFromArchive(installRoot, Settings.PathToUpdate);
            }

            return GetBuildNameFromWebService(installerInformation, installRoot);
        }

        /// <summary>
        /// This method will send a request to the installation webservice to gather the latest SV version.
        /// </summary>
        /// <param name="installerInformation"> Information about this SensorView installation</param>
        /// <param name="installRoot">Install path to verify proxy settings.</param>
        /// <returns>THe most recent SensorView version we can install given circumstances.</returns>
        private static string GetBuildNameFromWebService(ProductInformation installerInformation, string installRoot)
        {
            try
            {
                UpdateRequestMessage request = UpdateRequestMessage.GetSensorViewUpdateRevisionsMessage(
                    GetInstalledSetupDir(installRoot),
                    installerInformation,
                    Settings.UpdateRevision);
                SensorViewUpdateRevisionsResponse response = SensorViewUpdateRevisionsResponse.Deserialize(
                    SSI.Instance.GetSensorViewUpdateRevisions(
                        SSI.Channel,
                        JsonHelper.Serialize<UpdateRequestMessage>(request)));

                if (!string.IsNullOrEmpty(response.Message))
                {
                    System.Windows.Forms.MessageBox.Show(
                        response.Message,
                        "SensorView Installer",
                        System.Windows.Forms.MessageBoxButtons.OK,
                        System.Windows.Forms.MessageBoxIcon.Warning);

                    Log.WriteLog(response.Message);
                }

                string currentVersion = GetInstalledSetupDir(installRoot);

                if (!string.Equals(response.LatestCompatible, response.LatestAvailable, StringComparison.InvariantCultureIgnoreCase)
                    && string.Equals(currentVersion, response.LatestCompatible, StringComparison.InvariantCultureIgnoreCase))
                {
                    return string.Empty;
                }

                return response.LatestCompatible;
            }
            catch (Exception e)
            {
                Log.WriteLog(string.Format("Unable to parse response from webservice: {0}", e.Message));
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the update weather online or offline.
        /// </summary>
        /// <param name="installerInfo">Information about the installation.</param>
        /// <param name="auth"> The authentication information with which to call the update webservice.</param>
        /// <returns>The byte array containing the update.</returns>
        private static byte[] GetUpdate(ProductInformation installerInfo, string auth)
        {
            if (Settings.UseOfflineDistribution)
            {
                return File.ReadAllBytes(Settings.PathToUpdate);
            }

            UpdateRequestMessage updateRequest = UpdateRequestMessage.GetProductRev3Message(
                new ProductInformation("SensorView"),
                installerInfo,
                auth,
                Settings.UpdateRevision);
            return SSI.Instance.GetProductRev3(SSI.Channel, JsonHelper.Serialize<UpdateRequestMessage>(updateRequest));
        }

        /// <summary>
        /// Checks with InstallManagerBackend to determine if a newer version of SensorView exists and updates if requested.
        /// </summary>
        /// <param name="installRoot">The install path of SensorView.</param>
        /// <param name="installerInformation">Information regarding the installation.</param>
        /// <returns>True if successful.</returns>
        public static bool UpdateSv(string installRoot, ProductInformation installerInformation)
        {
            Log.WriteLog("Checking for SensorView updates");
            Program.ValidateArgs(installRoot);

            ActiveAppConfiguration activeConfig = SetupConfig(installRoot);

            if (!string.IsNullOrEmpty(Settings.UpdateRevision))
            {
                Log.WriteLog(string.Format("User overrode update to revision {0}", Settings.UpdateRevision));
            }

            string buildName = GetBuildName(installRoot, activeConfig.Registration, installerInformation);

            Log.WriteLog(string.Format("Build name of revision is {0}", buildName));

            if (!ShouldRunUpdate(installRoot, buildName, Settings.UpdateRevision != null))
            {
                Log.WriteLog(string.Format("User declined to update to SensorView {0}", buildName));
                return false;
            }

            Log.WriteLog(string.Format("User elected to update to SensorView revision {0}", buildName));

            // download 7z update archive from server
            byte[] image = GetUpdate(installerInformation, activeConfig.Registration);

            if (image == null || image.Length == 0)
            {
                Log.WriteLog("Image downloaded for update is invalid, update failed");
                Program.MessageBox(0, @"SensorView was unable to download the new version, update failed!  Please try again.", "Error", MB_ICON_ERROR);
                return false;
            }

            // write it to a temp package to extract
            using (TempFile file = new TempFile())
            {
                File.WriteAllBytes(file.Path, image);

                if (!ValidateArchiveContents(installRoot, file.Path))
                {
                    throw new Exception("Failed to validate retrieved archive contents!  Update Failed!");
                }

                string retrievedBuildName = GetBuildNameFromArchive(installRoot, file.Path);

                if (!string.Equals(retrievedBuildName, buildName, StringComparison.InvariantCultureIgnoreCase))
                {
                    throw new Exception(
                        string.Format(
                            "Archive build name does not match expected build name, update failed!\r\nExpected={0}, Actual={1}",
                            buildName,
                            retrievedBuildName));
                }

                if (!UnzipUpdate(installRoot, file.Path))
                {
                    Program.MessageBox(0, @"Failed to extract SenosrView update from archive.  Update failed!", "Error", Program.MB_ICON_ERROR);
                    return false;
                }
            }

            // update the current installation
            Log.WriteLog(string.Format("Attempting to finialize update with setup at \"{0}\"", CombinePaths(installRoot, "SensorView", "App", buildName, "setup.exe")));
            RegisterAspNetWithIIS();
            AppSetupWrapper wrapper = new AppSetupWrapper(CombinePaths(
                installRoot,
                "SensorView",
                "App",
                buildName,
                "setup.exe"), true);
            wrapper.QueueUpdateFromActive();

            if (!wrapper.Run())
            {
                UpdateFailed(wrapper, CombinePaths(installRoot, "SensorView", "App", buildName));
            }

            return true;
        }

        /// <summary>
        /// Sets the message user interface for a failed update on a SensorView target.
        /// </summary>
        /// <param name="setup"> install wrapper command line update </param>
        /// <param name="pathToUpdateRoot"> patch path root</param>
        private static void UpdateFailed(AppSetupWrapper setup, string pathToUpdateRoot)
        {
            switch (setup.ExitCode)
            {
                case AppSetupWrapper.SetupExitCodes.GenericError:
                    Program.MessageBox(0, @"Failed to update SensorView, please try again later or contact Technical Support for assistance.", "Error", Program.MB_ICON_ERROR);
                    break;
                case AppSetupWrapper.SetupExitCodes.FailedToStopPlugins:
                    Program.MessageBox(0, @"Failed to update SensorView, unable to stop Plugins.  Please try again later or contact Technical Support for assistance.", "Error", Program.MB_ICON_ERROR);
                    break;
            }

            Directory.Delete(pathToUpdateRoot, true);
            throw new Exception("Failed to update SensorView!");
        }

        /// <summary>
        /// Checks to see if the build in the archive is already installed.
        /// </summary>
        /// <param name="latestBuildName">The build name of the installation package archive.</param>
        /// <param name="installPath">The local installation path of the environment.</param>
        /// <returns>True if so, but false if the package is a new version.</returns>
        private static bool IsDistributionAnUpdate(string latestBuildName, string installPath)
        {
            if (LegacySvConfig.IsLegacyInstall(installPath))
            {
                return true;
            }

            bool alreadyInstalled = false;

            foreach (string directory in Directory.GetDirectories(CombinePaths(installPath, "SensorView", "App")))
            {
                DirectoryInfo buildDir = new DirectoryInfo(directory);

                if (buildDir.Name == latestBuildName)
                {
                    Log.WriteLog(string.Format("Version {0} is already installed", buildDir.Name));
                    alreadyInstalled = true;
                }
            }

            return !alreadyInstalled;
        }

        /// <summary>
        /// Shows the user interface to display whether an update is available.
        /// </summary>
        /// <param name="installRoot">The installation directory of SensorView.</param>
        /// <param name="latestBuildName">The build name of the update SensorView has.</param>
        /// <param name="requestedSpecific">Boolean indicating whether or not they maually requested to install a specific version.</param>
        /// <returns>True if so, but false if there is no SensorView update.</returns>
        private static bool ShouldRunUpdate(string installRoot, string latestBuildName, bool requestedSpecific)
        {
            if (string.IsNullOrEmpty(latestBuildName))
            {
                return false;   // latestBuildName will always have a value unless we caught an exception.
            }

            // prompt to overwrite if an install already exists
            if (Directory.Exists(CombinePaths(installRoot, "SensorView", "App", latestBuildName)))
            {
                if (Program.MessageBox(0, string.Format("SensorView {0} is already downloaded, would you like to overwrite it and reapply the update?", latestBuildName), "Overwrite Update?", MB_YESNO) != MB_YES_ANSWER)
                {
                    //// don't proceed
                    return false;
                }
            }

            if (!requestedSpecific && !IsDistributionAnUpdate(latestBuildName, installRoot))
            {
                return false;
            }

            return PromptToUpdate(installRoot, latestBuildName);
        }

        /// <summary>
        /// Prompts the user yes or no for if the update is to occur.
        /// </summary>
        /// <param name="installRoot">The current SensorView installation location.</param>
        /// <param name="latestBuildName">The build name of the latest SensorView revision.</param>
        /// <returns>True if yes, but false if the user declines.</returns>
        private static bool PromptToUpdate(string installRoot, string latestBuildName)
        {
            string dialogMessage = string.Format("A new version of SensorView is available, {0}, would you like to upgrade to it?", latestBuildName);

            if (!LegacySvConfig.IsLegacyInstall(installRoot))
            {
                NumericVersion version = NumericVersion.Parse(FileVersionInfo.GetVersionInfo(CombinePaths(installRoot, "SensorView", "App", "Active", "WebUI", "bin", "SensorView.dll")).FileVersion);

                if (version < NumericVersion.Parse("7.8"))
                {
                    return Program.MessageBox(0, string.Format("Upgrading SensorView to {0} may cause ADC devices to become incompatible and require firmware upgrades.\r\nAre you sure you want to upgrade to SensorView {0}?", latestBuildName), "Upgrade SensorView?", MB_QUESTION | MB_YESNO) == MB_YES_ANSWER;
                }

                return Program.MessageBox(0, dialogMessage, "Upgrade SensorView?", MB_QUESTION | MB_YESNO) == MB_YES_ANSWER;
            }

            try
            {
                NumericVersion version = NumericVersion.Parse(FileVersionInfo.GetVersionInfo(CombinePaths(installRoot, "SensorView", "WebUI", "bin", "SensorView.dll")).FileVersion);

                if (version > NumericVersion.Parse("6.12"))
                {
                    return Program.MessageBox(0, dialogMessage, "Upgrade SensorView?", MB_QUESTION | MB_YESNO) == MB_YES_ANSWER;
                }
            }
            catch (Exception)
            {
                Log.WriteLog("Failed to retrieve version number of legacy SensorView core, assuming it may contain incompatible firmware...");
            }

            return Program.MessageBox(0, string.Format("Upgrading SensorView to {0} may cause many of your devices to become incompatible and require significant firmware upgrades.\r\nAre you sure you want to upgrade to SensorView {0}?", latestBuildName), "Upgrade SensorView?", MB_QUESTION | MB_YESNO) == MB_YES_ANSWER;
        }

        /// <summary>
        /// Sets our registration and channel to the one provided in configuration.
        /// </summary>
        /// <param name="installRoot">Installation root path.</param>
        /// <returns>Current configuration.</returns>
        private static ActiveAppConfiguration SetupConfig(string installRoot)
        {
            ActiveAppConfiguration config;

            if (LegacySvConfig.IsLegacyInstall(installRoot))
            {
                LegacySvConfig.GetSvConfig(installRoot, out config);
            }
            else
            {
                GetSvConfig(installRoot, out config);
            }

            SSI ssiProxy = SSI.Instance;

            if (config.Channel != string.Empty)
            {
                SSI.Channel = config.Channel;
            }

            Log.WriteLog(string.Format("Setting channel to {0}", SSI.Channel));

            if (config.Proxy != string.Empty)
            {
                System.UriBuilder builder = new System.UriBuilder(config.Proxy);
                ssiProxy.SetProxy(new WebProxy(builder.Uri, false, null, new NetworkCredential(Uri.UnescapeDataString(builder.UserName), Uri.UnescapeDataString(builder.Password))));
                Log.WriteLog(string.Format("Using SensorView proxy to:  {0}:{1}", builder.Host, builder.Port));
            }
            else
            {
                ssiProxy.SetProxy(null);
                Log.WriteLog("proxy configuration omitted");
            }

            ServicePointManager.Expect100Continue = false;
            return config;
        }

        /// <summary>
        /// Retrieves the path to 7zip Sfx to use within the process.
        /// </summary>
        /// <param name="installRoot">The root path of the installation.</param>
        /// <returns>The path string.</returns>
        private static string Get7zPath(string installRoot)
        {
            string path;

            if (File.Exists(CombinePaths(installRoot, "SensorView", "bin", "7za.exe")))
            {
                path = CombinePaths(installRoot, "SensorView", "bin", "7za.exe");
            }
            else
            {
                path = CombinePaths(installRoot, "SensorView", "bin", "7z.exe");
            }

            Log.WriteLog(string.Format("7z is at {0}", path));
            return path;
        }

        /// <summary>
        /// Gets the name of the directory containing our app's contents within the archive
        /// to represent the current build version name.
        /// </summary>
        /// <param name="installRoot">The installation location of SensorView.</param>
        /// <param name="archivePath">Path to the update archive.</param>
        /// <returns>The first relative path within the archive.</returns>
        private static string GetBuildNameFromArchive(string installRoot, string archivePath)
        {
            IEnumerable<string> contents = GetFileListFromArchive(installRoot, archivePath);

            foreach (string item in contents)
            {
                PathString path = item;

                if (path.Parent.DirectoryInfo.Name == "App")
                {
                    return path.DirectoryInfo.Name;
                }
            }

            throw new ArchiveException(string.Format("Archive does not contain build name: {0}", archivePath));
        }

        /// <summary>
        /// Gets files in the 7zip archive.
        /// </summary>
        /// <param name="installRoot">The root location of the installation.</param>
        /// <param name="archivePath">Path to the update archive.</param>
        /// <returns>The first relative path within the archive.</returns>
        private static bool ValidateArchiveContents(string installRoot, string archivePath)
        {
            try
            {
                IEnumerable<string> contents = GetFileListFromArchive(installRoot, archivePath);

                foreach (string item in contents)
                {
                    PathString path = item;

                    // we assume an archive name with the format /App/Build Name/setup.exe
                    if (path.Parent.Parent.DirectoryInfo.Name == "App" && path.FileInfo.Name == "setup.exe")
                    {
                        return true;
                    }
                }
            }
            catch (FileNotFoundException fnfe)
            {
                System.Windows.Forms.MessageBox.Show(fnfe.Message, "SensorView Installer", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            catch (ArgumentException ae)
            {
                System.Windows.Forms.MessageBox.Show(ae.Message, "SensorView Installer", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            return false;
        }

        /// <summary>
        /// Gets the content listing within a 7z archive.
        /// </summary>
        /// <param name="installRoot">The root location of the installation.</param>
        /// <param name="archivePath">Path to the update archive.</param>
        /// <returns>An enumerable containing all relative paths within the archive.</returns>
        private static IEnumerable<string> GetFileListFromArchive(string installRoot, string archivePath)
        {
            if (!File.Exists(archivePath))
            {
                throw new FileNotFoundException(string.Format("Unable to find archive at: {0}", archivePath));
            }

            string[] listing;

            if (!AppLauncher.TryListArchiveContents(Get7zPath(installRoot), archivePath, out listing))
            {
                throw new ArgumentException(string.Format("Invalid archive at: {0}", archivePath));
            }

            return listing;
        }

        /// <summary>
        /// Unzip the specified archive to an explicit installation directory.
        /// </summary>
        /// <param name="installRoot">The installation root of SensorView.</param>
        /// <param name="archivePath">Path to the update archive.</param>
        /// <returns>True if successful.</returns>
        private static bool UnzipUpdate(string installRoot, string archivePath)
        {
            string stdout;
            int exitCode;
            bool result = AppLauncher.InvokeApp(string.Format("-o\"{0}\" -aos -y x \"{1}\"", CombinePaths(installRoot, "SensorView"), archivePath), Get7zPath(installRoot), false, installRoot, out stdout, out exitCode);

            if (result)
            {
                Log.WriteLog("Successfully extracted SensorView Update");
                return true;
            }

            Log.WriteLog(string.Format("Failed to extract archive!  StdOut = {0}", stdout));
            return false;
        }

        /// <summary>
        /// Gets the registration and channel of the app in its configuration.
        /// </summary>
        /// <param name="installRoot">Root path of installRoot.</param>
        /// <param name="config">Active installation configuration.</param>
        /// <returns>True if successful.</returns>
        private static bool GetSvConfig(string installRoot, out ActiveAppConfiguration config)
        {
            AppSetupWrapper wrapper = new AppSetupWrapper(GetInstalledSetupPath(installRoot));

            if (!wrapper.TryGetConfiguration(out config))
            {
                throw new Exception("Unable to read active configuration!");
            }

            return config.Registration != string.Empty && config.Channel != string.Empty;
        }

        /// <summary>
        /// Recursively cleans and deletes files under the given path.
        /// </summary>
        /// <param name="path"> the current path</param>
        /// <param name="depth">The depth to recursively keep track of.</param>
        private static void CleanRecursively(string path, int depth = 0)
        {
            if (depth >= 100)    //// max recursive depth we will allow
            {
                return;
            }

            Regex logsOrBackups = new Regex(@"\b(Logs|Backups)[\\/]?$", RegexOptions.Compiled);

            // don't remove logs!
            if (logsOrBackups.IsMatch(path))
            {
                return;
            }

            Program.ValidateArgs(path);

            foreach (string file in Directory.GetFiles(path))
            {
                try
                {
                    File.Delete(file);
                }
                catch (Exception e)
                {
                    if (e is IOException || e is UnauthorizedAccessException)
                    {
                        Log.WriteLog(string.Format("Unable to delete {0}", file));
                        continue;
                    }

                    throw;
                }
            }

            foreach (string directory in Directory.GetDirectories(path))
            {
                PathString folderPath = directory;
                CleanRecursively(folderPath, depth + 1);
                folderPath.DeleteDirectory(true);
            }
        }
    }
}
