/* Stand-in for the host's native LuaApi.dll, the host's string resources: GetString(path) looks the
   path up in LuaApi.strings beside this library, one path=text line each, and answers "" for a path
   that file lacks. Built with gcc as libLuaApi.so, where Mono finds it for "LuaApi.dll". */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <libgen.h>
#include <stdio.h>
#include <string.h>

static char text[4096];

const char *GetString(const char *path)
{
    Dl_info info;
    char dir[4096], file[4096], line[4096];
    size_t length = strlen(path);
    FILE *strings;

    text[0] = '\0';
    if (!dladdr((void *)GetString, &info))
        return text;
    snprintf(dir, sizeof dir, "%s", info.dli_fname);
    snprintf(file, sizeof file, "%s/LuaApi.strings", dirname(dir));
    strings = fopen(file, "r");
    if (!strings)
        return text;
    while (fgets(line, sizeof line, strings))
    {
        if (strncmp(line, path, length) == 0 && line[length] == '=')
        {
            line[strcspn(line, "\r\n")] = '\0';
            snprintf(text, sizeof text, "%s", line + length + 1);
            break;
        }
    }
    fclose(strings);
    return text;
}
