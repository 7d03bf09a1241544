/*
 * Finds the newest .NET Framework recorded under the framework setup key by walking that key and
 * all of its subkeys depth-first. It compares every "Version" string value it finds numerically,
 * through NumericVersion.
 */
using Microsoft.Win32;

namespace SensorView.Windows
{
    public static class RegistryHelper
    {
        private const string FrameworkSetupKey = @"SOFTWARE\Microsoft\NET Framework Setup\NDP";

        /// <summary>
        /// The highest "Version" value of the installed framework keys (v2.0.50727, v3.5,
        /// v4\Full, ...), or null when none is installed.
        /// </summary>
        public static string GetMaxInstalledFrameworkVersion()
        {
            using (var setup = Registry.LocalMachine.OpenSubKey(FrameworkSetupKey))
            {
                return setup == null ? null : MaxVersion(setup, null);
            }
        }

        private static string MaxVersion(RegistryKey key, string max)
        {
            var version = key.GetValue("Version") as string;
            // NumericVersion.Parse throws FormatException when a Version value is not dotted whole
            // numbers. The numeric comparison ranks 4.8.04084 above 4.0.30319.
            if (version != null && (max == null || NumericVersion.Parse(version) > NumericVersion.Parse(max)))
            {
                max = version;
            }

            // Recurses into every subkey, including nested ones such as v4\Full and language
            // subkeys, so a Version at any depth can win.
            foreach (var name in key.GetSubKeyNames())
            {
                using (var subKey = key.OpenSubKey(name))
                {
                    max = MaxVersion(subKey, max);
                }
            }

            return max;
        }
    }
}
