/* Stand-in: the Windows DLL calls the program makes (user32, kernel32), as a small native library
 * for Mono on Linux, mapped with <dllmap> in the .config files. There is no Windows clipboard chain,
 * foreground window or icon handle here, so those calls answer as if done; the INI-file functions
 * work on the file. Strings come as UTF-16 (CharSet.Unicode). */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

typedef uint16_t wchar16;

void *SetClipboardViewer(void *hwnd) { return 0; }
int ChangeClipboardChain(void *remove, void *next) { return 1; }
void *SendMessage(void *hwnd, unsigned msg, void *wparam, void *lparam) { return 0; }
int SetForegroundWindow(void *hwnd) { return 1; }
int DestroyIcon(void *icon) { return 1; }

static char *narrow(const wchar16 *s)
{
    size_t n = 0, i = 0, o = 0;
    char *r;
    if (!s) return NULL;
    while (s[n]) n++;
    r = malloc(n * 3 + 1);
    for (i = 0; i < n; i++) {
        unsigned c = s[i];
        if (c < 0x80) r[o++] = (char)c;
        else if (c < 0x800) { r[o++] = 0xC0 | (c >> 6); r[o++] = 0x80 | (c & 0x3F); }
        else { r[o++] = 0xE0 | (c >> 12); r[o++] = 0x80 | ((c >> 6) & 0x3F); r[o++] = 0x80 | (c & 0x3F); }
    }
    r[o] = 0;
    return r;
}

static int widen(const char *s, wchar16 *out, int size)
{
    int o = 0;
    const unsigned char *p = (const unsigned char *)s;
    while (*p && o < size - 1) {
        unsigned c = *p++;
        if (c >= 0xE0 && p[0] && p[1]) { c = ((c & 0x0F) << 12) | ((p[0] & 0x3F) << 6) | (p[1] & 0x3F); p += 2; }
        else if (c >= 0xC0 && p[0]) { c = ((c & 0x1F) << 6) | (p[0] & 0x3F); p += 1; }
        out[o++] = (wchar16)c;
    }
    if (size > 0) out[o] = 0;
    return o;
}

static char *trim(char *s)
{
    char *e;
    while (*s == ' ' || *s == '\t') s++;
    e = s + strlen(s);
    while (e > s && (e[-1] == ' ' || e[-1] == '\t' || e[-1] == '\r' || e[-1] == '\n')) *--e = 0;
    return s;
}

/* Reads the file into lines; returns the count. */
static int read_lines(const char *path, char ***lines)
{
    FILE *f = fopen(path, "r");
    char buf[4096];
    int n = 0, cap = 16;
    *lines = malloc(cap * sizeof(char *));
    if (!f) return 0;
    while (fgets(buf, sizeof buf, f)) {
        if (n == cap) *lines = realloc(*lines, (cap *= 2) * sizeof(char *));
        (*lines)[n++] = strdup(trim(buf));
    }
    fclose(f);
    return n;
}

/* Finds the section header line and the key line (or -1); end is the line after the section. */
static void find(char **lines, int n, const char *section, const char *key, int *sec, int *keyline, int *end)
{
    int i, in = 0;
    *sec = *keyline = -1;
    *end = n;
    for (i = 0; i < n; i++) {
        char *l = lines[i];
        if (l[0] == '[') {
            if (in) { *end = i; return; }
            if (strlen(l) >= 2 && strncasecmp(l + 1, section, strlen(section)) == 0 && l[1 + strlen(section)] == ']') { in = 1; *sec = i; }
        } else if (in && key) {
            char *eq = strchr(l, '=');
            if (eq) {
                char name[1024];
                size_t len = eq - l < 1023 ? (size_t)(eq - l) : 1023;
                memcpy(name, l, len); name[len] = 0;
                if (strcasecmp(trim(name), key) == 0) *keyline = i;
            }
        }
    }
}

int GetPrivateProfileString(const wchar16 *section, const wchar16 *key, const wchar16 *def, wchar16 *ret, int size, const wchar16 *file)
{
    char *s = narrow(section), *k = narrow(key), *d = narrow(def), *p = narrow(file);
    char **lines;
    int n = read_lines(p, &lines), sec, kl, end, r, i;
    find(lines, n, s ? s : "", k, &sec, &kl, &end);
    r = widen(kl >= 0 ? trim(strchr(lines[kl], '=') + 1) : (d ? d : ""), ret, size);
    for (i = 0; i < n; i++) free(lines[i]);
    free(lines); free(s); free(k); free(d); free(p);
    return r;
}

int WritePrivateProfileString(const wchar16 *section, const wchar16 *key, const wchar16 *val, const wchar16 *file)
{
    char *s = narrow(section), *k = narrow(key), *v = narrow(val), *p = narrow(file);
    char **lines;
    int n = read_lines(p, &lines), sec, kl, end, i;
    FILE *f;
    find(lines, n, s, k, &sec, &kl, &end);
    f = fopen(p, "w");
    if (!f) return 0;
    for (i = 0; i < n; i++) {
        if (!k && sec >= 0 && i >= sec && i < end) continue;      /* no key: the section goes */
        if (i == kl) { if (v) fprintf(f, "%s=%s\n", k, v); continue; }
        if (i == end && sec >= 0 && kl < 0 && k && v) fprintf(f, "%s=%s\n", k, v);
        fprintf(f, "%s\n", lines[i]);
    }
    if (end == n && sec >= 0 && kl < 0 && k && v) fprintf(f, "%s=%s\n", k, v);
    if (sec < 0 && k && v) fprintf(f, "[%s]\n%s=%s\n", s, k, v);
    fclose(f);
    for (i = 0; i < n; i++) free(lines[i]);
    free(lines); free(s); free(k); free(v); free(p);
    return 1;
}
