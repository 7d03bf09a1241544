using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Configuration;


namespace InstallSupport
{
    /// <summary>
    /// Provides easy to use access to strongly typed settings.
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// Gets a value from the app.config/web.config with the given key.  If key is not present, 
        ///		returns the passed value.
        /// </summary>
        /// <param name="key">Key to get.</param>
        /// <param name="default">Value to return if key is not found.</param>
        /// <returns>The value, or default parameter.</returns>
        public static string GetValue(string key, string @default)
        {
            // Reopens setup.exe.config from the working directory on each call, so edits apply
            // without restart but every property read hits the file.
            var configMap = new ExeConfigurationFileMap { ExeConfigFilename = "setup.exe.config" };
            var configuration = ConfigurationManager.OpenMappedExeConfiguration(configMap, ConfigurationUserLevel.None);
            var element = configuration.AppSettings.Settings[key];
            if (element == null)
            {
                return @default;
            }
            return element.Value;
        }

        /// <summary>
        /// Gets the overridden revision to install from.  If specified we will
        ///		use this revision.
        /// </summary>
        public static string UpdateRevision
        {
            get
            {
                // Null, not empty, means no override revision.
                return GetValue("UpdateRevision", null);
            }
        }

        public static string PathToUpdate
        {
            get
            {
                return GetValue("PathToUpdate", string.Empty);
            }
        }
		

        /// <summary>
        /// Gets the number of seconds we will wait to read data off the
        ///		web service.
        /// </summary>
        public static TimeSpan WebServiceTimeout
        {
            get
            {
                // Value is whole seconds; 240 gives a 4 minute window. A non-numeric value throws
                // when read.
                return new TimeSpan(0, 0, 0, int.Parse(GetValue("WebServiceReadTimeout", "240")));
            }
        }

        public static bool UseOfflineDistribution
        {
            get
            {
                // Any non-empty PathToUpdate switches to offline distribution.
                return !string.IsNullOrEmpty(PathToUpdate);
            }
        }

        private static readonly Regex YesRegex = new Regex(@"^(Yes|True|On|Please)$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
    }
}
