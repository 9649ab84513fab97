/*
 * Stand-in for the Windows kernel32 calls that 002's prerequisites dialog (PrerequisitesDlg) and
 * OSVersionName make through P/Invoke. Under Mono, garbenia.IA.InstallHelper.dll.config maps
 * "kernel32" to this library (libkernel32.so, built by 002's csproj). It answers only what the
 * callers read: GetVersionEx's result and wProductType (a workstation), and LoadLibrary's handle,
 * which comes from loading the named file on this machine and which FreeLibrary releases.
 */
#include <dlfcn.h>
#include <stdint.h>
#include <string.h>

/* OSVERSIONINFOEX as Mono marshals it; the size the caller sets tells where its tail begins. */
int GetVersionEx(uint8_t *info)
{
    uint32_t size;

    memcpy(&size, info, sizeof size);
    info[size - 2] = 1; /* wProductType: VER_NT_WORKSTATION */
    return 1;
}

/* OSVersionName calls it but reads nothing of it. */
void GetSystemInfo(void *info)
{
}

/* The handle of the named library, or 0 when this machine cannot load it. */
void *LoadLibrary(const char *fileName)
{
    return dlopen(fileName, RTLD_NOW);
}

int FreeLibrary(void *module)
{
    return dlclose(module) == 0;
}
