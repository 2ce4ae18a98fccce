/* Stand-in for ufmail8.dll, the server's native mail library (Windows only, not available here). Exports what a
 * job of the workflow admin passes through: GetSetupInfo, the mail account's setup. It is read from a settings
 * file of key=value lines: the path in the environment variable UFMAIL8_SETTINGS, else ufmail8.ini beside this
 * library. Keys: Setup (1 when the account is set up), Smtp, SmtpPort, Pop3, Pop3Port, User, Password, UserAddr,
 * Charset, SSL (0 or 1), SenderName. The strings go out as UTF-16LE, as the caller decodes them. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef struct {
    int bSetup;
    unsigned char sPop3[128];
    unsigned char sSmtp[128];
    int nPop3Port;
    int nSmtpPort;
    unsigned char sMailUser[64];
    unsigned char sMailPassword[64];
    unsigned char sPostUser[64];
    unsigned char sPostPath[256];
    unsigned char sUserAddr[256];
    unsigned char sMailCharset[64];
    int bSmtpSSL;
    unsigned char sSenderName[80];
    unsigned char sMailUser_big[256];
} SETUPINFO;

/* The value of key in the settings file, copied into out ("" when missing). */
static void setting(const char *key, char *out, size_t size)
{
    char path[1024], line[1024];
    const char *env = getenv("UFMAIL8_SETTINGS");
    out[0] = 0;
    if (env && *env) {
        snprintf(path, sizeof path, "%s", env);
    } else {
        Dl_info info;
        if (!dladdr((void *)setting, &info) || !info.dli_fname) return;
        snprintf(path, sizeof path, "%s", info.dli_fname);
        char *slash = strrchr(path, '/');
        snprintf(slash ? slash + 1 : path, sizeof path - (slash ? slash + 1 - path : 0), "ufmail8.ini");
    }
    FILE *f = fopen(path, "r");
    if (!f) return;
    size_t klen = strlen(key);
    while (fgets(line, sizeof line, f)) {
        line[strcspn(line, "\r\n")] = 0;
        if (strncmp(line, key, klen) == 0 && line[klen] == '=') {
            snprintf(out, size, "%s", line + klen + 1);
            break;
        }
    }
    fclose(f);
}

/* The setting as UTF-16LE (BMP only) in a fixed, zero-filled byte array. */
static void wide(const char *key, unsigned char *dst, size_t size)
{
    char v[512];
    const unsigned char *s = (const unsigned char *)v;
    size_t n = 0;
    setting(key, v, sizeof v);
    memset(dst, 0, size);
    while (*s && n + 2 < size) {
        unsigned c = *s++;
        if (c >= 0xE0 && s[0] && s[1]) { c = ((c & 0x0F) << 12) | ((s[0] & 0x3F) << 6) | (s[1] & 0x3F); s += 2; }
        else if (c >= 0xC0 && s[0]) { c = ((c & 0x1F) << 6) | (s[0] & 0x3F); s += 1; }
        dst[n++] = c & 0xFF;
        dst[n++] = c >> 8;
    }
}

static int number(const char *key)
{
    char v[32];
    setting(key, v, sizeof v);
    return atoi(v);
}

int GetSetupInfo(SETUPINFO *si)
{
    si->bSetup = number("Setup");
    wide("Pop3", si->sPop3, sizeof si->sPop3);
    wide("Smtp", si->sSmtp, sizeof si->sSmtp);
    si->nPop3Port = number("Pop3Port");
    si->nSmtpPort = number("SmtpPort");
    wide("User", si->sMailUser, sizeof si->sMailUser);
    wide("Password", si->sMailPassword, sizeof si->sMailPassword);
    memset(si->sPostUser, 0, sizeof si->sPostUser);
    memset(si->sPostPath, 0, sizeof si->sPostPath);
    wide("UserAddr", si->sUserAddr, sizeof si->sUserAddr);
    wide("Charset", si->sMailCharset, sizeof si->sMailCharset);
    si->bSmtpSSL = number("SSL");
    wide("SenderName", si->sSenderName, sizeof si->sSenderName);
    memset(si->sMailUser_big, 0, sizeof si->sMailUser_big);
    return si->bSetup;
}
