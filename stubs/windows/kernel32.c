/*
 * Stand-in for the two Windows kernel32 calls that SensorView.Windows.WindowsVersionHelper makes
 * (GetVersionEx, GetNativeSystemInfo), so that it runs under Mono off Windows. Built with gcc into
 * libkernel32.so beside SensorView.dll. It answers as a Windows workstation would, with this
 * machine's architecture as uname reports it.
 */
#include <stdint.h>
#include <string.h>
#include <unistd.h>
#include <sys/utsname.h>

/* OSVERSIONINFOEXA */
typedef struct {
    uint32_t dwOSVersionInfoSize;
    uint32_t dwMajorVersion;
    uint32_t dwMinorVersion;
    uint32_t dwBuildNumber;
    uint32_t dwPlatformId;
    char szCSDVersion[128];
    uint16_t wServicePackMajor;
    uint16_t wServicePackMinor;
    uint16_t wSuiteMask;
    uint8_t wProductType;
    uint8_t wReserved;
} OsVersionInfo;

/* SYSTEM_INFO */
typedef struct {
    uint16_t wProcessorArchitecture;
    uint16_t wReserved;
    uint32_t dwPageSize;
    void *lpMinimumApplicationAddress;
    void *lpMaximumApplicationAddress;
    uintptr_t dwActiveProcessorMask;
    uint32_t dwNumberOfProcessors;
    uint32_t dwProcessorType;
    uint32_t dwAllocationGranularity;
    uint16_t wProcessorLevel;
    uint16_t wProcessorRevision;
} SystemInfo;

#define VER_NT_WORKSTATION 1
#define VER_PLATFORM_WIN32_NT 2
#define PROCESSOR_ARCHITECTURE_INTEL 0
#define PROCESSOR_ARCHITECTURE_AMD64 9
#define PROCESSOR_ARCHITECTURE_UNKNOWN 0xFFFF

int GetVersionEx(OsVersionInfo *info)
{
    uint32_t size = info->dwOSVersionInfoSize;
    memset(info, 0, sizeof(*info));
    info->dwOSVersionInfoSize = size;
    info->dwMajorVersion = 6;
    info->dwMinorVersion = 2;
    info->dwBuildNumber = 9200;
    info->dwPlatformId = VER_PLATFORM_WIN32_NT;
    info->wProductType = VER_NT_WORKSTATION;
    return 1;
}

void GetNativeSystemInfo(SystemInfo *info)
{
    struct utsname name;
    long processors = sysconf(_SC_NPROCESSORS_ONLN);

    memset(info, 0, sizeof(*info));
    info->wProcessorArchitecture = PROCESSOR_ARCHITECTURE_UNKNOWN;
    if (uname(&name) == 0) {
        if (strcmp(name.machine, "x86_64") == 0)
            info->wProcessorArchitecture = PROCESSOR_ARCHITECTURE_AMD64;
        else if (strcmp(name.machine, "i386") == 0 || strcmp(name.machine, "i686") == 0)
            info->wProcessorArchitecture = PROCESSOR_ARCHITECTURE_INTEL;
    }
    info->dwPageSize = (uint32_t)sysconf(_SC_PAGESIZE);
    info->dwAllocationGranularity = 65536;
    info->dwNumberOfProcessors = processors > 0 ? (uint32_t)processors : 1;
}
