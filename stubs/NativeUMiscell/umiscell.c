/* Stand-in for UMiscell.dll (Windows only), as a small Linux library (libNativeUMiscell.so, reached
 * through a dllmap in the caller's .config). Built by gcc from NativeUMiscell.targets.
 * UnlockInfo: the data source file (config.dat) is kept as plain text for runs here, so its text is
 * handed on unchanged; nothing is decoded and the key is not used. */
#include <string.h>

/* With no destination: the size the destination needs (with the ending 0); else copies the text. */
int UnlockInfo(const char *source, char *dest, unsigned int key)
{
    size_t n = source == NULL ? 0 : strlen(source);
    (void)key;
    if (dest == NULL)
        return (int)n + 1;
    if (n > 0)
        memcpy(dest, source, n);
    dest[n] = 0;
    return (int)n;
}
