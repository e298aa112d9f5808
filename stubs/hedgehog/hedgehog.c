/*
 * Stand-in for the mouse and its native library "hedgehog" (see src/Device/HedgeHogDevice.cs).
 * The two mice live in the folder HEDGEHOG_DEVICE_DIR (default ./device):
 *   connected          mouse indexes that are plugged in, e.g. "0 1"; no file means both;
 *                      read at every call, so editing it plugs and unplugs
 *   device.log         one line per call: function, mouse, mode, arguments, result
 *   mouse<N>/firmware.bin   the flashed firmware; its first line is the version getFwVersion answers
 *   mouse<N>/slot<K>.cfg    the profile uploaded to slot K
 * Every call for a mouse that is not connected fails.
 */
#include <pthread.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

static const char *device_dir(void)
{
    const char *d = getenv("HEDGEHOG_DEVICE_DIR");
    return (d && *d) ? d : "./device";
}

static void make_dirs(const char *path)
{
    char buf[4096];
    snprintf(buf, sizeof buf, "%s", path);
    for (char *p = buf + 1; *p; p++)
        if (*p == '/') { *p = 0; mkdir(buf, 0755); *p = '/'; }
    mkdir(buf, 0755);
}

static void device_path(char *out, size_t n, int mouse, const char *name)
{
    if (mouse < 0) snprintf(out, n, "%s/%s", device_dir(), name);
    else snprintf(out, n, "%s/mouse%d/%s", device_dir(), mouse, name);
}

static void log_line(const char *fmt, ...) __attribute__((format(printf, 1, 2)));
static void log_line(const char *fmt, ...)
{
    char path[4096];
    make_dirs(device_dir());
    device_path(path, sizeof path, -1, "device.log");
    FILE *f = fopen(path, "a");
    if (!f) return;
    va_list ap;
    va_start(ap, fmt);
    vfprintf(f, fmt, ap);
    va_end(ap);
    fputc('\n', f);
    fclose(f);
}

static char *read_file(const char *path, long *len)
{
    FILE *f = fopen(path, "rb");
    if (!f) return NULL;
    fseek(f, 0, SEEK_END);
    long n = ftell(f);
    fseek(f, 0, SEEK_SET);
    char *buf = malloc(n + 1);
    if (buf && fread(buf, 1, n, f) != (size_t)n) { free(buf); buf = NULL; }
    fclose(f);
    if (buf) { buf[n] = 0; if (len) *len = n; }
    return buf;
}

static int write_file(const char *path, const char *data, long len)
{
    FILE *f = fopen(path, "wb");
    if (!f) return -1;
    int ok = fwrite(data, 1, len, f) == (size_t)len;
    return (fclose(f) == 0 && ok) ? 0 : -1;
}

/* Mouse 0 or 1, plugged in by the connected file (absent = both). */
static int connected(int mouse)
{
    if (mouse < 0 || mouse > 1) return 0;
    char path[4096];
    device_path(path, sizeof path, -1, "connected");
    char *text = read_file(path, NULL);
    if (!text) return 1;
    int found = 0;
    for (char *tok = strtok(text, " \t\r\n,"); tok; tok = strtok(NULL, " \t\r\n,"))
        if (atoi(tok) == mouse && tok[0] >= '0' && tok[0] <= '9') found = 1;
    free(text);
    return found;
}

/* Copies src to mouse<N>/name. */
static int copy_to_mouse(int mouse, const char *src, const char *name)
{
    long len = 0;
    char *data = src ? read_file(src, &len) : NULL;
    if (!data) return -1;
    char dir[4096], path[4096];
    snprintf(dir, sizeof dir, "%s/mouse%d", device_dir(), mouse);
    make_dirs(dir);
    device_path(path, sizeof path, mouse, name);
    int r = write_file(path, data, len);
    free(data);
    return r;
}

static float firmware_version(int mouse)
{
    char path[4096];
    device_path(path, sizeof path, mouse, "firmware.bin");
    char *text = read_file(path, NULL);
    if (!text) return 1.0f;
    float v = strtof(text, NULL);
    free(text);
    return v;
}

int doPfu(int mouse, int mode, int param, const char *file_path, unsigned int color, int led_program,
          unsigned int led_brightness, unsigned int led_speed, unsigned int button_program_index)
{
    pthread_mutex_lock(&lock);
    int res;
    if (!connected(mouse)) res = -1;
    else switch (mode)
    {
        case 0: res = 0; break;                                                   /* detect */
        case 1: res = copy_to_mouse(mouse, file_path, "firmware.bin") == 0 ? 0x30 : -2; break;
        case 2:
        {
            char name[64];
            snprintf(name, sizeof name, "slot%d.cfg", param);
            res = copy_to_mouse(mouse, file_path, name) == 0 ? 32 : -2;
            break;
        }
        case 4: case 5: case 6: case 7: res = 0; break;  /* LED, button, activate slot, polling */
        default: res = -3; break;
    }
    log_line("doPfu mouse=%d mode=%d param=%d file=%s color=0x%06x led_program=%d brightness=%u speed=%u button=%u -> %d",
             mouse, mode, param, file_path ? file_path : "-", color, led_program, led_brightness, led_speed,
             button_program_index, res);
    pthread_mutex_unlock(&lock);
    return res;
}

float getFwVersion(int mouse)
{
    pthread_mutex_lock(&lock);
    float v = connected(mouse) ? firmware_version(mouse) : -1.0f;
    log_line("getFwVersion mouse=%d -> %.2f", mouse, v);
    pthread_mutex_unlock(&lock);
    return v;
}

int testLib(int i)
{
    pthread_mutex_lock(&lock);
    log_line("testLib i=%d -> %d", i, i + 1);
    pthread_mutex_unlock(&lock);
    return i + 1;
}

/* ---- a small JSON reader: enough to find a profile by name in profile.json ---- */

static const char *ws(const char *p) { while (*p == ' ' || *p == '\t' || *p == '\r' || *p == '\n') p++; return p; }

static const char *skip_string(const char *p)
{
    for (p++; *p && *p != '"'; p++) if (*p == '\\' && p[1]) p++;
    return *p ? p + 1 : NULL;
}

/* Returns the end of the value at p, or NULL if it is malformed. */
static const char *skip_value(const char *p)
{
    p = ws(p);
    if (*p == '"') return skip_string(p);
    if (*p == '{' || *p == '[')
    {
        int depth = 0;
        for (; *p; p++)
        {
            if (*p == '"') { p = skip_string(p); if (!p) return NULL; p--; }
            else if (*p == '{' || *p == '[') depth++;
            else if ((*p == '}' || *p == ']') && --depth == 0) return p + 1;
        }
        return NULL;
    }
    while (*p && *p != ',' && *p != '}' && *p != ']' && *p != ' ' && *p != '\n' && *p != '\r' && *p != '\t') p++;
    return p;
}

/* Decodes the JSON string at p into out (UTF-8). */
static void decode_string(const char *p, char *out, size_t n)
{
    size_t k = 0;
    for (p++; *p && *p != '"' && k + 4 < n; p++)
    {
        if (*p != '\\') { out[k++] = *p; continue; }
        p++;
        switch (*p)
        {
            case 'n': out[k++] = '\n'; break;
            case 't': out[k++] = '\t'; break;
            case 'r': out[k++] = '\r'; break;
            case 'b': out[k++] = '\b'; break;
            case 'f': out[k++] = '\f'; break;
            case 'u':
            {
                unsigned c = (unsigned)strtoul((char[]){p[1], p[2], p[3], p[4], 0}, NULL, 16);
                p += 4;
                if (c < 0x80) out[k++] = (char)c;
                else if (c < 0x800) { out[k++] = (char)(0xc0 | c >> 6); out[k++] = (char)(0x80 | (c & 0x3f)); }
                else { out[k++] = (char)(0xe0 | c >> 12); out[k++] = (char)(0x80 | ((c >> 6) & 0x3f)); out[k++] = (char)(0x80 | (c & 0x3f)); }
                break;
            }
            default: out[k++] = *p; break;
        }
    }
    out[k] = 0;
}

/* The value of member `key` of the object at p, or NULL. */
static const char *member(const char *p, const char *key)
{
    if (!p) return NULL;
    p = ws(p);
    if (*p != '{') return NULL;
    p = ws(p + 1);
    char name[256];
    while (*p == '"')
    {
        decode_string(p, name, sizeof name);
        p = skip_string(p);
        if (!p) return NULL;
        p = ws(p);
        if (*p != ':') return NULL;
        p = ws(p + 1);
        if (strcmp(name, key) == 0) return p;
        p = skip_value(p);
        if (!p) return NULL;
        p = ws(p);
        if (*p == ',') p = ws(p + 1);
    }
    return NULL;
}

/* The index-th element of the array at p, or NULL. */
static const char *element(const char *p, int index)
{
    if (!p || index < 0) return NULL;
    p = ws(p);
    if (*p != '[') return NULL;
    p = ws(p + 1);
    for (int i = 0; *p && *p != ']'; i++)
    {
        if (i == index) return p;
        p = skip_value(p);
        if (!p) return NULL;
        p = ws(p);
        if (*p == ',') p = ws(p + 1);
    }
    return NULL;
}

int doPfg(const char *json_path, int mouse, const char *profile_name, const char *output_path)
{
    pthread_mutex_lock(&lock);
    int res = -1;
    char *json = connected(mouse) && json_path ? read_file(json_path, NULL) : NULL;
    const char *profiles = json ? member(element(member(json, "testData"), mouse), "profiles") : NULL;
    if (json && !profiles) res = -2;
    for (int i = 0; profiles && profile_name; i++)
    {
        const char *p = element(profiles, i);
        if (!p) { res = -3; break; }
        const char *name = member(p, "_profile_name");
        char decoded[1024];
        if (!name || *name != '"') continue;
        decode_string(name, decoded, sizeof decoded);
        if (strcmp(decoded, profile_name) != 0) continue;
        const char *end = skip_value(p);
        res = (end && output_path && write_file(output_path, p, end - p) == 0) ? 0 : -4;
        break;
    }
    free(json);
    log_line("doPfg mouse=%d json=%s profile=%s out=%s -> %d", mouse, json_path ? json_path : "-",
             profile_name ? profile_name : "-", output_path ? output_path : "-", res);
    pthread_mutex_unlock(&lock);
    return res;
}
