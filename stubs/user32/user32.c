/*
 * Stand-in for Windows' User32.dll, built as libUser32.so: Mono finds it beside the assemblies.
 * Only RegisterWindowMessageA, which Ets3Helper's static constructor calls: the same number for
 * the same name, numbered from 0xC000 as Windows does for registered messages.
 */
#include <stdlib.h>
#include <string.h>

#define MAX_MESSAGES 256

static char *s_names[MAX_MESSAGES];
static unsigned int s_count = 0;

unsigned int RegisterWindowMessageA(const char *name)
{
    unsigned int i;
    if (name == NULL || name[0] == '\0')
        return 0;
    for (i = 0; i < s_count; i++)
    {
        if (strcmp(s_names[i], name) == 0)
            return 0xC000 + i;
    }
    if (s_count == MAX_MESSAGES)
        return 0;
    s_names[s_count] = strdup(name);
    return 0xC000 + s_count++;
}
