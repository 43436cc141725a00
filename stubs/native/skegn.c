/*
 * STAND-IN for skegn.dll, the client library of a cloud speech-scoring engine that cannot be had.
 * QuaroDor.Common imports skegn_new / skegn_start / skegn_feed / skegn_stop. This plain engine
 * scores locally, from the audio fed to it and the reference text, with no network and no
 * speech recognition:
 *   - the 16-bit little-endian PCM (sampleRate/channel from the start parameter's "audio",
 *     default 16000 Hz mono) is cut into 10 ms frames; a frame is "voiced" when its RMS is above
 *     max(250, 8% of the loudest frame's RMS);
 *   - request.refText is split on white space (ASCII and common CJK/typographic punctuation
 *     trimmed from each word's ends; tokens left empty are dropped);
 *     the audio is split into as many equal slices as there are words, and each word scores
 *     100 * sqrt(voiced share of its slice);
 *   - overall and pronunciation = mean word score; integrity = share of words whose slice is at
 *     least 20% voiced; fluency = voiced share between the first and last voiced frame;
 *     rhythm = 100 - 100 * mean absolute deviation of the words' voiced shares; speed = words per
 *     minute over that voiced stretch; duration in seconds; span start/end in 10 ms frames.
 * On skegn_stop the callback is called once, synchronously, with type 1 and the JSON result
 * (UTF-8, size without terminator) in the shape ReviewInfo.ReviewResultDataInfo reads.
 */
#include <math.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <sys/time.h>
#include <unistd.h>

typedef int (*skegn_callback)(const void *usrdata, const char *id, int type, const unsigned char *message, int size);

struct skegn {
    char *app_key;
    int started;
    skegn_callback cb;
    const void *usrdata;
    char id[64];
    char *ref_text;
    int sample_rate, channels, sample_bytes;
    unsigned char *pcm;
    size_t len, cap;
};

/* ---- minimal JSON reading: first value of a given key anywhere in the document ---- */

static const char *skip_ws(const char *p)
{
    while (*p == ' ' || *p == '\t' || *p == '\n' || *p == '\r') p++;
    return p;
}

static size_t put_utf8(char *o, unsigned cp)
{
    if (cp < 0x80) { o[0] = (char)cp; return 1; }
    if (cp < 0x800) { o[0] = (char)(0xC0 | cp >> 6); o[1] = (char)(0x80 | (cp & 63)); return 2; }
    if (cp < 0x10000) {
        o[0] = (char)(0xE0 | cp >> 12); o[1] = (char)(0x80 | ((cp >> 6) & 63)); o[2] = (char)(0x80 | (cp & 63));
        return 3;
    }
    o[0] = (char)(0xF0 | cp >> 18); o[1] = (char)(0x80 | ((cp >> 12) & 63));
    o[2] = (char)(0x80 | ((cp >> 6) & 63)); o[3] = (char)(0x80 | (cp & 63));
    return 4;
}

static int hex4(const char *p, unsigned *v)
{
    int i;
    *v = 0;
    for (i = 0; i < 4; i++) {
        char c = p[i];
        int d = c >= '0' && c <= '9' ? c - '0' : c >= 'a' && c <= 'f' ? c - 'a' + 10 : c >= 'A' && c <= 'F' ? c - 'A' + 10 : -1;
        if (d < 0) return -1;
        *v = *v << 4 | (unsigned)d;
    }
    return 0;
}

/* p points at '"'. Returns the position after the closing quote (NULL if malformed);
 * *out receives the decoded, malloc'd string when out != NULL. */
static const char *parse_str(const char *p, char **out)
{
    char *s = malloc(strlen(p) + 1);
    size_t o = 0;
    if (!s) return NULL;
    for (p++; *p && *p != '"'; p++) {
        if (*p != '\\') { s[o++] = *p; continue; }
        p++;
        switch (*p) {
        case 'b': s[o++] = '\b'; break;
        case 'f': s[o++] = '\f'; break;
        case 'n': s[o++] = '\n'; break;
        case 'r': s[o++] = '\r'; break;
        case 't': s[o++] = '\t'; break;
        case 'u': {
            unsigned cp, lo;
            if (hex4(p + 1, &cp)) { free(s); return NULL; }
            p += 4;
            if (cp >= 0xD800 && cp < 0xDC00 && p[1] == '\\' && p[2] == 'u' && !hex4(p + 3, &lo) && lo >= 0xDC00 && lo < 0xE000) {
                cp = 0x10000 + ((cp - 0xD800) << 10) + (lo - 0xDC00);
                p += 6;
            }
            o += put_utf8(s + o, cp);
            break;
        }
        case 0: free(s); return NULL;
        default: s[o++] = *p; break; /* \" \\ \/ */
        }
    }
    if (*p != '"') { free(s); return NULL; }
    s[o] = 0;
    if (out) *out = s; else free(s);
    return p + 1;
}

/* Finds "key": value. Returns 1 with *str (malloc'd) for a string value, 2 with *num for a
 * number, 0 when absent/null/other. */
static int json_get(const char *json, const char *key, char **str, double *num)
{
    const char *p = json;
    while (p && *p) {
        if (*p == '"') {
            char *s = NULL;
            const char *q = parse_str(p, &s), *r;
            if (!q) return 0;
            r = skip_ws(q);
            if (*r == ':' && strcmp(s, key) == 0) {
                free(s);
                r = skip_ws(r + 1);
                if (*r == '"') return str && parse_str(r, str) ? 1 : 0;
                if ((*r >= '0' && *r <= '9') || *r == '-') { if (num) *num = strtod(r, NULL); return 2; }
                return 0;
            }
            free(s);
            p = q;
        } else {
            p++;
        }
    }
    return 0;
}

/* ---- growable output buffer ---- */

struct buf { char *s; size_t len, cap; };

static void bprintf(struct buf *b, const char *fmt, ...)
{
    va_list ap;
    int n;
    va_start(ap, fmt);
    n = vsnprintf(NULL, 0, fmt, ap);
    va_end(ap);
    if (n < 0) return;
    if (b->len + (size_t)n + 1 > b->cap) {
        size_t cap = (b->cap ? b->cap * 2 : 1024) + (size_t)n;
        char *s = realloc(b->s, cap);
        if (!s) return;
        b->s = s;
        b->cap = cap;
    }
    va_start(ap, fmt);
    vsnprintf(b->s + b->len, b->cap - b->len, fmt, ap);
    va_end(ap);
    b->len += (size_t)n;
}

static void bstr(struct buf *b, const char *s)
{
    bprintf(b, "\"");
    for (; s && *s; s++) {
        unsigned char c = (unsigned char)*s;
        if (c == '"' || c == '\\') bprintf(b, "\\%c", c);
        else if (c < 0x20) bprintf(b, "\\u%04x", c);
        else bprintf(b, "%c", c);
    }
    bprintf(b, "\"");
}

/* ---- words of the reference text ---- */

static int is_trim(char c)
{
    return c && strchr(".,!?;:\"'()[]{}<>-", c) != NULL;
}

/* UTF-8 punctuation also trimmed from word ends: dashes, ellipsis, CJK and curly quotes. */
static const char *const UTF8_PUNCT[] = {
    "\u2014", "\u2013", "\u2026", "\u201c", "\u201d", "\u2018", "\u2019", "\u3001", "\u3002",
    "\uff0c", "\uff01", "\uff1f", "\uff1b", "\uff1a", "\uff08", "\uff09", NULL
};

/* Length of the punctuation at the start (at_end = 0) or end (at_end = 1) of [s, e), 0 if none. */
static size_t punct_len(const char *s, const char *e, int at_end)
{
    size_t n;
    int i;
    if (e > s && is_trim(at_end ? e[-1] : s[0])) return 1;
    for (i = 0; UTF8_PUNCT[i]; i++) {
        n = strlen(UTF8_PUNCT[i]);
        if ((size_t)(e - s) >= n && memcmp(at_end ? e - n : s, UTF8_PUNCT[i], n) == 0) return n;
    }
    return 0;
}

/* Splits text in place into at most max words; returns the count. */
static int split_words(char *text, char **words, int max)
{
    int n = 0;
    char *p = text;
    while (p && *p && n < max) {
        char *start, *end;
        while (*p == ' ' || *p == '\t' || *p == '\r' || *p == '\n') p++;
        if (!*p) break;
        start = p;
        while (*p && *p != ' ' && *p != '\t' && *p != '\r' && *p != '\n') p++;
        end = p;
        if (*p) p++;
        *end = 0;
        for (size_t n; (n = punct_len(start, end, 0)) > 0;) start += n;
        for (size_t n; (n = punct_len(start, end, 1)) > 0;) *(end -= n) = 0;
        if (*start) words[n++] = start;
    }
    return n;
}

/* ---- engine ---- */

void *skegn_new(const char *cfg)
{
    struct skegn *e = calloc(1, sizeof *e);
    if (!e) return NULL;
    if (cfg) json_get(cfg, "appKey", &e->app_key, NULL);
    return e;
}

int skegn_delete(void *engine)
{
    struct skegn *e = engine;
    if (!e) return -1;
    free(e->app_key);
    free(e->ref_text);
    free(e->pcm);
    free(e);
    return 0;
}

int skegn_start(void *engine, const char *param, char *rId, skegn_callback cb, const void *usrdata)
{
    static unsigned counter;
    struct skegn *e = engine;
    double v;
    struct timeval tv;
    if (!e || !param) return -1;
    free(e->ref_text);
    e->ref_text = NULL;
    if (json_get(param, "refText", &e->ref_text, NULL) != 1) e->ref_text = NULL;
    e->sample_rate = json_get(param, "sampleRate", NULL, &v) == 2 && v >= 1000 ? (int)v : 16000;
    e->channels = json_get(param, "channel", NULL, &v) == 2 && v >= 1 ? (int)v : 1;
    e->sample_bytes = 2; /* only 16-bit PCM is read */
    e->len = 0;
    e->cb = cb;
    e->usrdata = usrdata;
    gettimeofday(&tv, NULL);
    snprintf(e->id, sizeof e->id, "standin%08lx%05x%06x", (unsigned long)tv.tv_sec,
             (unsigned)getpid() & 0xFFFFF, ++counter & 0xFFFFFF);
    if (rId) memcpy(rId, e->id, strlen(e->id) + 1); /* rId is a 64-byte buffer */
    e->started = 1;
    return 0;
}

int skegn_feed(void *engine, const void *data, int size)
{
    struct skegn *e = engine;
    if (!e || !e->started || size < 0 || (size > 0 && !data)) return -1;
    if (e->len + (size_t)size > e->cap) {
        size_t cap = (e->cap ? e->cap * 2 : 65536) + (size_t)size;
        unsigned char *p = realloc(e->pcm, cap);
        if (!p) return -1;
        e->pcm = p;
        e->cap = cap;
    }
    memcpy(e->pcm + e->len, data, (size_t)size);
    e->len += (size_t)size;
    return 0;
}

static double rnd(double x) { return floor(x + 0.5); }

int skegn_stop(void *engine)
{
    struct skegn *e = engine;
    size_t frame_len, nsamp, nf, i;
    double *rms, maxrms = 0, thr;
    char *voiced, *text, **words, stamp[64];
    int nw, k, first = -1, last = -1, any = 0;
    double sum_score = 0, sum_share = 0, integ = 0, fluency = 0, rhythm = 0, speed = 0, overall, duration;
    double *share, *score, *loud, maxloud = 0;
    struct buf b = {0};
    struct timeval tv;
    struct tm tm;
    if (!e || !e->started) return -1;
    e->started = 0;

    /* frames */
    frame_len = (size_t)(e->sample_rate / 100);
    if (frame_len < 1) frame_len = 1;
    nsamp = e->len / (size_t)(2 * e->channels);
    nf = (nsamp + frame_len - 1) / frame_len;
    rms = calloc(nf + 1, sizeof *rms);
    voiced = calloc(nf + 1, 1);
    for (i = 0; i < nf; i++) {
        size_t s, c, from = i * frame_len, to = from + frame_len < nsamp ? from + frame_len : nsamp;
        double acc = 0;
        for (s = from; s < to; s++) {
            double x = 0;
            for (c = 0; c < (size_t)e->channels; c++) {
                const unsigned char *p = e->pcm + (s * e->channels + c) * 2;
                x += (double)(short)(p[0] | p[1] << 8);
            }
            x /= e->channels;
            acc += x * x;
        }
        rms[i] = sqrt(acc / (double)(to - from));
        if (rms[i] > maxrms) maxrms = rms[i];
    }
    thr = 0.08 * maxrms > 250 ? 0.08 * maxrms : 250;
    for (i = 0; i < nf; i++) {
        voiced[i] = rms[i] > thr;
        if (voiced[i]) { if (first < 0) first = (int)i; last = (int)i; any++; }
    }

    /* words and their slices */
    text = strdup(e->ref_text ? e->ref_text : "");
    words = calloc(strlen(text) / 2 + 2, sizeof *words);
    nw = split_words(text, words, (int)(strlen(text) / 2 + 1));
    share = calloc((size_t)nw + 1, sizeof *share);
    score = calloc((size_t)nw + 1, sizeof *score);
    loud = calloc((size_t)nw + 1, sizeof *loud);
    for (k = 0; k < nw; k++) {
        size_t from = nf * (size_t)k / (size_t)nw, to = nf * (size_t)(k + 1) / (size_t)nw, cnt = 0;
        double l = 0;
        for (i = from; i < to; i++) { cnt += voiced[i] ? 1 : 0; l += rms[i]; }
        share[k] = to > from ? (double)cnt / (double)(to - from) : 0;
        loud[k] = to > from ? l / (double)(to - from) : 0;
        if (loud[k] > maxloud) maxloud = loud[k];
        score[k] = rnd(100 * sqrt(share[k]));
        sum_score += score[k];
        sum_share += share[k];
        if (share[k] >= 0.2) integ++;
    }
    if (nw > 0) {
        double mean = sum_share / nw, dev = 0;
        overall = rnd(sum_score / nw);
        integ = rnd(100 * integ / nw);
        for (k = 0; k < nw; k++) dev += fabs(share[k] - mean);
        rhythm = any ? rnd(100 - 100 * dev / nw) : 0;
    } else {
        overall = nf ? rnd(100 * sqrt((double)any / (double)nf)) : 0;
        integ = 0;
        rhythm = 0;
    }
    if (any) {
        double span = (double)(last - first + 1);
        fluency = rnd(100 * any / span);
        speed = rnd((nw > 0 ? nw : 1) * 60.0 / (span / 100.0));
    }
    duration = (double)nsamp / e->sample_rate;

    /* JSON */
    gettimeofday(&tv, NULL);
    localtime_r(&tv.tv_sec, &tm);
    snprintf(stamp, sizeof stamp, "%04d-%02d-%02d %02d:%02d:%02d:%03d", tm.tm_year + 1900, tm.tm_mon + 1,
             tm.tm_mday, tm.tm_hour, tm.tm_min, tm.tm_sec, (int)(tv.tv_usec / 1000));
    bprintf(&b, "{\"applicationId\":");
    bstr(&b, e->app_key ? e->app_key : "");
    bprintf(&b, ",\"tokenId\":\"token-%s\",\"recordId\":\"%s\",\"refText\":", e->id, e->id);
    bstr(&b, e->ref_text ? e->ref_text : "");
    bprintf(&b, ",\"eof\":1,\"dtLastResponse\":\"%s\",\"result\":{\"overall\":%.0f,\"words\":[", stamp, overall);
    for (k = 0; k < nw; k++) {
        size_t from = nf * (size_t)k / (size_t)nw, to = nf * (size_t)(k + 1) / (size_t)nw;
        bprintf(&b, "%s{\"word\":", k ? "," : "");
        bstr(&b, words[k]);
        bprintf(&b, ",\"charType\":0,\"scores\":{\"prominence\":%.2f,\"overall\":%.0f,\"pronunciation\":%.0f},"
                    "\"span\":{\"start\":%zu,\"end\":%zu},\"phonics\":[{\"overall\":\"%.0f\",\"spell\":",
                maxloud > 0 ? loud[k] / maxloud : 0.0, score[k], score[k], from, to, score[k]);
        bstr(&b, words[k]);
        bprintf(&b, ",\"phoneme\":[]}]}");
    }
    bprintf(&b, "],\"fluency\":%.0f,\"duration\":%.3f,\"rear_tone\":\"%s\",\"speed\":%.0f,\"warning\":[%s],"
                "\"integrity\":%.0f,\"pronunciation\":%.0f,\"rhythm\":%.0f,"
                "\"kernel_version\":\"skegn-stand-in-1.0\",\"resource_version\":\"stand-in\"}}",
            fluency, duration, !any ? "" : (last > first && rms[last] > rms[first + (last - first) / 2]) ? "rise" : "fall",
            speed, any ? "" : "{\"code\":1001,\"message\":\"no speech detected (stand-in engine)\"}",
            integ, overall, rhythm);

    if (e->cb && b.s) e->cb(e->usrdata, e->id, 1, (const unsigned char *)b.s, (int)b.len);

    free(b.s);
    free(rms); free(voiced); free(text); free(words); free(share); free(score); free(loud);
    e->len = 0;
    return 0;
}
