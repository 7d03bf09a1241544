/*
 * Appends lines tagged with a timestamp, process ID and thread ID to Install.log under the static
 * InstallPath, and echoes each line to the console. InstallPath must be set before the first
 * WriteLog.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Threading;

namespace InstallSupport
{
    public class Log
    {
        public static string InstallPath { get; set; }

        static string InstallLog
        {
            get
            {
                return InstallPath + "\\Install.log";
            }
        }

        public static void WriteLog(string entry)
        {
            var data = string.Format("{0} PID:{1} TID:{2}\tInstallSupport\t{3}",
                                    DateTime.Now,
                                    Process.GetCurrentProcess().Id,
                                    Thread.CurrentThread.ManagedThreadId,
                                    entry);

            // A newline is added only when the entry lacks one, so each call ends exactly one
            // line.
            if (!data.EndsWith(Environment.NewLine))
                data += Environment.NewLine;

            // The log folder is created on first write and granted GenericAll through
            // Program.SetFilePermissions before anything is appended.
            if (!Directory.Exists(InstallPath))
            {
                Directory.CreateDirectory(InstallPath);
                Program.SetFilePermissions(InstallPath, (uint)Program.Permissions.GenericAll);
            } 
            
            File.AppendAllText(InstallLog, data);
			Console.Write(data);
		}
    }
}
