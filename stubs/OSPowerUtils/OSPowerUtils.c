/* Stand-in for OSPowerUtils.dll (Vista\ and XP\), the Windows power-scheme API
 * library, for running EcoTool on Linux/Mono. Mono reaches it through dllmap
 * entries in EcoTool.exe.config. Only the functions PowerSettingsManager.cs calls.
 *
 * State: a text file, $OSPOWERUTILS_FILE or else $HOME/.ospowerutils, re-read on
 * every call and rewritten on every change:
 *   active <guid>
 *   scheme <guid>\t<8 timeouts, seconds>\t<name>\t<description>
 * Without a file there is one scheme, Windows "Balanced", and it is active.
 * Strings cross the boundary as UTF-16 (LPWStr); the file holds UTF-8.
 * Build: gcc -shared -fPIC -O2 -o out/libOSPowerUtils.so stubs/OSPowerUtils/OSPowerUtils.c
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

typedef uint16_t wch;            /* Windows WCHAR; gcc's wchar_t is 4 bytes here */
#define CAP 128                  /* the caller's StringBuilder capacity */
#define MAXS 64
#define TXT 512

struct scheme { char guid[64], name[TXT], desc[TXT]; unsigned t[8]; };
static struct scheme S[MAXS];
static int n;
static char active[64];

static const char *path(void)
{
    static char p[1024];
    const char *e = getenv("OSPOWERUTILS_FILE");
    if (e && *e) return e;
    snprintf(p, sizeof p, "%s/.ospowerutils", getenv("HOME") ? getenv("HOME") : ".");
    return p;
}

static void load(void)
{
    char line[2048];
    FILE *f = fopen(path(), "r");
    n = 0;
    active[0] = 0;
    if (!f) {   /* Balanced (Typical Power Savings), Windows 7 defaults */
        struct scheme b = { "381b4222-f694-41f0-9685-ff5bb260df2e", "Balanced",
            "Automatically balances performance with energy consumption on capable hardware.",
            { 1800, 600, 1200, 0, 900, 300, 600, 64800 } };
        S[n++] = b;
        strcpy(active, b.guid);
        return;
    }
    while (n < MAXS && fgets(line, sizeof line, f)) {
        struct scheme *s = &S[n];
        char *p, *name, *desc;
        line[strcspn(line, "\r\n")] = 0;
        if (!strncmp(line, "active ", 7)) { snprintf(active, sizeof active, "%.63s", line + 7); continue; }
        if (strncmp(line, "scheme ", 7) || !(p = strchr(line + 7, '\t'))) continue;
        *p++ = 0;
        if (!(name = strchr(p, '\t'))) continue;
        *name++ = 0;
        if (!(desc = strchr(name, '\t'))) continue;
        *desc++ = 0;
        if (sscanf(p, "%u %u %u %u %u %u %u %u", &s->t[0], &s->t[1], &s->t[2], &s->t[3],
                   &s->t[4], &s->t[5], &s->t[6], &s->t[7]) != 8) continue;
        snprintf(s->guid, sizeof s->guid, "%.63s", line + 7);
        snprintf(s->name, sizeof s->name, "%s", name);
        snprintf(s->desc, sizeof s->desc, "%s", desc);
        n++;
    }
    fclose(f);
}

static void save(void)
{
    FILE *f = fopen(path(), "w");
    int i;
    if (!f) return;
    fprintf(f, "active %s\n", active);
    for (i = 0; i < n; i++)
        fprintf(f, "scheme %s\t%u %u %u %u %u %u %u %u\t%s\t%s\n", S[i].guid,
                S[i].t[0], S[i].t[1], S[i].t[2], S[i].t[3], S[i].t[4], S[i].t[5],
                S[i].t[6], S[i].t[7], S[i].name, S[i].desc);
    fclose(f);
}

static int find(const char *guid)
{
    int i;
    for (i = 0; i < n; i++)
        if (!strcasecmp(S[i].guid, guid)) return i;
    return -1;
}

/* UTF-16 -> UTF-8; tabs and line breaks become spaces (they are the file's separators) */
static void from16(const wch *w, char *o, size_t cap)
{
    size_t k = 0;
    while (w && *w && k + 5 < cap) {
        uint32_t c = *w++;
        if (c >= 0xD800 && c < 0xDC00 && *w >= 0xDC00 && *w < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (*w++ - 0xDC00);
        if (c == '\t' || c == '\n' || c == '\r') c = ' ';
        if (c < 0x80) o[k++] = c;
        else if (c < 0x800) { o[k++] = 0xC0 | c >> 6; o[k++] = 0x80 | (c & 63); }
        else if (c < 0x10000) { o[k++] = 0xE0 | c >> 12; o[k++] = 0x80 | (c >> 6 & 63); o[k++] = 0x80 | (c & 63); }
        else { o[k++] = 0xF0 | c >> 18; o[k++] = 0x80 | (c >> 12 & 63); o[k++] = 0x80 | (c >> 6 & 63); o[k++] = 0x80 | (c & 63); }
    }
    o[k] = 0;
}

/* UTF-8 -> UTF-16 into a caller buffer of CAP units, NUL-terminated */
static void to16(const char *s, wch *o)
{
    const unsigned char *u = (const unsigned char *)s;
    size_t k = 0;
    if (!o) return;
    while (*u && k + 2 < CAP) {
        uint32_t c = *u++;
        if (c >= 0xF0 && u[0] && u[1] && u[2]) { c = (c & 7) << 18 | (u[0] & 63) << 12 | (u[1] & 63) << 6 | (u[2] & 63); u += 3; }
        else if (c >= 0xE0 && u[0] && u[1]) { c = (c & 15) << 12 | (u[0] & 63) << 6 | (u[1] & 63); u += 2; }
        else if (c >= 0xC0 && u[0]) { c = (c & 31) << 6 | (u[0] & 63); u += 1; }
        if (c >= 0x10000) { c -= 0x10000; o[k++] = 0xD800 + (c >> 10); o[k++] = 0xDC00 + (c & 0x3FF); }
        else o[k++] = c;
    }
    o[k] = 0;
}

int CreateNewScheme(const wch *description, const wch *guid, int lockOnResume, const wch *name,
                    unsigned idleAc, unsigned videoAc, unsigned diskAc, unsigned hibAc,
                    unsigned idleDc, unsigned videoDc, unsigned diskDc, unsigned hibDc)
{
    char g[64];
    int i;
    (void)lockOnResume;
    from16(guid, g, sizeof g);
    if (!*g) return 0;
    load();
    if ((i = find(g)) < 0) {
        if (n == MAXS) return 0;
        i = n++;
    }
    snprintf(S[i].guid, sizeof S[i].guid, "%s", g);
    from16(name, S[i].name, TXT);
    from16(description, S[i].desc, TXT);
    S[i].t[0] = idleAc; S[i].t[1] = videoAc; S[i].t[2] = diskAc; S[i].t[3] = hibAc;
    S[i].t[4] = idleDc; S[i].t[5] = videoDc; S[i].t[6] = diskDc; S[i].t[7] = hibDc;
    strcpy(active, S[i].guid);
    save();
    return 1;
}

/* Like Windows: only a scheme that exists can become active. */
void SetScheme(const wch *id)
{
    char g[64];
    int i;
    from16(id, g, sizeof g);
    load();
    if ((i = find(g)) < 0) return;
    strcpy(active, S[i].guid);
    save();
}

/* Like Windows (powercfg -delete): the active scheme is not deleted. */
void DeleteScheme(const wch *id)
{
    char g[64];
    int i;
    from16(id, g, sizeof g);
    load();
    if ((i = find(g)) < 0 || !strcasecmp(S[i].guid, active)) return;
    S[i] = S[--n];
    save();
}

void GetActiveSchemeID(wch *currentID)
{
    load();
    to16(active, currentID);
}

int GetCurrentWindowsSettings(wch *description, wch *guid, int lockOnResume, wch *name,
                              unsigned *idleAc, unsigned *videoAc, unsigned *diskAc, unsigned *hibAc,
                              unsigned *idleDc, unsigned *videoDc, unsigned *diskDc, unsigned *hibDc)
{
    int i;
    (void)lockOnResume;
    load();
    if ((i = find(active)) < 0) {
        to16("", description); to16(active, guid); to16("", name);
        return 0;
    }
    to16(S[i].desc, description);
    to16(S[i].guid, guid);
    to16(S[i].name, name);
    *idleAc = S[i].t[0]; *videoAc = S[i].t[1]; *diskAc = S[i].t[2]; *hibAc = S[i].t[3];
    *idleDc = S[i].t[4]; *videoDc = S[i].t[5]; *diskDc = S[i].t[6]; *hibDc = S[i].t[7];
    return 1;
}
