/*
 * Reads update settings from an older installation layout under the given root. The proxy URL and
 * update channel come from the web UI's web.config appSettings, and the registration key comes
 * from the InstallInfo table of the highest-numbered sensorN.mdb Jet database. GetSvConfig runs
 * both readers and bundles the results. installRoot is joined directly to relative paths, so it
 * must end with a backslash.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Configuration;
using System.Data.OleDb;
using System.IO;

namespace InstallSupport
{
    class LegacySvConfig
    {
        /// <summary>
        /// True when the SensorView\App folder is absent; for example, root "D:\Sv\" checks
        /// "D:\Sv\SensorView\App".
        /// </summary>
        public static bool IsLegacyInstall(string installRoot)
        {
            return !Directory.Exists(string.Format("{0}SensorView\\App", installRoot));
        }

        public static bool GetSvConfig(string installRoot, out ActiveAppConfiguration config)
        {
            string proxy, channel;
            GetWebConfig(installRoot, out proxy, out channel);

            string registration;
            GetSvRegistration(installRoot, out registration);

            config = new ActiveAppConfiguration();
            config.Proxy = proxy;
            config.Channel = channel;
            config.Registration = registration;

            // Failures surface in two ways. web.config errors are swallowed and leave empty
            // strings, and an empty channel yields false. A missing AppData folder or an empty
            // InstallInfo table throws out of this method rather than returning false.
            return channel != string.Empty && registration != string.Empty;
        }

        static string GetActiveDb(string appDataDir)
        {
	        if (!Directory.Exists(appDataDir))
	        {
	            throw new Exception(string.Format("AppData directory does not exist at \"{0}\"", appDataDir));
	        }

	        var d = new DirectoryInfo(appDataDir);

	        // Starting at 0 means only a positive numeric suffix replaces the default sensor.mdb
	        // path. An unnumbered sensor.mdb has an empty capture and is skipped, and sensor0.mdb
	        // never wins.
	        Int32 maxDbVersion = 0;
	        string dbFilePath = string.Format("{0}\\sensor.mdb", appDataDir);

	        foreach (var file in d.GetFiles("sensor*.mdb"))
	        {
	            var m = Regex.Match(file.Name, @"sensor(\d*).mdb");

	            if (m.Groups[1].Value == string.Empty)
	            {
	                continue;
	            }

	            // Suffixes compare numerically, so sensor12.mdb beats sensor9.mdb. A suffix too
	            // large for Int32 throws OverflowException.
	            int number = Convert.ToInt32(m.Groups[1].Value);

	            if (maxDbVersion < number)
	            {
	                maxDbVersion = number;
	                dbFilePath = file.FullName;
	            }
	        }
	        Log.WriteLog(string.Format("Using legacy database at \"{0}\"", dbFilePath));

	        return dbFilePath;
        }

        static void GetSvRegistration(string installRoot, out string value)
        {
	        value = string.Empty;

	        // construct connection string
	        string connectionString = string.Format("Provider=Microsoft.Jet.OLEDB.4.0;OLE DB Services=-1;Data Source={0}", GetActiveDb(string.Format("{0}SensorView\\WebUI\\App_Data", installRoot)));

	        Log.WriteLog(string.Format("Connection string = {0}", connectionString));

	        // open our connection
	        OleDbConnection oConn = new OleDbConnection();
	        oConn.ConnectionString = connectionString;
	        oConn.Open();

	        OleDbCommand cmd = new OleDbCommand();
	        cmd.Connection = oConn;
	        cmd.CommandText = "SELECT Auth FROM InstallInfo";

	        using (oConn)
	        using (cmd)
	        using (OleDbDataReader reader = cmd.ExecuteReader())
	        {
	            // Only the first row's Auth value is used. Returning inside the using blocks still
	            // disposes the reader, the command and the connection.
	            while (reader.Read())
		        {
		            value = reader.GetString(0);
		            Log.WriteLog("Registration key found in database.");
		            return;
		        }
	        }

	        // Reached only when InstallInfo has no rows.
	        throw new Exception("Not registration key found in database!");
        }

        static void GetWebConfig(string installRoot, out string proxy, out string channel)
        {
            proxy = string.Empty;
            channel = string.Empty;

            try
            {
                var configPath = string.Format("{0}SensorView\\WebUI\\web.config", installRoot);
                var configMap = new ExeConfigurationFileMap { ExeConfigFilename = configPath };
                var configuration = ConfigurationManager.OpenMappedExeConfiguration(configMap, ConfigurationUserLevel.None);

                var appSettings = configuration.AppSettings.Settings;
                var getAppConfigValue = new Converter<string, string>((key) =>
                {
                    if (appSettings[key] == null)
                    {
                        return null;
                    }
                    return appSettings[key].Value;
                });

                // A missing UpdateChannel key falls back to Stable. If opening the file throws
                // first, the catch below leaves channel empty.
                channel = getAppConfigValue("UpdateChannel") ?? "Stable";

                var host = getAppConfigValue("ProxyHostname");
                // With no host, no proxy is configured and proxy stays empty.
                if (String.IsNullOrEmpty(host))
                {
                    return;
                }
                // A non-numeric ProxyPort throws here and the catch swallows it, so the channel
                // already read is kept but no proxy is returned.
                var port = int.Parse(getAppConfigValue("ProxyPort") ?? "0");
                var uri = new UriBuilder("http", host, port);
                // Credentials are percent-escaped so that characters such as ':' or '@' do not
                // break the URI's user-info part.
                uri.UserName = Uri.EscapeDataString(getAppConfigValue("ProxyUsername") ?? String.Empty);
                uri.Password = Uri.EscapeDataString(getAppConfigValue("ProxyPassword") ?? String.Empty);
                proxy = uri.ToString();
            }
            catch (Exception)
            {
                // we failed to grab the proxy/channel settings
            }
        }
    }
}
