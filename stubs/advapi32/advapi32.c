/* Stand-in for the registry calls of Windows' advapi32.dll that OPMRegistryOperations makes
   (RegOpenKeyEx, RegQueryValueEx, RegCloseKey), built as libadvapi32.so for Mono. It answers from a text file
   in regedit form named by REGISTRY_FILE: a [HKEY_LOCAL_MACHINE\Software\...] line opens a key,
   "Name"="data" lines under it give its string values, taken as written. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

#define HKEY_CLASSES_ROOT 0x80000000u
#define HKEY_LOCAL_MACHINE 0x80000002u
#define KEY_WOW64_32KEY 0x0200
#define ERROR_FILE_NOT_FOUND 2
#define ERROR_MORE_DATA 234
#define REG_SZ 1

static const char *hives[] = { "HKEY_CLASSES_ROOT", "HKEY_CURRENT_USER", "HKEY_LOCAL_MACHINE",
    "HKEY_USERS", "HKEY_PERFORMANCE_DATA", "HKEY_CURRENT_CONFIG", "HKEY_DYN_DATA" };

/* Keys match with or without a trailing backslash. */
static void trim(char *key)
{
    size_t length = strlen(key);
    if (length > 0 && key[length - 1] == '\\')
        key[length - 1] = '\0';
}

/* Returns the registry file read up to the key's line, or NULL when the key isn't there. */
static FILE *open_key(const char *key, char *line, size_t size)
{
    const char *path = getenv("REGISTRY_FILE");
    FILE *file = path ? fopen(path, "r") : NULL;
    while (file && fgets(line, size, file)) {
        char *end = strrchr(line, ']');
        if (line[0] == '[' && end) {
            *end = '\0';
            trim(line + 1);
            if (strcasecmp(line + 1, key) == 0)
                return file;
        }
    }
    if (file)
        fclose(file);
    return NULL;
}

int RegOpenKeyEx(uintptr_t hive, const char *sub_key, int options, int sam, uintptr_t *result)
{
    char key[1024], line[4096];
    const char *hive_name = hive - HKEY_CLASSES_ROOT < 7 ? hives[hive - HKEY_CLASSES_ROOT] : "";
    /* As on 64-bit Windows, the 32-bit view of HKLM\Software\X lies at HKLM\Software\WOW6432Node\X. */
    if ((sam & KEY_WOW64_32KEY) && hive == HKEY_LOCAL_MACHINE && strncasecmp(sub_key, "Software\\", 9) == 0)
        snprintf(key, sizeof key, "%s\\Software\\WOW6432Node\\%s", hive_name, sub_key + 9);
    else
        snprintf(key, sizeof key, "%s\\%s", hive_name, sub_key);
    trim(key);
    FILE *file = open_key(key, line, sizeof line);
    if (!file)
        return ERROR_FILE_NOT_FOUND;
    fclose(file);
    *result = (uintptr_t)strdup(key);
    return 0;
}

int RegQueryValueEx(uintptr_t key, const char *name, int reserved, uint32_t *type, char *data, int *size)
{
    char line[4096];
    size_t length = strlen(name);
    int status = ERROR_FILE_NOT_FOUND;
    FILE *file = open_key((const char *)key, line, sizeof line);
    while (file && fgets(line, sizeof line, file) && line[0] != '[') {
        char *end = strrchr(line, '"');
        if (line[0] == '"' && strncasecmp(line + 1, name, length) == 0
                && strncmp(line + 1 + length, "\"=\"", 3) == 0 && end > line + length + 3) {
            *end = '\0';
            int needed = (int)strlen(line + length + 4) + 1;
            status = needed > *size ? ERROR_MORE_DATA : 0;
            if (status == 0)
                memcpy(data, line + length + 4, needed);
            *type = REG_SZ;
            *size = needed;
            break;
        }
    }
    if (file)
        fclose(file);
    return status;
}

int RegCloseKey(uintptr_t key)
{
    free((void *)key);
    return 0;
}
