/*
 * Stand-in for InstallDllSupport.dll, the installer's native helper whose SetFilePermissions
 * grants full access on a path. Built with gcc into InstallDllSupport.dll beside
 * InstallSupport.exe. This host has no access lists, so it grants everyone read, write and
 * execute (chmod a+rwx). The path comes as UTF-16 and may use backslashes, as Windows paths do;
 * a missing path is left alone.
 */
#include <stddef.h>
#include <stdint.h>
#include <sys/stat.h>

#define MAX_PATH_BYTES 4096

static void to_utf8(const uint16_t *in, char *out, size_t size)
{
    size_t n = 0;
    while (*in && n + 4 < size) {
        uint32_t c = *in++;
        if (c >= 0xD800 && c < 0xDC00 && *in >= 0xDC00 && *in < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (*in++ - 0xDC00);
        if (c == '\\')
            c = '/';
        if (c < 0x80) {
            out[n++] = (char)c;
        } else if (c < 0x800) {
            out[n++] = (char)(0xC0 | (c >> 6));
            out[n++] = (char)(0x80 | (c & 0x3F));
        } else if (c < 0x10000) {
            out[n++] = (char)(0xE0 | (c >> 12));
            out[n++] = (char)(0x80 | ((c >> 6) & 0x3F));
            out[n++] = (char)(0x80 | (c & 0x3F));
        } else {
            out[n++] = (char)(0xF0 | (c >> 18));
            out[n++] = (char)(0x80 | ((c >> 12) & 0x3F));
            out[n++] = (char)(0x80 | ((c >> 6) & 0x3F));
            out[n++] = (char)(0x80 | (c & 0x3F));
        }
    }
    out[n] = '\0';
}

void SetFilePermissions(const uint16_t *path, uint32_t permissions)
{
    char file[MAX_PATH_BYTES];
    struct stat status;

    (void)permissions;
    to_utf8(path, file, sizeof file);
    if (stat(file, &status) == 0)
        chmod(file, status.st_mode | S_IRWXU | S_IRWXG | S_IRWXO);
}
