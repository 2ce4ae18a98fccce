/* Stand-in for WFNativeLib.dll, the workflow's native compression library (not available here): Compress,
 * UnCompress, IsCompressBuffer and ParseError as the admin and 016's CompressionHelper declare them, compressing
 * for real with zlib. A compressed buffer is one zlib stream (RFC 1950). Output buffers come from malloc: the
 * callers free them with Marshal.FreeHGlobal (free under Mono). */
#include <stdlib.h>
#include <string.h>
#include <stdint.h>
#include <zlib.h>

enum { ERR_NONE = 0, ERR_ARGUMENT = 1, ERR_MEMORY = 2, ERR_DATA = 3, ERR_FORMAT = 4 };

/* Inflates a whole zlib stream into a malloc'd buffer; Z_OK only when the stream ends exactly at the input's end. */
static int inflate_all(const unsigned char *src, uint32_t srcLen, unsigned char **out, uint32_t *outLen)
{
    z_stream z;
    size_t cap = srcLen * 4 + 64;
    unsigned char *buf = malloc(cap);
    int rc;
    if (buf == NULL) return Z_MEM_ERROR;
    memset(&z, 0, sizeof z);
    if (inflateInit(&z) != Z_OK) { free(buf); return Z_MEM_ERROR; }
    z.next_in = (unsigned char *)src;
    z.avail_in = srcLen;
    do {
        if (z.total_out == cap) {
            unsigned char *bigger = realloc(buf, cap * 2);
            if (bigger == NULL) { rc = Z_MEM_ERROR; break; }
            buf = bigger;
            cap *= 2;
        }
        z.next_out = buf + z.total_out;
        z.avail_out = cap - z.total_out;
        rc = inflate(&z, Z_NO_FLUSH);
    } while (rc == Z_OK || (rc == Z_BUF_ERROR && z.avail_out == 0));
    inflateEnd(&z);
    if (rc != Z_STREAM_END || z.avail_in != 0) { free(buf); return rc == Z_MEM_ERROR ? Z_MEM_ERROR : Z_DATA_ERROR; }
    *out = buf;
    *outLen = z.total_out;
    return Z_OK;
}

/* True for a buffer that is one whole zlib stream (what Compress makes). */
int IsCompressBuffer(const unsigned char *buffer, uint32_t len)
{
    unsigned char *out;
    uint32_t n;
    if (buffer == NULL || len < 6 || (buffer[0] & 0x0F) != 8 || ((buffer[0] << 8) | buffer[1]) % 31 != 0) return 0;
    if (inflate_all(buffer, len, &out, &n) != Z_OK) return 0;
    free(out);
    return 1;
}

int Compress(unsigned char **dest, uint32_t *destLen, const unsigned char *src, uint32_t srcLen, int32_t *err)
{
    *dest = NULL;
    if (src == NULL && srcLen > 0) { *err = ERR_ARGUMENT; return 0; }
    uLongf size = compressBound(srcLen);
    unsigned char *out = malloc(size);
    if (out == NULL) { *err = ERR_MEMORY; return 0; }
    if (compress2(out, &size, src, srcLen, Z_BEST_COMPRESSION) != Z_OK) { free(out); *err = ERR_DATA; return 0; }
    *dest = out;
    *destLen = size;
    *err = ERR_NONE;
    return 1;
}

int UnCompress(unsigned char **dest, uint32_t *destLen, const unsigned char *src, uint32_t srcLen, int32_t *err)
{
    *dest = NULL;
    if (src == NULL || srcLen < 6 || (src[0] & 0x0F) != 8 || ((src[0] << 8) | src[1]) % 31 != 0) { *err = ERR_FORMAT; return 0; }
    int rc = inflate_all(src, srcLen, dest, destLen);
    if (rc != Z_OK) { *err = rc == Z_MEM_ERROR ? ERR_MEMORY : ERR_DATA; return 0; }
    *err = ERR_NONE;
    return 1;
}

/* The text of an error code; the marshaller frees the returned string. */
char *ParseError(int32_t error)
{
    static const char *texts[] = { "No error", "Invalid argument", "Out of memory", "Corrupt or invalid data", "Not a compressed buffer" };
    return strdup(error >= 0 && error <= ERR_FORMAT ? texts[error] : "Unknown error");
}
