/* Stand-in for the few kernel32.dll calls the program makes (Windows only), as a small Linux library
 * (libNativeKernel32.so, reached through a dllmap "i:kernel32.dll" in the caller's .config).
 * Built by gcc from NativeKernel32.targets, which the consuming projects import. */
#define _GNU_SOURCE
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>
#include <sys/syscall.h>

/* There is no process heap handle here: a fixed pseudo-handle, as GetCurrentProcess hands out one. */
void *GetProcessHeap(void)
{
    return (void *)0x10000;
}

unsigned int GetCurrentThreadId(void)
{
    return (unsigned int)syscall(SYS_gettid);
}

unsigned int GetCurrentProcessId(void)
{
    return (unsigned int)getpid();
}

/* The system folder is $SystemRoot/system32 (SystemRoot set by whoever starts the program, "/" if unset).
 * As on Windows: the length copied, or the size needed (with the ending 0) when the buffer is too small. */
unsigned int GetSystemDirectory(char *buffer, unsigned int size)
{
    const char *root = getenv("SystemRoot");
    char path[4096];
    size_t n;
    if (root == NULL || *root == 0)
        root = "/";
    n = (size_t)snprintf(path, sizeof path, "%s%ssystem32", root, root[strlen(root) - 1] == '/' ? "" : "/");
    if (n >= sizeof path)
        return 0;
    if (buffer == NULL || n + 1 > size)
        return (unsigned int)n + 1;
    memcpy(buffer, path, n + 1);
    return (unsigned int)n;
}

/* The host name; *size is the buffer's size in, the name's length out (the size needed when too small). */
int GetComputerName(char *buffer, int *size)
{
    char name[256];
    size_t n;
    if (gethostname(name, sizeof name) != 0)
        return 0;
    name[sizeof name - 1] = 0;
    n = strlen(name);
    if (buffer == NULL || (int)n + 1 > *size)
    {
        *size = (int)n + 1;
        return 0;
    }
    memcpy(buffer, name, n + 1);
    *size = (int)n;
    return 1;
}

/* Text for an attached debugger; none listens here, so it goes nowhere. */
void OutputDebugString(const void *message)
{
    (void)message;
}
