/* Stand-in for shlwapi.dll's SHCreateStreamOnFile: a COM IStream over a file, which the ISO writer
 * opens to copy the built image into (and the file-system image stand-in reads its image from).
 * Read, Write, Seek, SetSize, CopyTo, Commit and Stat work on the file (Commit flushes it; the last
 * Release closes it); the rest answer E_NOTIMPL. Built to
 * libshlwapi.so off Windows; Mono hands the file name over as UTF-16 (CharSet.Unicode). */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>

#define S_OK 0
#define E_NOTIMPL ((int32_t)0x80004001)
#define E_NOINTERFACE ((int32_t)0x80004002)
#define STG_E_FILENOTFOUND ((int32_t)0x80030002)
#define STG_E_WRITEFAULT ((int32_t)0x8003001D)
#define STGM_WRITE 0x1
#define STGM_READWRITE 0x2
#define STGM_CREATE 0x1000

typedef struct FileStream FileStream;
typedef struct {
    int32_t (*QueryInterface)(FileStream *, const void *, void **);
    uint32_t (*AddRef)(FileStream *);
    uint32_t (*Release)(FileStream *);
    int32_t (*Read)(FileStream *, void *, uint32_t, uint32_t *);
    int32_t (*Write)(FileStream *, const void *, uint32_t, uint32_t *);
    int32_t (*Seek)(FileStream *, int64_t, uint32_t, uint64_t *);
    int32_t (*SetSize)(FileStream *, uint64_t);
    int32_t (*CopyTo)(FileStream *, void *, uint64_t, uint64_t *, uint64_t *);
    int32_t (*Commit)(FileStream *, uint32_t);
    int32_t (*Revert)(FileStream *);
    int32_t (*LockRegion)(FileStream *, uint64_t, uint64_t, uint32_t);
    int32_t (*UnlockRegion)(FileStream *, uint64_t, uint64_t, uint32_t);
    int32_t (*Stat)(FileStream *, void *, uint32_t);
    int32_t (*Clone)(FileStream *, void **);
} IStreamVtbl;

struct FileStream {
    const IStreamVtbl *vtbl;
    uint32_t refs;
    FILE *file;
};

/* IUnknown {00000000-0000-0000-C000-000000000046} and IStream {0000000C-0000-0000-C000-000000000046}
 * differ only in their first four bytes. */
static const unsigned char com_tail[12] = { 0, 0, 0, 0, 0xC0, 0, 0, 0, 0, 0, 0, 0x46 };

static int32_t fs_query(FileStream *s, const void *iid, void **out)
{
    const unsigned char *g = iid;
    uint32_t first = g[0] | g[1] << 8 | g[2] << 16 | (uint32_t)g[3] << 24;
    if ((first == 0 || first == 0xC) && memcmp(g + 4, com_tail, 12) == 0) {
        s->refs++;
        *out = s;
        return S_OK;
    }
    *out = NULL;
    return E_NOINTERFACE;
}
static uint32_t fs_addref(FileStream *s) { return ++s->refs; }
static uint32_t fs_release(FileStream *s)
{
    uint32_t left = --s->refs;
    if (left == 0) { fclose(s->file); free(s); }
    return left;
}
static int32_t fs_read(FileStream *s, void *buf, uint32_t cb, uint32_t *done)
{
    size_t n = fread(buf, 1, cb, s->file);
    if (done) *done = (uint32_t)n;
    return S_OK;
}
static int32_t fs_write(FileStream *s, const void *buf, uint32_t cb, uint32_t *done)
{
    size_t n = fwrite(buf, 1, cb, s->file);
    if (done) *done = (uint32_t)n;
    return n == cb ? S_OK : STG_E_WRITEFAULT;
}
static int32_t fs_seek(FileStream *s, int64_t move, uint32_t origin, uint64_t *pos)
{
    if (fseeko(s->file, move, origin == 0 ? SEEK_SET : origin == 1 ? SEEK_CUR : SEEK_END) != 0)
        return STG_E_WRITEFAULT;
    if (pos) *pos = (uint64_t)ftello(s->file);
    return S_OK;
}
static int32_t fs_setsize(FileStream *s, uint64_t size)
{
    fflush(s->file);
    return ftruncate(fileno(s->file), (off_t)size) == 0 ? S_OK : STG_E_WRITEFAULT;
}
/* Copies through the destination's own Write, so any IStream can take the bytes. */
static int32_t fs_copyto(FileStream *s, void *dst, uint64_t cb, uint64_t *r, uint64_t *w)
{
    FileStream *d = dst;
    char buf[65536];
    uint64_t total = 0;
    int32_t hr = S_OK;
    while (total < cb) {
        size_t want = cb - total < sizeof buf ? (size_t)(cb - total) : sizeof buf;
        size_t n = fread(buf, 1, want, s->file);
        uint32_t written = 0;
        if (n == 0) break;
        hr = d->vtbl->Write(d, buf, (uint32_t)n, &written);
        total += written;
        if (hr != S_OK) break;
    }
    if (r) *r = total;
    if (w) *w = total;
    return hr;
}
static int32_t fs_commit(FileStream *s, uint32_t flags) { return fflush(s->file) == 0 ? S_OK : STG_E_WRITEFAULT; }
static int32_t fs_revert(FileStream *s) { return E_NOTIMPL; }
static int32_t fs_lock(FileStream *s, uint64_t o, uint64_t cb, uint32_t t) { return E_NOTIMPL; }
static int32_t fs_stat(FileStream *s, void *statstg, uint32_t flags)
{
    /* STATSTG: pwcsName (pointer), type (int), then cbSize (int64) at offset 16 on 64-bit. */
    struct stat st;
    fflush(s->file);
    fstat(fileno(s->file), &st);
    memset(statstg, 0, 80);
    ((int32_t *)statstg)[sizeof(void *) / 4] = 2; /* STGTY_STREAM */
    memcpy((char *)statstg + (sizeof(void *) == 8 ? 16 : 8), &(int64_t){ st.st_size }, 8);
    return S_OK;
}
static int32_t fs_clone(FileStream *s, void **out) { *out = NULL; return E_NOTIMPL; }

static const IStreamVtbl file_stream_vtbl = {
    fs_query, fs_addref, fs_release, fs_read, fs_write, fs_seek, fs_setsize, fs_copyto,
    fs_commit, fs_revert, fs_lock, fs_lock, fs_stat, fs_clone
};

/* UTF-16 to UTF-8, for the characters of the Basic Multilingual Plane. */
static void to_utf8(const uint16_t *w, char *out, size_t size)
{
    size_t n = 0;
    for (; *w && n + 4 < size; w++) {
        if (*w < 0x80) out[n++] = (char)*w;
        else if (*w < 0x800) { out[n++] = (char)(0xC0 | *w >> 6); out[n++] = (char)(0x80 | (*w & 0x3F)); }
        else { out[n++] = (char)(0xE0 | *w >> 12); out[n++] = (char)(0x80 | (*w >> 6 & 0x3F)); out[n++] = (char)(0x80 | (*w & 0x3F)); }
    }
    out[n] = 0;
}

uint32_t SHCreateStreamOnFile(const uint16_t *file, uint32_t mode, void **stream)
{
    char path[4096];
    const char *how = (mode & STGM_CREATE) ? "w+b" : (mode & (STGM_WRITE | STGM_READWRITE)) ? "r+b" : "rb";
    FileStream *s;
    FILE *f;
    *stream = NULL;
    to_utf8(file, path, sizeof path);
    f = fopen(path, how);
    if (f == NULL)
        return (uint32_t)STG_E_FILENOTFOUND;
    s = malloc(sizeof *s);
    s->vtbl = &file_stream_vtbl;
    s->refs = 1;
    s->file = f;
    *stream = s;
    return S_OK;
}
