/*
 * STAND-IN for SolnoRoSecurity.dll, the vendor's native string/file cipher library that
 * QuaroDor.Common (QuaroDor/Common.cs) imports and that no registry serves.
 * It is NOT the vendor's cipher: it defines a cipher of its own, documented in README.md,
 * so that everything this program encrypts it can decrypt again.
 *
 * Exports (cdecl, ANSI = UTF-8 strings on Linux, C# bool = 4-byte int, each returns the out
 * buffer on success or NULL on failure):
 *   EncryptStr / DecryptStr (int type, const char* text, int isHex, char* out)
 *   AESEncryptStr / AESDecryptStr (const char* key, const char* iv, const char* text, int isHex, char* out)
 *   MD5EncryptStr (const char* text, char* out)           -> 32 lowercase hex chars
 *   EncryptLocalFile / DecryptLocalFile (const char* fileName, char* outFileName)
 *
 * Cipher: AES-256-CFB8 (length preserving, no padding) through OpenSSL's libcrypto.
 *   AES key = SHA-256 of the UTF-8 key string; IV = 16 zero bytes when the iv string is empty
 *   (or NULL), else the MD5 of the UTF-8 iv string.
 *   EncryptStr/DecryptStr(type) use key string "SolnoRoSecurity.stand-in.type.<type>", empty iv.
 *   EncryptLocalFile/DecryptLocalFile use key string "SolnoRoSecurity.stand-in.file", empty iv.
 * Text form of cipher bytes: isHex != 0 -> lowercase hex (decoding accepts either case);
 *   isHex == 0 -> standard Base64 with '=' padding.
 *
 * Buffer sizes: the C# wrappers pass a StringBuilder of capacity 2*text.Length (encrypt) or
 * text.Length (decrypt), minimum 16; .NET on Linux marshals it into a native buffer of
 * 3*capacity+4 bytes, of which 3*capacity+1 may be used (a terminating NUL sits at
 * 3*capacity+1). UTF-8 text is at most 3 bytes per UTF-16 char, so hex output is at most
 * 6*text.Length chars + NUL, which fits; Base64 output is smaller; decrypted output is at most
 * half (hex) or three quarters (Base64) of the input. The functions below never write more
 * than those amounts.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <openssl/evp.h>

#define TYPE_KEY_PREFIX "SolnoRoSecurity.stand-in.type."
#define FILE_KEY "SolnoRoSecurity.stand-in.file"

static void derive(const char *key, const char *iv, unsigned char k[32], unsigned char v[16])
{
    unsigned int len = 0;
    if (!key) key = "";
    EVP_Digest(key, strlen(key), k, &len, EVP_sha256(), NULL);
    if (!iv || !*iv)
        memset(v, 0, 16);
    else
        EVP_Digest(iv, strlen(iv), v, &len, EVP_md5(), NULL);
}

/* AES-256-CFB8 over n bytes; out may equal in. Returns 0 on success. */
static int cfb8(const char *key, const char *iv, int enc, const unsigned char *in, size_t n, unsigned char *out)
{
    unsigned char k[32], v[16];
    int outl = 0, ok;
    EVP_CIPHER_CTX *ctx;
    if (n == 0) return 0;
    derive(key, iv, k, v);
    ctx = EVP_CIPHER_CTX_new();
    if (!ctx) return -1;
    ok = EVP_CipherInit_ex(ctx, EVP_aes_256_cfb8(), NULL, k, v, enc)
      && EVP_CipherUpdate(ctx, out, &outl, in, (int)n);
    EVP_CIPHER_CTX_free(ctx);
    return ok && (size_t)outl == n ? 0 : -1;
}

static const char B64[] = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/";

static void encode(const unsigned char *d, size_t n, int isHex, char *out)
{
    static const char HEX[] = "0123456789abcdef";
    size_t i, o = 0;
    if (isHex) {
        for (i = 0; i < n; i++) {
            out[o++] = HEX[d[i] >> 4];
            out[o++] = HEX[d[i] & 15];
        }
    } else {
        for (i = 0; i + 2 < n; i += 3) {
            unsigned v = (d[i] << 16) | (d[i + 1] << 8) | d[i + 2];
            out[o++] = B64[v >> 18]; out[o++] = B64[(v >> 12) & 63];
            out[o++] = B64[(v >> 6) & 63]; out[o++] = B64[v & 63];
        }
        if (n - i == 1) {
            unsigned v = d[i] << 16;
            out[o++] = B64[v >> 18]; out[o++] = B64[(v >> 12) & 63];
            out[o++] = '='; out[o++] = '=';
        } else if (n - i == 2) {
            unsigned v = (d[i] << 16) | (d[i + 1] << 8);
            out[o++] = B64[v >> 18]; out[o++] = B64[(v >> 12) & 63];
            out[o++] = B64[(v >> 6) & 63]; out[o++] = '=';
        }
    }
    out[o] = 0;
}

static int hexval(int c)
{
    if (c >= '0' && c <= '9') return c - '0';
    if (c >= 'a' && c <= 'f') return c - 'a' + 10;
    if (c >= 'A' && c <= 'F') return c - 'A' + 10;
    return -1;
}

static int b64val(int c)
{
    const char *p = c ? strchr(B64, c) : NULL;
    return p ? (int)(p - B64) : -1;
}

/* Decodes hex or Base64 (whitespace ignored) into a malloc'd buffer; NULL if malformed. */
static unsigned char *decode(const char *t, int isHex, size_t *n)
{
    size_t len = strlen(t), o = 0;
    unsigned char *d = malloc(len + 3);
    if (!d) return NULL;
    if (isHex) {
        while (*t) {
            int hi, lo;
            if (*t == ' ' || *t == '\t' || *t == '\r' || *t == '\n') { t++; continue; }
            hi = hexval(t[0]);
            lo = hi < 0 ? -1 : hexval(t[1]);
            if (lo < 0) { free(d); return NULL; }
            d[o++] = (unsigned char)(hi << 4 | lo);
            t += 2;
        }
    } else {
        unsigned acc = 0;
        int bits = 0, pad = 0;
        for (; *t; t++) {
            int v;
            if (*t == ' ' || *t == '\t' || *t == '\r' || *t == '\n') continue;
            if (*t == '=') { pad++; continue; }
            v = b64val(*t);
            if (v < 0 || pad) { free(d); return NULL; }
            acc = (acc << 6) | (unsigned)v;
            bits += 6;
            if (bits >= 8) {
                bits -= 8;
                d[o++] = (unsigned char)(acc >> bits);
                acc &= (1u << bits) - 1;
            }
        }
        if (pad > 2) { free(d); return NULL; }
    }
    *n = o;
    return d;
}

static void *encrypt_text(const char *key, const char *iv, const char *text, int isHex, char *out)
{
    size_t n;
    unsigned char *buf;
    if (!out) return NULL;
    out[0] = 0;
    if (!text) text = "";
    n = strlen(text);
    buf = malloc(n + 1);
    if (!buf) return NULL;
    if (cfb8(key, iv, 1, (const unsigned char *)text, n, buf) != 0) { free(buf); return NULL; }
    encode(buf, n, isHex, out);
    free(buf);
    return out;
}

static void *decrypt_text(const char *key, const char *iv, const char *text, int isHex, char *out)
{
    size_t n = 0;
    unsigned char *buf;
    if (!out) return NULL;
    out[0] = 0;
    if (!text) text = "";
    buf = decode(text, isHex, &n);
    if (!buf) return NULL;
    if (cfb8(key, iv, 0, buf, n, buf) != 0) { free(buf); return NULL; }
    memcpy(out, buf, n);
    out[n] = 0;
    free(buf);
    return out;
}

void *EncryptStr(int type, const char *text, int isHex, char *out)
{
    char key[64];
    snprintf(key, sizeof key, TYPE_KEY_PREFIX "%d", type);
    return encrypt_text(key, "", text, isHex, out);
}

void *DecryptStr(int type, const char *text, int isHex, char *out)
{
    char key[64];
    snprintf(key, sizeof key, TYPE_KEY_PREFIX "%d", type);
    return decrypt_text(key, "", text, isHex, out);
}

void *AESEncryptStr(const char *key, const char *iv, const char *text, int isHex, char *out)
{
    return encrypt_text(key, iv, text, isHex, out);
}

void *AESDecryptStr(const char *key, const char *iv, const char *text, int isHex, char *out)
{
    return decrypt_text(key, iv, text, isHex, out);
}

void *MD5EncryptStr(const char *text, char *out)
{
    unsigned char md[EVP_MAX_MD_SIZE];
    unsigned int len = 0;
    if (!out) return NULL;
    if (!text) text = "";
    if (!EVP_Digest(text, strlen(text), md, &len, EVP_md5(), NULL)) { out[0] = 0; return NULL; }
    encode(md, len, 1, out);
    return out;
}

/* Streams fileName through the file cipher into "<out>.part", then renames it to out. */
static void *crypt_file(const char *fileName, char *outFileName, int enc)
{
    unsigned char k[32], v[16], in[65536], buf[65536];
    char *tmp;
    FILE *fi, *fo;
    EVP_CIPHER_CTX *ctx;
    size_t n;
    int ok = 1, outl;
    if (!fileName || !outFileName || !*outFileName) return NULL;
    fi = fopen(fileName, "rb");
    if (!fi) return NULL;
    tmp = malloc(strlen(outFileName) + 6);
    if (!tmp) { fclose(fi); return NULL; }
    sprintf(tmp, "%s.part", outFileName);
    fo = fopen(tmp, "wb");
    if (!fo) { fclose(fi); free(tmp); return NULL; }
    derive(FILE_KEY, "", k, v);
    ctx = EVP_CIPHER_CTX_new();
    ok = ctx && EVP_CipherInit_ex(ctx, EVP_aes_256_cfb8(), NULL, k, v, enc);
    while (ok && (n = fread(in, 1, sizeof in, fi)) > 0) {
        ok = EVP_CipherUpdate(ctx, buf, &outl, in, (int)n) && fwrite(buf, 1, (size_t)outl, fo) == (size_t)outl;
    }
    if (ferror(fi)) ok = 0;
    EVP_CIPHER_CTX_free(ctx);
    fclose(fi);
    if (fclose(fo) != 0) ok = 0;
    if (ok && rename(tmp, outFileName) != 0) ok = 0;
    if (!ok) remove(tmp);
    free(tmp);
    return ok ? outFileName : NULL;
}

void *EncryptLocalFile(const char *fileName, char *outFileName)
{
    return crypt_file(fileName, outFileName, 1);
}

void *DecryptLocalFile(const char *fileName, char *outFileName)
{
    return crypt_file(fileName, outFileName, 0);
}
