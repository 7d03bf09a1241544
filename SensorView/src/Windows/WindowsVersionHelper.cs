/*
 * Reports the running Windows version and processor architecture through kernel32 calls, and
 * orders versions. SystemVersion takes major and minor from Environment.OSVersion and the
 * workstation flag from GetVersionEx, while SystemArchitecture maps the GetNativeSystemInfo
 * architecture code to the enum. Each property access queries the system again; nothing is cached.
 * WindowsVersionInfo orders by major, minor, then edition, and the predefined versions let callers
 * write tests such as SystemVersion >= Windows7.
 */
using System;
using System.Runtime.InteropServices;

namespace SensorView.Windows
{
	public static class WindowsVersionHelper
	{
		/// <summary>
		/// Passed by ref to GetNativeSystemInfo, so field order and sizes must match the native
		/// layout; the unused reserved field keeps the later fields in their places.
		/// </summary>
		private struct KernelSystemInfoStruct
		{
			public ushort processorArchitecture;
			ushort _reserved;
			public uint pageSize;
			public IntPtr minimumApplicationAddress; // minimum address
			public IntPtr maximumApplicationAddress; // maximum address
			public IntPtr activeProcessorMask;
			public uint numberOfProcessors;
			public uint processorType;
			public uint allocationGranularity;
			public ushort processorLevel;
			public ushort processorRevision;
		} 

		// http://msdn.microsoft.com/en-gb/library/windows/desktop/ms724833(v=vs.85).aspx
		private struct KernelVersionInfoStruct
		{
			public uint dwOSVersionInfoSize;
			public uint dwMajorVersion;
			public uint dwMinorVersion;
			public uint dwBuildNumber;
			public uint dwPlatformId;
			/// <summary>
			/// A fixed 128-character inline buffer, so the structure's marshalled size matches the
			/// native extended version structure.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=128)]
			public string szCSDVersion; //Maintenance string for PSS usage
			public short wServicePackMajor;
			public short wServicePackMinor;
			public short wSuiteMask;
			public byte wProductType;
			public byte wReserved;}

			/// <summary>
			/// Product type value that marks a workstation edition rather than a server edition.
			/// </summary>
			private const int VerNtWorkstation = 1;
			const int ProcessorArchitectureAmd64 = 9;
			const int ProcessorArchitectureIa64 = 6;
			const int ProcessorArchitectureIntel = 0;

			[DllImport("kernel32")]
			private static extern bool GetVersionEx(ref KernelVersionInfoStruct osvi);

			[DllImport("kernel32")] 
			private static extern void GetNativeSystemInfo(ref KernelSystemInfoStruct lpSystemInfo);

			public static WindowsVersionInfo SystemVersion
			{
				// http://msdn.microsoft.com/en-US/library/windows/desktop/ms724439(v=vs.85).aspx
				get
				{
					var ver = System.Environment.OSVersion.Version;
					var raw = KernelVersionInfo;
					// Any product type other than VerNtWorkstation counts as a server edition.
					return new WindowsVersionInfo(ver.Major, ver.Minor,
						raw.wProductType == VerNtWorkstation);
				}
			}
			// http://msdn.microsoft.com/en-us/library/windows/desktop/ms724381(v=vs.85).aspx
			public static ProcessorArchitecture SystemArchitecture
			{
				get
				{
					// Any architecture code not listed gives Unknown.
					switch(SystemInfo.processorArchitecture) {
						case ProcessorArchitectureIa64:
							return ProcessorArchitecture.Ia64;
						case ProcessorArchitectureIntel:
							return ProcessorArchitecture.X86;
						case ProcessorArchitectureAmd64:
							return ProcessorArchitecture.X64;
						default:
							return ProcessorArchitecture.Unknown;
					}
				}
			}

			private static KernelSystemInfoStruct SystemInfo
			{
				get
				{
					var systemInfo = new KernelSystemInfoStruct();
					// Reports the native architecture, so a 32-bit process on 64-bit x64 Windows
					// still gets X64.
					GetNativeSystemInfo(ref systemInfo);
					return systemInfo;
				}
			}
			private static KernelVersionInfoStruct KernelVersionInfo
			{
				get
				{
					// The size must be set before the call so the API knows which structure layout
					// it was given.
					var versionInfo = new KernelVersionInfoStruct()
					{
						dwOSVersionInfoSize = (uint)Marshal.SizeOf(typeof(KernelVersionInfoStruct))
					};

					GetVersionEx(ref versionInfo);
					return versionInfo;
				}
			}

			// http://msdn.microsoft.com/en-US/library/windows/desktop/ms724832(v=vs.85).aspx
			public static WindowsVersionInfo WindowsXp { get { return new WindowsVersionInfo(5, 1, true); } }
			public static WindowsVersionInfo WindowsVista { get { return new WindowsVersionInfo(6, 0, true); } }
			public static WindowsVersionInfo Windows7 { get { return new WindowsVersionInfo(6, 1, true); } }
			public static WindowsVersionInfo Windows8 { get { return new WindowsVersionInfo(6, 2, true); } }
			public static WindowsVersionInfo Windows81 { get { return new WindowsVersionInfo(6, 3, true); } }

			/// <summary>
			/// Server entries reuse the workstation numbers, e.g. 6.1 for both Windows7 and
			/// WindowsServer08R2, and differ only in the flag.
			/// </summary>
			public static WindowsVersionInfo WindowsServer03 { get { return new WindowsVersionInfo(5, 2, false); } }
			public static WindowsVersionInfo WindowsServer08 { get { return new WindowsVersionInfo(6, 0, false); } }
			public static WindowsVersionInfo WindowsServer08R2 { get { return new WindowsVersionInfo(6, 1, false); } }
			public static WindowsVersionInfo WindowsServer12 { get { return new WindowsVersionInfo(6, 2, false); } }
			public static WindowsVersionInfo WindowsServer12R2 { get { return new WindowsVersionInfo(6, 3, false); } }
	}

		public class WindowsVersionInfo : IComparable<WindowsVersionInfo>
		{
			public bool IsNtWorkstation { get; private set; }
			public int Major { get; private set; }
			public int Minor { get; set; }

			public WindowsVersionInfo(int major, int minor, bool isNtWorkstation)
			{
				this.Major = major;
				this.Minor = minor;
				this.IsNtWorkstation = isNtWorkstation;
			}
			public override string ToString()
			{
				return string.Format("WinVer {0}.{1}{2}", Major, Minor, IsNtWorkstation ? " (NT)" : "");
			}
			/// <summary>
			/// Orders by Major, then Minor, then edition: Windows7 (6.1, workstation) compared with
			/// WindowsServer08R2 (6.1, server) gives -1.
			/// </summary>
			public int CompareTo(WindowsVersionInfo other)
			{
				// exception:
				// workstation versions 5.1 and 5.2 (WindowsXp) are considered equal
				bool xpVersionsEqual =
					Major == 5 && other.Major == 5 &&
					(Minor == 1 || Minor == 2) && (other.Minor == 1 || other.Minor == 2) &&
					IsNtWorkstation && other.IsNtWorkstation;
				// Both 5.1 and 5.2 workstation give 0, while WindowsServer03 (5.2, server) against
				// WindowsXp (5.1) still gives 1 through the Minor step.
				if(xpVersionsEqual) return 0;

				int res;
				res = Major.CompareTo(other.Major);
				if(res != 0) return res;
				res = Minor.CompareTo(other.Minor);
				if(res != 0) return res;
				if(IsNtWorkstation != other.IsNtWorkstation) {
					// Reached only with equal major and minor; the server side counts as greater.
					return IsNtWorkstation == false ? 1 : -1;
				}
				return res;
			}
			public static bool operator > (WindowsVersionInfo lhs, WindowsVersionInfo rhs)
			{
				// An instance compared with itself gives false without calling CompareTo.
				return
					!ReferenceEquals(lhs, rhs) &&
					!ObjectHelper.EitherNull(lhs, rhs) &&
					lhs.CompareTo(rhs) > 0;
			}
			public static bool operator < (WindowsVersionInfo lhs, WindowsVersionInfo rhs)
			{
				return
					!ReferenceEquals(lhs, rhs) &&
					!ObjectHelper.EitherNull(lhs, rhs) &&
					lhs.CompareTo(rhs) < 0;
			}
			public static bool operator == (WindowsVersionInfo lhs, WindowsVersionInfo rhs)
			{
				// The same reference, including two nulls, is equal; otherwise CompareTo decides,
				// so 5.1 and 5.2 workstation values are equal.
				return
					ReferenceEquals(lhs, rhs) ||
					!ObjectHelper.EitherNull(lhs, rhs) &&
					lhs.CompareTo(rhs) == 0;
			}
			public static bool operator != (WindowsVersionInfo lhs, WindowsVersionInfo rhs)
			{
				return !(lhs == rhs);
			}
			public static bool operator >= (WindowsVersionInfo lhs, WindowsVersionInfo rhs)
			{
				// Defined as the negation of the strict test, so it holds whenever < is false.
				return !(lhs < rhs);
			}
			public static bool operator <= (WindowsVersionInfo lhs, WindowsVersionInfo rhs)
			{
				return !(lhs > rhs);
			}

		}
}
