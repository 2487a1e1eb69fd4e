/* Stand-in for winmm.dll's Media Control Interface (mciSendStringW, mciGetErrorStringW), the sound
 * device AudioController records and plays through. There is no microphone or speaker here: a
 * "waveaudio" element keeps its mode, position and length per alias, recording and playing advance
 * with the clock, and "save" writes a WAV file of silence as long as what was recorded. Opening a
 * file reads its length from its WAV header (or an MP3 frame's bit rate). The multimedia timer
 * functions that cine playback paces its frames with (timeGetDevCaps, timeBeginPeriod,
 * timeEndPeriod, timeGetTime) answer from the system's monotonic clock. Built to libwinmm.so off
 * Windows; Mono hands the strings over as UTF-8 (CharSet.Auto). */
#include <ctype.h>
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <time.h>

#define MCIERR_INVALID_DEVICE_NAME 263
#define MCIERR_UNRECOGNIZED_KEYWORD 259
#define MCIERR_UNRECOGNIZED_COMMAND 261
#define MCIERR_PARAM_OVERFLOW 268
#define MCIERR_MISSING_PARAMETER 273
#define MCIERR_UNSUPPORTED_FUNCTION 274
#define MCIERR_FILE_NOT_FOUND 275
#define MCIERR_OUTOFRANGE 282
#define MCIERR_FILE_NOT_SAVED 286
#define MCIERR_DUPLICATE_ALIAS 289
#define MCIERR_NO_CLOSING_QUOTE 294
#define MCIERR_INVALID_FILE 296
#define MCIERR_NEW_REQUIRES_ALIAS 299

enum mode { STOPPED, RECORDING, PLAYING, PAUSED };
static const char *mode_names[] = { "stopped", "recording", "playing", "paused" };

struct element {
    char alias[128];
    enum mode mode, paused_mode;
    int insert;                  /* recording inserts rather than overwrites */
    long position, length;       /* milliseconds */
    struct timespec since;       /* when position was last brought up to date */
    int samples_per_sec, bits, channels;
    struct element *next;
};

static struct element *elements;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

static long elapsed_ms(struct element *e)
{
    struct timespec now;
    clock_gettime(CLOCK_MONOTONIC, &now);
    long ms = (now.tv_sec - e->since.tv_sec) * 1000 + (now.tv_nsec - e->since.tv_nsec) / 1000000;
    e->since.tv_sec += ms / 1000;
    e->since.tv_nsec += (ms % 1000) * 1000000;
    if (e->since.tv_nsec >= 1000000000) { e->since.tv_sec++; e->since.tv_nsec -= 1000000000; }
    else if (e->since.tv_nsec < 0) { e->since.tv_sec--; e->since.tv_nsec += 1000000000; }
    return ms;
}

/* Brings position and length up to now: recording grows the element, playing stops at its end. */
static void update(struct element *e)
{
    long ms = elapsed_ms(e);
    if (e->mode == RECORDING) {
        e->position += ms;
        if (e->insert) e->length += ms;
        else if (e->position > e->length) e->length = e->position;
    } else if (e->mode == PLAYING) {
        e->position += ms;
        if (e->position >= e->length) { e->position = e->length; e->mode = STOPPED; }
    }
}

static void start(struct element *e, enum mode mode)
{
    clock_gettime(CLOCK_MONOTONIC, &e->since);
    e->mode = mode;
}

static struct element *find(const char *alias)
{
    for (struct element *e = elements; e; e = e->next)
        if (strcasecmp(e->alias, alias) == 0) return e;
    return NULL;
}

/* Splits a command into words; a quoted word keeps its spaces. */
static int split(char *s, char **words, int max, int *count)
{
    int n = 0;
    while (*s) {
        while (isspace((unsigned char)*s)) s++;
        if (!*s) break;
        if (n == max) return MCIERR_PARAM_OVERFLOW;
        if (*s == '"') {
            words[n++] = ++s;
            while (*s && *s != '"') s++;
            if (!*s) return MCIERR_NO_CLOSING_QUOTE;
        } else {
            words[n++] = s;
            while (*s && !isspace((unsigned char)*s)) s++;
        }
        if (*s) *s++ = 0;
    }
    *count = n;
    return 0;
}

static int number(const char *word, long *value)
{
    char *end;
    *value = strtol(word, &end, 10);
    return *word && !*end && *value >= 0;
}

static unsigned long read_le(const unsigned char *p, int n)
{
    unsigned long v = 0;
    while (n--) v = (v << 8) | p[n];
    return v;
}

/* Length in milliseconds of a WAV file (from its data chunk) or a constant bit rate MP3 file. */
static int file_length(const char *path, long *length)
{
    static const int mpeg1[] = { 0, 32, 40, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320 };
    static const int mpeg2[] = { 0, 8, 16, 24, 32, 40, 48, 56, 64, 80, 96, 112, 128, 144, 160 };
    unsigned char h[10];
    FILE *f = fopen(path, "rb");
    if (!f) return MCIERR_FILE_NOT_FOUND;
    fseek(f, 0, SEEK_END);
    long size = ftell(f), offset = 0;
    rewind(f);
    int error = MCIERR_INVALID_FILE;
    if (fread(h, 1, 10, f) == 10 && memcmp(h, "RIFF", 4) == 0) {
        unsigned long byte_rate = 0;
        fseek(f, 12, SEEK_SET);
        while (fread(h, 1, 8, f) == 8) {
            unsigned long chunk = read_le(h + 4, 4);
            if (memcmp(h, "fmt ", 4) == 0 && chunk >= 16) {
                unsigned char fmt[16];
                if (fread(fmt, 1, 16, f) != 16) break;
                byte_rate = read_le(fmt + 8, 4);
                chunk -= 16;
            } else if (memcmp(h, "data", 4) == 0 && byte_rate) {
                *length = (long)(chunk * 1000ULL / byte_rate);
                error = 0;
                break;
            }
            fseek(f, (long)(chunk + (chunk & 1)), SEEK_CUR);
        }
    } else {
        if (memcmp(h, "ID3", 3) == 0)
            offset = 10 + ((h[6] & 0x7f) << 21 | (h[7] & 0x7f) << 14 | (h[8] & 0x7f) << 7 | (h[9] & 0x7f));
        fseek(f, offset, SEEK_SET);
        if (fread(h, 1, 4, f) == 4 && h[0] == 0xff && (h[1] & 0xe0) == 0xe0 && (h[1] & 0x06) == 0x02) {
            int index = h[2] >> 4;
            int kbps = index < 15 ? ((h[1] & 0x18) == 0x18 ? mpeg1 : mpeg2)[index] : 0;
            if (kbps) { *length = (size - offset) * 8 / kbps; error = 0; }
        }
    }
    fclose(f);
    return error;
}

static int save(struct element *e, const char *path)
{
    unsigned long block = (unsigned long)e->channels * (e->bits / 8);
    unsigned long data = (unsigned long)(e->length * (long long)e->samples_per_sec / 1000) * block;
    unsigned char h[44];
    memcpy(h, "RIFF\0\0\0\0WAVEfmt \x10\0\0\0\x01\0", 22);
    unsigned long fields[][3] = { { 4, 36 + data, 4 }, { 22, e->channels, 2 }, { 24, e->samples_per_sec, 4 },
        { 28, e->samples_per_sec * block, 4 }, { 32, block, 2 }, { 34, e->bits, 2 }, { 40, data, 4 } };
    for (size_t i = 0; i < sizeof fields / sizeof fields[0]; i++)
        for (unsigned long b = 0; b < fields[i][2]; b++) h[fields[i][0] + b] = (fields[i][1] >> (8 * b)) & 0xff;
    memcpy(h + 36, "data", 4);
    FILE *f = fopen(path, "wb");
    if (!f) return MCIERR_FILE_NOT_SAVED;
    int ok = fwrite(h, 1, 44, f) == 44;
    /* Silence: the midpoint for 8-bit unsigned samples, zero for 16-bit signed ones. */
    unsigned char silence[4096];
    memset(silence, e->bits == 8 ? 0x80 : 0, sizeof silence);
    for (unsigned long left = data; ok && left; ) {
        size_t n = left < sizeof silence ? left : sizeof silence;
        ok = fwrite(silence, 1, n, f) == n;
        left -= n;
    }
    if (fclose(f) != 0) ok = 0;
    return ok ? 0 : MCIERR_FILE_NOT_SAVED;
}

static int open_element(char **w, int n)
{
    const char *alias = NULL;
    for (int i = 2; i < n; i++) {
        if (strcasecmp(w[i], "alias") == 0 && i + 1 < n) alias = w[++i];
        else if (strcasecmp(w[i], "type") == 0 && i + 1 < n) {
            if (strcasecmp(w[++i], "waveaudio") != 0 && strcasecmp(w[i], "mpegvideo") != 0) return MCIERR_INVALID_DEVICE_NAME;
        } else if (strcasecmp(w[i], "wait") != 0 && strcasecmp(w[i], "shareable") != 0) return MCIERR_UNRECOGNIZED_KEYWORD;
    }
    int is_new = strcasecmp(w[1], "new") == 0;
    if (is_new && !alias) return MCIERR_NEW_REQUIRES_ALIAS;
    if (!alias) alias = w[1];
    if (strlen(alias) >= sizeof elements->alias) return MCIERR_PARAM_OVERFLOW;
    if (find(alias)) return MCIERR_DUPLICATE_ALIAS;
    long length = 0;
    if (!is_new) {
        int error = file_length(w[1], &length);
        if (error) return error;
    }
    struct element *e = calloc(1, sizeof *e);
    strcpy(e->alias, alias);
    e->length = length;
    e->samples_per_sec = 11025;
    e->bits = 8;
    e->channels = 1;
    e->next = elements;
    elements = e;
    return 0;
}

static int set(struct element *e, char **w, int n)
{
    for (int i = 2; i < n; i++) {
        long value;
        if (strcasecmp(w[i], "wait") == 0) continue;
        if (strcasecmp(w[i], "time") == 0 && i + 2 < n && strcasecmp(w[i + 1], "format") == 0) {
            i += 2;
            if (strcasecmp(w[i], "milliseconds") != 0 && strcasecmp(w[i], "ms") != 0) return MCIERR_UNSUPPORTED_FUNCTION;
        } else if (i + 1 < n && number(w[i + 1], &value) && value > 0) {
            if (strcasecmp(w[i], "bitspersample") == 0 && (value == 8 || value == 16)) e->bits = (int)value;
            else if (strcasecmp(w[i], "channels") == 0 && value <= 2) e->channels = (int)value;
            else if (strcasecmp(w[i], "samplespersec") == 0) e->samples_per_sec = (int)value;
            else return MCIERR_OUTOFRANGE;
            i++;
        } else return MCIERR_UNRECOGNIZED_KEYWORD;
    }
    return 0;
}

/* The words after the alias may only be the flags named, besides "wait" and "notify". */
static int flags_only(char **w, int n, const char *a, const char *b)
{
    for (int i = 2; i < n; i++)
        if (strcasecmp(w[i], "wait") != 0 && strcasecmp(w[i], "notify") != 0
            && !(a && strcasecmp(w[i], a) == 0) && !(b && strcasecmp(w[i], b) == 0))
            return MCIERR_UNRECOGNIZED_KEYWORD;
    return 0;
}

static int command(char *text, char *reply, size_t size)
{
    char *w[16];
    int n, error = split(text, w, 16, &n);
    if (error) return error;
    if (n == 0) return MCIERR_UNRECOGNIZED_COMMAND;
    if (n < 2) return MCIERR_MISSING_PARAMETER;
    if (strcasecmp(w[0], "open") == 0) return open_element(w, n);

    static const char *verbs[] = { "set", "status", "record", "play", "pause", "resume", "stop", "seek", "save", "close" };
    size_t v = 0;
    while (v < sizeof verbs / sizeof verbs[0] && strcasecmp(w[0], verbs[v]) != 0) v++;
    if (v == sizeof verbs / sizeof verbs[0]) return MCIERR_UNRECOGNIZED_COMMAND;
    struct element *e = find(w[1]);
    if (!e) return MCIERR_INVALID_DEVICE_NAME;
    update(e);

    if (strcasecmp(w[0], "set") == 0) return set(e, w, n);
    if (strcasecmp(w[0], "status") == 0) {
        if (n < 3) return MCIERR_MISSING_PARAMETER;
        if ((error = flags_only(w + 1, n - 1, NULL, NULL))) return error;
        char answer[32];
        if (strcasecmp(w[2], "mode") == 0) snprintf(answer, sizeof answer, "%s", mode_names[e->mode]);
        else if (strcasecmp(w[2], "position") == 0) snprintf(answer, sizeof answer, "%ld", e->position);
        else if (strcasecmp(w[2], "length") == 0) snprintf(answer, sizeof answer, "%ld", e->length);
        else return MCIERR_UNRECOGNIZED_KEYWORD;
        if (strlen(answer) >= size) return MCIERR_PARAM_OVERFLOW;
        strcpy(reply, answer);
        return 0;
    }
    if (strcasecmp(w[0], "record") == 0) {
        if ((error = flags_only(w, n, "overwrite", "insert"))) return error;
        e->insert = !(n > 2 && strcasecmp(w[2], "overwrite") == 0);
        start(e, RECORDING);
        return 0;
    }
    if (strcasecmp(w[0], "play") == 0) {
        if ((error = flags_only(w, n, NULL, NULL))) return error;
        start(e, e->position < e->length ? PLAYING : STOPPED);
        return 0;
    }
    if (strcasecmp(w[0], "pause") == 0) {
        if ((error = flags_only(w, n, NULL, NULL))) return error;
        if (e->mode == RECORDING || e->mode == PLAYING) { e->paused_mode = e->mode; e->mode = PAUSED; }
        return 0;
    }
    if (strcasecmp(w[0], "resume") == 0) {
        if ((error = flags_only(w, n, NULL, NULL))) return error;
        if (e->mode == PAUSED) start(e, e->paused_mode);
        return 0;
    }
    if (strcasecmp(w[0], "stop") == 0) {
        if ((error = flags_only(w, n, NULL, NULL))) return error;
        e->mode = STOPPED;
        return 0;
    }
    if (strcasecmp(w[0], "seek") == 0) {
        long to;
        if (n < 4 || strcasecmp(w[2], "to") != 0) return MCIERR_MISSING_PARAMETER;
        if ((error = flags_only(w + 2, n - 2, NULL, NULL))) return error;
        if (strcasecmp(w[3], "start") == 0) to = 0;
        else if (strcasecmp(w[3], "end") == 0) to = e->length;
        else if (!number(w[3], &to)) return MCIERR_UNRECOGNIZED_KEYWORD;
        if (to > e->length) return MCIERR_OUTOFRANGE;
        e->mode = STOPPED;
        e->position = to;
        return 0;
    }
    if (strcasecmp(w[0], "save") == 0) {
        if (n < 3) return MCIERR_MISSING_PARAMETER;
        if ((error = flags_only(w + 1, n - 1, NULL, NULL))) return error;
        return save(e, w[2]);
    }
    if (strcasecmp(w[0], "close") == 0) {
        struct element **p = &elements;
        while (*p != e) p = &(*p)->next;
        *p = e->next;
        free(e);
        return 0;
    }
    return MCIERR_UNRECOGNIZED_COMMAND;
}

int mciSendStringW(const char *text, char *reply, unsigned int size, void *callback)
{
    (void)callback;
    if (reply && size) *reply = 0;
    char *copy = strdup(text ? text : "");
    pthread_mutex_lock(&lock);
    int error = command(copy, reply ? reply : "", reply ? size : 0);
    pthread_mutex_unlock(&lock);
    free(copy);
    return error;
}

int mciGetErrorStringW(int error, char *text, unsigned int size)
{
    static const struct { int code; const char *text; } messages[] = {
        { MCIERR_UNRECOGNIZED_KEYWORD, "The driver cannot recognize the command parameter." },
        { MCIERR_UNRECOGNIZED_COMMAND, "The driver cannot recognize the command." },
        { MCIERR_INVALID_DEVICE_NAME, "The device is not open or is not recognized by MCI." },
        { MCIERR_PARAM_OVERFLOW, "The parameter or the reply is too long." },
        { MCIERR_MISSING_PARAMETER, "The command requires a parameter." },
        { MCIERR_UNSUPPORTED_FUNCTION, "The device does not support this function." },
        { MCIERR_FILE_NOT_FOUND, "Cannot find the file." },
        { MCIERR_OUTOFRANGE, "The parameter is out of range for the command." },
        { MCIERR_FILE_NOT_SAVED, "The file was not saved." },
        { MCIERR_DUPLICATE_ALIAS, "The alias is already in use." },
        { MCIERR_NO_CLOSING_QUOTE, "A closing quotation mark is missing." },
        { MCIERR_INVALID_FILE, "The file cannot be played on this device." },
        { MCIERR_NEW_REQUIRES_ALIAS, "An alias must be used with the \"new\" device name." },
    };
    for (size_t i = 0; i < sizeof messages / sizeof messages[0]; i++)
        if (messages[i].code == error) {
            if (!text || strlen(messages[i].text) >= size) return 0;
            strcpy(text, messages[i].text);
            return 1;
        }
    return 0;
}

/* The multimedia timer: periods of 1 ms to 1,000,000 ms, and milliseconds since boot. */
#define TIMERR_NOERROR 0
#define TIMERR_NOCANDO 97

struct timecaps { int period_min, period_max; };

int timeGetDevCaps(struct timecaps *caps, unsigned int size)
{
    if (!caps || size < sizeof *caps) return TIMERR_NOCANDO;
    caps->period_min = 1;
    caps->period_max = 1000000;
    return TIMERR_NOERROR;
}

int timeBeginPeriod(unsigned int period)
{
    return period >= 1 && period <= 1000000 ? TIMERR_NOERROR : TIMERR_NOCANDO;
}

int timeEndPeriod(unsigned int period)
{
    return timeBeginPeriod(period);
}

unsigned int timeGetTime(void)
{
    struct timespec now;
    clock_gettime(CLOCK_MONOTONIC, &now);
    return (unsigned int)(now.tv_sec * 1000ULL + now.tv_nsec / 1000000);
}
