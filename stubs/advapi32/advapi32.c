/* Stand-in for advapi32.dll's credential manager (CredReadW, CredWriteW, CredFree): the sign-in
 * dialog (043's CredentialsForm) reads a server's remembered user and password from it when it
 * opens, and writes them when the user asks to remember them. The credential set is kept in this
 * process's memory, generic credentials by target name; nothing is written to disk. A credential
 * that is read is handed out as one block, which CredFree frees. Built to libAdvapi32.so off
 * Windows; strings are UTF-16 (CharSet.Unicode), errors go through errno (SetLastError). */
#include <errno.h>
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define ERROR_NOT_FOUND 1168
#define ERROR_NOT_ENOUGH_MEMORY 8

typedef uint16_t wchar16;

typedef struct {
    uint32_t Flags;
    uint32_t Type;
    wchar16 *TargetName;
    wchar16 *Comment;
    uint32_t LastWritten[2];
    uint32_t CredentialBlobSize;
    uint8_t *CredentialBlob;
    uint32_t Persist;
    uint32_t AttributeCount;
    void *Attributes;
    wchar16 *TargetAlias;
    wchar16 *UserName;
} Credential;

typedef struct Entry {
    Credential *credential;
    struct Entry *next;
} Entry;

static Entry *set;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

static size_t length(const wchar16 *s)
{
    size_t n = 0;
    while (s && s[n])
        n++;
    return n;
}

static int same(const wchar16 *a, const wchar16 *b)
{
    size_t n = length(a);
    return n == length(b) && memcmp(a, b, n * sizeof(wchar16)) == 0;
}

/* Copies a string into the block at *at and moves *at past it. */
static wchar16 *place(const wchar16 *s, uint8_t **at)
{
    if (!s)
        return NULL;
    size_t size = (length(s) + 1) * sizeof(wchar16);
    wchar16 *copy = (wchar16 *)*at;
    memcpy(copy, s, size);
    *at += size;
    return copy;
}

/* The credential and its strings and blob in one block (attributes are not kept). */
static Credential *copy(const Credential *c)
{
    size_t size = sizeof(Credential) + c->CredentialBlobSize + sizeof(wchar16) * (length(c->TargetName) + length(c->Comment) + length(c->TargetAlias) + length(c->UserName) + 4);
    Credential *block = malloc(size);
    if (!block)
        return NULL;
    uint8_t *at = (uint8_t *)(block + 1);
    *block = *c;
    block->AttributeCount = 0;
    block->Attributes = NULL;
    block->CredentialBlob = c->CredentialBlobSize ? at : NULL;
    if (c->CredentialBlobSize)
        memcpy(at, c->CredentialBlob, c->CredentialBlobSize);
    at += c->CredentialBlobSize;
    block->TargetName = place(c->TargetName, &at);
    block->Comment = place(c->Comment, &at);
    block->TargetAlias = place(c->TargetAlias, &at);
    block->UserName = place(c->UserName, &at);
    return block;
}

static Entry **find(const wchar16 *target, uint32_t type)
{
    Entry **e = &set;
    while (*e && !((*e)->credential->Type == type && same((*e)->credential->TargetName, target)))
        e = &(*e)->next;
    return e;
}

int32_t CredReadW(const wchar16 *target, uint32_t type, uint32_t flags, Credential **credential)
{
    (void)flags;
    pthread_mutex_lock(&lock);
    Entry *e = *find(target, type);
    *credential = e ? copy(e->credential) : NULL;
    pthread_mutex_unlock(&lock);
    if (!*credential)
        errno = e ? ERROR_NOT_ENOUGH_MEMORY : ERROR_NOT_FOUND;
    return *credential != NULL;
}

int32_t CredWriteW(const Credential *credential, uint32_t flags)
{
    (void)flags;
    Credential *stored = copy(credential);
    if (!stored)
    {
        errno = ERROR_NOT_ENOUGH_MEMORY;
        return 0;
    }
    pthread_mutex_lock(&lock);
    Entry **e = find(credential->TargetName, credential->Type);
    if (*e)
    {
        free((*e)->credential);
        (*e)->credential = stored;
    }
    else if ((*e = calloc(1, sizeof(Entry))) != NULL)
        (*e)->credential = stored;
    pthread_mutex_unlock(&lock);
    return 1;
}

int32_t CredFree(void *buffer)
{
    free(buffer);
    return 1;
}
