/*
 * Stand-in for the Windows ini API of kernel32 (GetPrivateProfileString and
 * WritePrivateProfileString), which Mono does not have. Built into libkernel32.so beside
 * seltaRen.exe, where Mono looks for "kernel32". Strings arrive as UTF-8.
 * Names are matched case-insensitively, a value is split at the first '=', a missing
 * key gives the default, and a write creates the section and key when they are missing.
 */
#include <ctype.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

#define MAX_LINES 4096

static char *map_path(const char *file)
{
    char *p = strdup(file), *c;
    const char *iomap = getenv("MONO_IOMAP");
    if (iomap && *iomap)
        for (c = p; *c; c++)
            if (*c == '\\') *c = '/';
    return p;
}

static char *trim(char *s)
{
    char *e;
    while (isspace((unsigned char)*s)) s++;
    e = s + strlen(s);
    while (e > s && isspace((unsigned char)e[-1])) *--e = 0;
    return s;
}

/* reads the file into lines (without their line ends); returns the count, -1 if missing */
static int read_lines(const char *path, char **lines, int *crlf)
{
    FILE *f = fopen(path, "rb");
    char buf[4096];
    int n = 0;
    *crlf = 0;
    if (!f) return -1;
    while (n < MAX_LINES && fgets(buf, sizeof buf, f)) {
        size_t len = strlen(buf);
        if (len && buf[len - 1] == '\n') buf[--len] = 0;
        if (len && buf[len - 1] == '\r') { buf[--len] = 0; *crlf = 1; }
        lines[n++] = strdup(buf);
    }
    fclose(f);
    return n;
}

/* the section name if line is "[name]", else NULL (written into tmp) */
static char *section_of(const char *line, char *tmp, size_t size)
{
    char *s, *e;
    snprintf(tmp, size, "%s", line);
    s = trim(tmp);
    if (*s != '[') return NULL;
    e = strchr(s, ']');
    if (!e) return NULL;
    *e = 0;
    return trim(s + 1);
}

/* the key of "key=value" (written into tmp), its value through *value */
static char *key_of(const char *line, char *tmp, size_t size, char **value)
{
    char *s, *eq;
    snprintf(tmp, size, "%s", line);
    s = trim(tmp);
    if (*s == ';' || *s == '[') return NULL;
    eq = strchr(s, '=');
    if (!eq) return NULL;
    *eq = 0;
    if (value) *value = trim(eq + 1);
    return trim(s);
}

static void free_lines(char **lines, int n)
{
    while (n-- > 0) free(lines[n]);
}

int GetPrivateProfileString(const char *app, const char *key, const char *def, char *out, int size, const char *file)
{
    static char *lines[MAX_LINES];
    char tmp[4096], result[4096];
    char *path = map_path(file), *value;
    int crlf, i, n = read_lines(path, lines, &crlf), in_section = 0, found = 0;
    size_t len;

    for (i = 0; i < n && !found; i++) {
        char *sec = section_of(lines[i], tmp, sizeof tmp), *k;
        if (sec) { in_section = strcasecmp(sec, app) == 0; continue; }
        if (!in_section) continue;
        k = key_of(lines[i], tmp, sizeof tmp, &value);
        if (k && strcasecmp(k, key) == 0) {
            len = strlen(value);
            if (len >= 2 && (value[0] == '"' || value[0] == '\'') && value[len - 1] == value[0]) {
                value[len - 1] = 0;
                value++;
            }
            snprintf(result, sizeof result, "%s", value);
            found = 1;
        }
    }
    if (!found) {
        snprintf(result, sizeof result, "%s", def ? def : "");
        len = strlen(result);
        while (len && isspace((unsigned char)result[len - 1])) result[--len] = 0;
    }
    free_lines(lines, n);
    free(path);
    if (size <= 0) return 0;
    snprintf(out, (size_t)size, "%s", result);
    return (int)strlen(out);
}

int64_t WritePrivateProfileString(const char *app, const char *key, const char *val, const char *file)
{
    static char *lines[MAX_LINES];
    char tmp[4096], entry[4096];
    char *path = map_path(file);
    int crlf, i, n = read_lines(path, lines, &crlf), in_section = 0, done = 0, last = -1;
    FILE *f;

    if (n < 0) n = 0;
    snprintf(entry, sizeof entry, "%s=%s", key, val);
    for (i = 0; i < n && !done; i++) {
        char *sec = section_of(lines[i], tmp, sizeof tmp), *k;
        if (sec) {
            if (in_section) break;
            in_section = strcasecmp(sec, app) == 0;
            if (in_section) last = i;
            continue;
        }
        if (!in_section) continue;
        if (*trim(strcpy(tmp, lines[i]))) last = i;
        k = key_of(lines[i], tmp, sizeof tmp, NULL);
        if (k && strcasecmp(k, key) == 0) {
            free(lines[i]);
            lines[i] = strdup(entry);
            done = 1;
        }
    }
    f = fopen(path, "wb");
    free(path);
    if (!f) { free_lines(lines, n); return 0; }
    for (i = 0; i < n; i++) {
        fprintf(f, "%s%s", lines[i], crlf ? "\r\n" : "\n");
        if (!done && i == last) { fprintf(f, "%s%s", entry, crlf ? "\r\n" : "\n"); done = 1; }
    }
    if (!done)
        fprintf(f, "[%s]%s%s%s", app, crlf ? "\r\n" : "\n", entry, crlf ? "\r\n" : "\n");
    fclose(f);
    free_lines(lines, n);
    return 1;
}
