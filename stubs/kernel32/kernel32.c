/*
 * Stand-in for Windows' kernel32 on Linux, built into libkernel32.so, which Mono loads for
 * DllImport("kernel32"). It holds only the calls that NLog.LogWrapper makes.
 */
#define _GNU_SOURCE
#include <ctype.h>
#include <stdio.h>
#include <string.h>
#include <strings.h>
#include <sys/syscall.h>
#include <unistd.h>

/* The operating system's id of the calling thread. */
unsigned int GetCurrentThreadId(void)
{
    return (unsigned int)syscall(SYS_gettid);
}

static char *trim(char *s)
{
    char *end;
    while (isspace((unsigned char)*s)) s++;
    end = s + strlen(s);
    while (end > s && isspace((unsigned char)end[-1])) *--end = '\0';
    return s;
}

/* Copies value into buffer within size characters and returns the count copied. */
static int copy_out(const char *value, char *buffer, int size)
{
    int n = (int)strlen(value);
    if (size <= 0) return 0;
    if (n > size - 1) n = size - 1;
    memcpy(buffer, value, n);
    buffer[n] = '\0';
    return n;
}

/* Reads key from [section] of the INI file at path, both matched without regard to case; gives
 * def when the file, the section or the key is missing. */
int GetPrivateProfileString(const char *section, const char *key, const char *def,
                            char *buffer, int size, const char *path)
{
    char line[4096];
    int in_section = 0;
    FILE *f = fopen(path, "r");
    if (f) {
        while (fgets(line, sizeof line, f)) {
            char *s = trim(line), *eq;
            if (*s == '[') {
                char *close = strchr(s, ']');
                if (close) *close = '\0';
                in_section = strcasecmp(trim(s + 1), section) == 0;
            } else if (in_section && (eq = strchr(s, '=')) != NULL) {
                *eq = '\0';
                if (strcasecmp(trim(s), key) == 0) {
                    fclose(f);
                    return copy_out(trim(eq + 1), buffer, size);
                }
            }
        }
        fclose(f);
    }
    return copy_out(def ? def : "", buffer, size);
}
