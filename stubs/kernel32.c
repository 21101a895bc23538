/* Stand-in for the two kernel32 functions that FeatureFlagDotNetHelper imports, so that the
 * native flag library can be loaded on Linux. Built as libkernel32.so next to the assemblies. */
#include <dlfcn.h>
#include <stdlib.h>
#include <string.h>

/* The caller joins Windows paths, so backslashes become slashes before dlopen. */
void *LoadLibrary(const char *fileName)
{
    char *path = strdup(fileName);
    for (char *c = path; *c; c++)
        if (*c == '\\')
            *c = '/';
    void *module = dlopen(path, RTLD_NOW);
    free(path);
    return module;
}

void *GetProcAddress(void *module, const char *procName)
{
    return dlsym(module, procName);
}
