/* Stand-in for WFNativeLib.dll, the workflow's native compression library (not available here): Compress,
 * UnCompress, IsCompressBuffer and ParseError as the admin and 016's CompressionHelper declare them, compressing
 * for real with zlib. A compressed buffer is "WFZ1", the original length (4 bytes, little-endian), then a zlib
 * stream. Output buffers come from malloc: the callers free them with Marshal.FreeHGlobal (free under Mono). */
#include <stdlib.h>
#include <string.h>
#include <stdint.h>
#include <zlib.h>

#define HEADER 8
enum { ERR_NONE = 0, ERR_ARGUMENT = 1, ERR_MEMORY = 2, ERR_DATA = 3, ERR_FORMAT = 4 };

static void put32(unsigned char *p, uint32_t v) { p[0] = v; p[1] = v >> 8; p[2] = v >> 16; p[3] = v >> 24; }
static uint32_t get32(const unsigned char *p) { return p[0] | (p[1] << 8) | (p[2] << 16) | ((uint32_t)p[3] << 24); }

int IsCompressBuffer(const unsigned char *buffer, uint32_t len)
{
    return buffer != NULL && len >= HEADER + 2 && memcmp(buffer, "WFZ1", 4) == 0;
}

int Compress(unsigned char **dest, uint32_t *destLen, const unsigned char *src, uint32_t srcLen, int32_t *err)
{
    *dest = NULL;
    if (src == NULL && srcLen > 0) { *err = ERR_ARGUMENT; return 0; }
    uLongf size = compressBound(srcLen);
    unsigned char *out = malloc(HEADER + size);
    if (out == NULL) { *err = ERR_MEMORY; return 0; }
    if (compress2(out + HEADER, &size, src, srcLen, Z_BEST_COMPRESSION) != Z_OK) { free(out); *err = ERR_DATA; return 0; }
    memcpy(out, "WFZ1", 4);
    put32(out + 4, srcLen);
    *dest = out;
    *destLen = HEADER + size;
    *err = ERR_NONE;
    return 1;
}

int UnCompress(unsigned char **dest, uint32_t *destLen, const unsigned char *src, uint32_t srcLen, int32_t *err)
{
    *dest = NULL;
    if (!IsCompressBuffer(src, srcLen)) { *err = ERR_FORMAT; return 0; }
    uLongf size = get32(src + 4);
    unsigned char *out = malloc(size > 0 ? size : 1);
    if (out == NULL) { *err = ERR_MEMORY; return 0; }
    if (uncompress(out, &size, src + HEADER, srcLen - HEADER) != Z_OK || size != get32(src + 4)) { free(out); *err = ERR_DATA; return 0; }
    *dest = out;
    *destLen = size;
    *err = ERR_NONE;
    return 1;
}

/* The text of an error code; the marshaller frees the returned string. */
char *ParseError(int32_t error)
{
    static const char *texts[] = { "No error", "Invalid argument", "Out of memory", "Corrupt or invalid data", "Not a compressed buffer" };
    return strdup(error >= 0 && error <= ERR_FORMAT ? texts[error] : "Unknown error");
}
