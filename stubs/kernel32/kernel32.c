/*
 * Stand-in for the Windows kernel32 calls that 002's prerequisites dialog (PrerequisitesDlg) and
 * OSVersionName make through P/Invoke. Under Mono, garbenia.IA.InstallHelper.dll.config maps
 * "kernel32" to this library (libkernel32.so, built by 002's csproj). It answers as a Windows 7
 * workstation on which none of the prerequisites is present: LoadLibrary finds no DLL.
 */
#include <stdint.h>
#include <string.h>

/* OSVERSIONINFOEX as Mono marshals it; the size the caller sets tells where its tail begins. */
int GetVersionEx(uint8_t *info)
{
    uint32_t head[5] = { 0, 6, 1, 7601, 2 }; /* size, major, minor, build, VER_PLATFORM_WIN32_NT */
    uint32_t size;

    memcpy(&size, info, sizeof size);
    head[0] = size;
    memset(info, 0, size);
    memcpy(info, head, sizeof head);
    info[size - 2] = 1; /* wProductType: VER_NT_WORKSTATION */
    return 1;
}

typedef struct
{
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
} SYSTEM_INFO;

void GetSystemInfo(SYSTEM_INFO *info)
{
    memset(info, 0, sizeof *info);
    info->wProcessorArchitecture = sizeof(void *) == 8 ? 9 : 0; /* AMD64 or x86 */
    info->dwPageSize = 4096;
    info->lpMinimumApplicationAddress = (void *)0x10000;
    info->lpMaximumApplicationAddress = (void *)0x7ffeffff;
    info->dwActiveProcessorMask = 1;
    info->dwNumberOfProcessors = 1;
    info->dwProcessorType = sizeof(void *) == 8 ? 8664 : 586;
    info->dwAllocationGranularity = 65536;
    info->wProcessorLevel = 6;
}

/* No DLL of the prerequisites (mqrt.dll and the others) is installed. */
void *LoadLibrary(const char *fileName)
{
    return 0;
}
