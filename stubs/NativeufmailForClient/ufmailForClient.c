/* Stand-in for the client mail library ufmailForClient.dll (Windows only, not available here).
 * Exports what the message center calls: GetSetupInfo (the client's mail setup), IniSend, AddFile, SendMail
 * and CloseSend. The setup is read from a settings file of key=value lines: the path in the environment variable
 * UFMAIL_SETTINGS, else ufmailForClient.ini beside this library. Keys: Setup, Smtp, SmtpPort, Pop3, Pop3Port,
 * User, Password, UserAddr, Charset, SSL, SenderName. SendMail speaks plain SMTP to Smtp:SmtpPort (no TLS), with
 * AUTH LOGIN when User is set, and sends the body and the added files as a MIME message. Strings come in as UTF-8
 * (Mono's marshalling of LPTStr); the setup strings go out as UTF-16LE, as the caller decodes them.
 * Built with -DUFMAIL8, the same source stands in for the server's ufmail8.dll, whose callers pass UTF-16 strings
 * (LPWStr): its settings come from UFMAIL8_SETTINGS, else ufmail8.ini beside the library. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <netdb.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <unistd.h>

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

#ifdef UFMAIL8
#define SETTINGS_ENV "UFMAIL8_SETTINGS"
#define SETTINGS_FILE "ufmail8.ini"
#define AddFile AddFileUtf8
#define SendMail SendMailUtf8
#else
#define SETTINGS_ENV "UFMAIL_SETTINGS"
#define SETTINGS_FILE "ufmailForClient.ini"
#endif

#define MAX_FILES 32
static char *files[MAX_FILES];
static int nfiles;

/* The value of key in the settings file, copied into out ("" when missing). */
static void setting(const char *key, char *out, size_t size)
{
    char path[1024], line[1024];
    const char *env = getenv(SETTINGS_ENV);
    out[0] = 0;
    if (env && *env) {
        snprintf(path, sizeof path, "%s", env);
    } else {
        Dl_info info;
        if (!dladdr((void *)setting, &info) || !info.dli_fname) return;
        snprintf(path, sizeof path, "%s", info.dli_fname);
        char *slash = strrchr(path, '/');
        snprintf(slash ? slash + 1 : path, sizeof path - (slash ? slash + 1 - path : 0), SETTINGS_FILE);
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

/* UTF-8 to UTF-16LE into a fixed byte array (BMP only), zero-filled. */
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

int IniSend(void)
{
    while (nfiles > 0) free(files[--nfiles]);
    return 1;
}

int AddFile(const char *fileName)
{
    if (nfiles >= MAX_FILES || !fileName) return 0;
    char *copy = strdup(fileName);
    for (char *c = copy; *c; c++)
        if (*c == '\\') *c = '/'; /* Windows paths from the caller */
    files[nfiles++] = copy;
    return 1;
}

int CloseSend(void)
{
    return IniSend();
}

static const char b64[] = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/";

/* Base64 of data, in lines of 76 characters ending in CRLF; the caller frees it. */
static char *base64(const unsigned char *data, size_t len)
{
    char *out = malloc(len * 4 / 3 + len / 57 * 2 + 8), *p = out;
    for (size_t i = 0; i < len; i += 3) {
        unsigned v = data[i] << 16 | (i + 1 < len ? data[i + 1] << 8 : 0) | (i + 2 < len ? data[i + 2] : 0);
        *p++ = b64[v >> 18 & 63];
        *p++ = b64[v >> 12 & 63];
        *p++ = i + 1 < len ? b64[v >> 6 & 63] : '=';
        *p++ = i + 2 < len ? b64[v & 63] : '=';
        if ((i / 3 + 1) % 19 == 0 || i + 3 >= len) { *p++ = '\r'; *p++ = '\n'; }
    }
    *p = 0;
    return out;
}

static int sock_send(int fd, const char *s)
{
    size_t len = strlen(s);
    while (len > 0) {
        ssize_t n = send(fd, s, len, 0);
        if (n <= 0) return 0;
        s += n;
        len -= n;
    }
    return 1;
}

/* Reads one (possibly multi-line) reply; returns its code, with the text in buf. */
static int reply(int fd, char *buf, size_t size)
{
    size_t n = 0;
    for (;;) {
        ssize_t r = recv(fd, buf + n, size - n - 1, 0);
        if (r <= 0) return 0;
        n += r;
        buf[n] = 0;
        char *last = buf, *nl;
        while ((nl = strstr(last, "\r\n")) && nl[2]) last = nl + 2;
        if (strstr(last, "\r\n") && strlen(last) >= 4 && last[3] == ' ') return atoi(last);
        if (n >= size - 1) return 0;
    }
}

static int command(int fd, const char *line, int expect, char *buf, size_t size)
{
    if (line && !sock_send(fd, line)) return 0;
    int code = reply(fd, buf, size);
    return code / 100 == expect / 100;
}

static void fail(char *serror, const char *what, const char *buf)
{
    if (serror) snprintf(serror, 255, "%s: %.200s", what, buf ? buf : "");
}

int SendMail(int sendType, const char *sAddress, const char *sContentType, const char *sContentValue,
             const char *sTopic, char *serror)
{
    char host[256], port[16], from[256], user[128], pass[128], buf[2048], line[1024];
    (void)sendType;
    if (serror) serror[0] = 0;
    setting("Smtp", host, sizeof host);
    setting("SmtpPort", port, sizeof port);
    setting("UserAddr", from, sizeof from);
    setting("User", user, sizeof user);
    setting("Password", pass, sizeof pass);
    if (!host[0]) { fail(serror, "no SMTP server is set", NULL); return 0; }
    if (!port[0]) snprintf(port, sizeof port, "25");
    if (!from[0]) snprintf(from, sizeof from, "%s", user);

    struct addrinfo hints = {0}, *ai;
    hints.ai_socktype = SOCK_STREAM;
    if (getaddrinfo(host, port, &hints, &ai) != 0) { fail(serror, "unknown SMTP server", host); return 0; }
    int fd = socket(ai->ai_family, ai->ai_socktype, ai->ai_protocol);
    if (fd < 0 || connect(fd, ai->ai_addr, ai->ai_addrlen) != 0) {
        freeaddrinfo(ai);
        if (fd >= 0) close(fd);
        fail(serror, "cannot connect to the SMTP server", host);
        return 0;
    }
    freeaddrinfo(ai);

    int ok = command(fd, NULL, 220, buf, sizeof buf) && command(fd, "EHLO localhost\r\n", 250, buf, sizeof buf);
    if (ok && user[0] && strstr(buf, "AUTH")) {
        char *u = base64((unsigned char *)user, strlen(user)), *p = base64((unsigned char *)pass, strlen(pass));
        ok = command(fd, "AUTH LOGIN\r\n", 334, buf, sizeof buf) && command(fd, u, 334, buf, sizeof buf)
             && command(fd, p, 235, buf, sizeof buf);
        free(u);
        free(p);
    }
    if (ok) { snprintf(line, sizeof line, "MAIL FROM:<%s>\r\n", from); ok = command(fd, line, 250, buf, sizeof buf); }
    if (ok) { snprintf(line, sizeof line, "RCPT TO:<%s>\r\n", sAddress); ok = command(fd, line, 250, buf, sizeof buf); }
    if (ok) ok = command(fd, "DATA\r\n", 354, buf, sizeof buf);
    if (ok) {
        const char *topic = sTopic ? sTopic : "", *body = sContentValue ? sContentValue : "";
        char *subject = base64((const unsigned char *)topic, strlen(topic)), *text;
        char *w = subject;
        for (char *r = subject; *r; r++)
            if (*r != '\r' && *r != '\n') *w++ = *r;
        *w = 0;
        snprintf(line, sizeof line,
                 "From: <%s>\r\nTo: <%s>\r\nSubject: =?UTF-8?B?%s?=\r\nMIME-Version: 1.0\r\n"
                 "Content-Type: multipart/mixed; boundary=\"ufmail-part\"\r\n\r\n"
                 "--ufmail-part\r\nContent-Type: %s; charset=utf-8\r\nContent-Transfer-Encoding: base64\r\n\r\n",
                 from, sAddress, subject, sContentType && *sContentType ? sContentType : "text/plain");
        free(subject);
        text = base64((const unsigned char *)body, strlen(body));
        ok = sock_send(fd, line) && sock_send(fd, text);
        free(text);
        for (int i = 0; ok && i < nfiles; i++) {
            FILE *f = fopen(files[i], "rb");
            if (!f) continue;
            fseek(f, 0, SEEK_END);
            long len = ftell(f);
            fseek(f, 0, SEEK_SET);
            unsigned char *data = malloc(len > 0 ? len : 1);
            size_t got = fread(data, 1, len, f);
            fclose(f);
            const char *name = strrchr(files[i], '/');
            name = name ? name + 1 : files[i];
            snprintf(line, sizeof line,
                     "--ufmail-part\r\nContent-Type: application/octet-stream; name=\"%s\"\r\n"
                     "Content-Disposition: attachment; filename=\"%s\"\r\nContent-Transfer-Encoding: base64\r\n\r\n",
                     name, name);
            text = base64(data, got);
            ok = sock_send(fd, line) && sock_send(fd, text);
            free(text);
            free(data);
        }
        ok = ok && command(fd, "--ufmail-part--\r\n.\r\n", 250, buf, sizeof buf);
    }
    if (!ok) fail(serror, "the SMTP server refused the mail", buf);
    sock_send(fd, "QUIT\r\n");
    close(fd);
    return ok ? 1 : 0;
}

#ifdef UFMAIL8
#undef AddFile
#undef SendMail

/* UTF-16 (BMP) to a new UTF-8 string; the caller frees it. */
static char *utf8(const unsigned short *w)
{
    size_t n = 0;
    while (w && w[n]) n++;
    char *out = malloc(n * 3 + 1), *p = out;
    for (size_t i = 0; i < n; i++) {
        unsigned c = w[i];
        if (c < 0x80) *p++ = c;
        else if (c < 0x800) { *p++ = 0xC0 | c >> 6; *p++ = 0x80 | (c & 0x3F); }
        else { *p++ = 0xE0 | c >> 12; *p++ = 0x80 | (c >> 6 & 0x3F); *p++ = 0x80 | (c & 0x3F); }
    }
    *p = 0;
    return out;
}

int AddFile(const unsigned short *fileName)
{
    char *name = utf8(fileName);
    int r = AddFileUtf8(name);
    free(name);
    return r;
}

/* serror: the caller's buffer of 200 UTF-16 characters; the message is ASCII. */
int SendMail(int sendType, const unsigned short *sAddress, const unsigned short *sContentType,
             const unsigned short *sContentValue, const unsigned short *sTopic, unsigned short *serror)
{
    char *a = utf8(sAddress), *t = utf8(sContentType), *v = utf8(sContentValue), *s = utf8(sTopic), err[256] = "";
    int r = SendMailUtf8(sendType, a, t, v, s, err), i;
    for (i = 0; serror && err[i] && i < 199; i++) serror[i] = (unsigned char)err[i];
    if (serror) serror[i] = 0;
    free(a); free(t); free(v); free(s);
    return r;
}
#endif
