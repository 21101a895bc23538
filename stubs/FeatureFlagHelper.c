/* Stand-in for the native feature-flag library FeatureFlagHelper.dll: a shared object under that
 * name that exports the functions FeatureFlagDotNetHelper binds. It keeps the flags in a text file
 * beside itself, FeatureFlags.txt, one "key=value" a line, read at each query. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

enum { FLAG_FOUND = 0, FLAG_NOTFOUND = 1 };

static char flagFile[4096];

/* The flag file's full path is fixed when the library is loaded, since it may be loaded by a
 * path relative to the current folder. */
__attribute__((constructor)) static void findFlagFile(void)
{
    Dl_info info;
    dladdr((void *)findFlagFile, &info);
    realpath(info.dli_fname, flagFile);
    strcpy(strrchr(flagFile, '/') + 1, "FeatureFlags.txt");
}

/* Looks the key up in the flag file; copies its value into value and returns FLAG_FOUND. */
static int readFlag(const char *key, char *value, size_t size)
{
    char line[1024];
    FILE *file = fopen(flagFile, "r");
    int status = FLAG_NOTFOUND;
    size_t keyLength = strlen(key);
    while (file && status == FLAG_NOTFOUND && fgets(line, sizeof line, file))
    {
        if (strncmp(line, key, keyLength) == 0 && line[keyLength] == '=')
        {
            line[strcspn(line, "\r\n")] = '\0';
            snprintf(value, size, "%s", line + keyLength + 1);
            status = FLAG_FOUND;
        }
    }
    if (file)
        fclose(file);
    return status;
}

/* Keys come as UTF-16 strings; the flag file holds single-byte text. */
static int readWideFlag(const uint16_t *key, char *value, size_t size)
{
    char narrowKey[256];
    size_t i = 0;
    for (; key[i] && i < sizeof narrowKey - 1; i++)
        narrowKey[i] = (char)key[i];
    narrowKey[i] = '\0';
    return readFlag(narrowKey, value, size);
}

static int isOn(const char *value)
{
    return strcmp(value, "true") == 0 || atoi(value) != 0;
}

int isFeatureEnabled(const uint16_t *key, int *status)
{
    char value[1024] = "";
    *status = readWideFlag(key, value, sizeof value);
    return isOn(value);
}

int getFeatureFlagStringValue(const uint16_t *key, uint16_t *value, int size)
{
    char narrowValue[1024] = "";
    int status = readWideFlag(key, narrowValue, sizeof narrowValue);
    int i = 0;
    for (; narrowValue[i] && i < size - 1; i++)
        value[i] = (unsigned char)narrowValue[i];
    value[i] = 0;
    return status;
}

int getFeatureFlagDwordValue(const uint16_t *key, int *status)
{
    char value[1024] = "";
    *status = readWideFlag(key, value, sizeof value);
    return (int)strtol(value, NULL, 0);
}

/* Each named switch reads the key named after it; an absent key is off. */
#define SWITCH(name) \
    int is##name##Enabled(void) \
    { \
        char value[1024] = ""; \
        readFlag(#name, value, sizeof value); \
        return isOn(value); \
    }

SWITCH(AuthmanLite)
SWITCH(LongLivedToken)
SWITCH(ConnectionLease)
SWITCH(SentryCrashReporting)
SWITCH(IcaFileInMemory)
SWITCH(SendNetworkInfoToCAS)
SWITCH(HTTPRedirection)
SWITCH(UserAgentController)
SWITCH(TokenStoring)
SWITCH(ProxyAuthUI)
