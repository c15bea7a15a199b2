/*
 * Win32 shim: a stand-in for the kernel32 and advapi32 entry points that Obratia.Soa's Interop classes
 * declare and that the capture path runs here (RtpClient's thread affinity; the file creation and the
 * volume privilege of DirectAttachedStorage's DasWriterStream), each done on Linux or, where Windows'
 * call has no Linux meaning, answered with success. Mono loads it for Obratia.Soa.dll through the dllmap
 * in Obratia.Soa.dll.config; stubs/PipelineDevice/PipelineDevice.csproj compiles it with gcc and copies
 * both next to the assemblies that reference it. It is not part of the program. A failure leaves the
 * Win32 error code in errno, where Mono's Marshal.GetLastWin32Error reads it.
 */
#define _GNU_SOURCE
#include <errno.h>
#include <sched.h>
#include <stdint.h>
#include <string.h>
#include <sys/stat.h>

/* The pseudo handle of the calling thread, as Windows gives it. */
#define CURRENT_THREAD ((void *)(intptr_t)-2)

#define ERROR_INVALID_HANDLE 6
#define ERROR_INVALID_PARAMETER 87
#define ERROR_CALL_NOT_IMPLEMENTED 120
#define ERROR_OPEN_FAILED 110
#define ERROR_NO_SUCH_PRIVILEGE 1313

void *GetCurrentThread(void)
{
    return CURRENT_THREAD;
}

/* Pins the calling thread to the processors of the mask; returns the previous mask, 0 on failure
   (also when the mask holds none of the machine's processors). */
uintptr_t SetThreadAffinityMask(void *thread, uintptr_t mask)
{
    cpu_set_t set, old;
    uintptr_t previous = 0;
    int i;

    if (thread != CURRENT_THREAD || sched_getaffinity(0, sizeof old, &old) != 0) {
        errno = ERROR_INVALID_PARAMETER;
        return 0;
    }
    CPU_ZERO(&set);
    for (i = 0; i < (int)(8 * sizeof mask) && i < CPU_SETSIZE; i++) {
        if (CPU_ISSET(i, &old))
            previous |= (uintptr_t)1 << i;
        if (mask >> i & 1)
            CPU_SET(i, &set);
    }
    if (sched_setaffinity(0, sizeof set, &set) != 0) {
        errno = ERROR_INVALID_PARAMETER;
        return 0;
    }
    return previous;
}

/* Mono's embedding API, exported by the mono executable that loads this library. */
extern void *mono_get_corlib(void);
extern void *mono_domain_get(void);
extern void *mono_method_desc_new(const char *name, int include_namespace);
extern void *mono_method_desc_search_in_image(void *desc, void *image);
extern void mono_method_desc_free(void *desc);
extern void *mono_string_new(void *domain, const char *text);
extern void *mono_runtime_invoke(void *method, void *target, void **arguments, void **exception);
extern void *mono_object_unbox(void *value);

#define GENERIC_READ 0x80000000u
#define GENERIC_WRITE 0x40000000u

/* Opens or creates the file (the creation dispositions have FileMode's values; the attributes, 0 from
   the code, are not used). Mono's FileStream takes only handles of its own file layer, so the file is
   opened there, with the call FileStream itself makes (System.IO.MonoIO.Open, an open(2)); the handle
   is its file descriptor. Returns -1 (INVALID_HANDLE_VALUE) on failure, with Mono's error, a Win32 code. */
intptr_t CreateFile(const char *path, uint32_t access, int32_t share, void *security, int32_t mode, int32_t attributes, void *template_file)
{
    static void *open;
    int32_t file_access = (access & GENERIC_READ ? 1 : 0) | (access & GENERIC_WRITE ? 2 : 0), options = 0, error = 0;
    void *arguments[6], *exception = NULL, *result;
    intptr_t handle;

    if (open == NULL) {
        void *desc = mono_method_desc_new("System.IO.MonoIO:Open(string,System.IO.FileMode,System.IO.FileAccess,"
            "System.IO.FileShare,System.IO.FileOptions,System.IO.MonoIOError&)", 1);
        open = mono_method_desc_search_in_image(desc, mono_get_corlib());
        mono_method_desc_free(desc);
    }
    if (open == NULL) {
        errno = ERROR_CALL_NOT_IMPLEMENTED;
        return -1;
    }
    arguments[0] = mono_string_new(mono_domain_get(), path);
    arguments[1] = &mode;
    arguments[2] = &file_access;
    arguments[3] = &share;
    arguments[4] = &options;
    arguments[5] = &error;
    result = mono_runtime_invoke(open, NULL, arguments, &exception);
    handle = exception != NULL || result == NULL ? -1 : *(intptr_t *)mono_object_unbox(result);
    if (handle == -1)
        errno = error != 0 ? error : ERROR_OPEN_FAILED;
    return handle;
}

/* Linux extends a file without writing zeros, so the data up to the file's length is valid as it is:
   true for a length within the file, as on Windows. */
int SetFileValidData(intptr_t handle, int64_t length)
{
    struct stat file;

    if (fstat((int)handle, &file) != 0) {
        errno = ERROR_INVALID_HANDLE;
        return 0;
    }
    if (length < 0 || length > file.st_size) {
        errno = ERROR_INVALID_PARAMETER;
        return 0;
    }
    return 1;
}

/* advapi32: the manage-volume privilege that SetFileValidData needs on Windows has no Linux meaning;
   the token is the process handle itself, the privilege has Windows' LUID, enabling it succeeds. */
int OpenProcessToken(void *process, int32_t access, void **token)
{
    *token = process;
    return 1;
}

int LookupPrivilegeValue(const char *host, const char *name, int64_t *luid)
{
    if (name == NULL || strcmp(name, "SeManageVolumePrivilege") != 0) {
        errno = ERROR_NO_SUCH_PRIVILEGE;
        return 0;
    }
    *luid = 28;
    return 1;
}

int AdjustTokenPrivileges(void *token, int32_t disable, void *state, int32_t length, void *previous, int32_t used)
{
    return 1;
}
