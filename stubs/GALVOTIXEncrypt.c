/*
 * Stand-in for the native encryption library GALVOTIXEncrypt.dll, which can't be had here.
 * It serves the three calls of MainWindowViewModel with a small cipher of its own: each byte is
 * XORed with a byte drawn from the key and the byte's position in the file, so a file keeps its
 * length and any part of it decrypts alone. Files it writes are not those of the real library.
 * Build (64-bit Windows DLL):
 *   x86_64-w64-mingw32-gcc -shared -O2 -o stubs/bin/GALVOTIXEncrypt.dll stubs/GALVOTIXEncrypt.c
 */
#include <stdio.h>
#include <string.h>

#define EXPORT __declspec(dllexport)
#define MAX_KEY_LENGTH 56
#define ERROR_SIZE 256

/* Writes a NUL-terminated message into the caller's 256-byte error buffer. */
static void set_error(char *err, const char *text)
{
    strncpy(err, text, ERROR_SIZE - 1);
    err[ERROR_SIZE - 1] = '\0';
}

/* 0 for a usable key, else the error code: -1 empty, -4 longer than 56 characters. */
static int check_key(const char *key, char *err)
{
    if (key == NULL || key[0] == '\0')
    {
        set_error(err, "empty key");
        return -1;
    }
    if (strlen(key) > MAX_KEY_LENGTH)
    {
        set_error(err, "key longer than 56 characters");
        return -4;
    }
    set_error(err, "");
    return 0;
}

/* FNV-1a hash of the key. */
static unsigned long long key_seed(const char *key)
{
    unsigned long long hash = 14695981039346656037ULL;
    while (*key)
    {
        hash ^= (unsigned char) *key++;
        hash *= 1099511628211ULL;
    }
    return hash;
}

/* The key byte for a position in the file: the seed and the position, mixed as splitmix64 does. */
static unsigned char stream_byte(unsigned long long seed, long long position)
{
    unsigned long long x = seed + (unsigned long long) position * 0x9E3779B97F4A7C15ULL;
    x = (x ^ (x >> 30)) * 0xBF58476D1CE4E5B9ULL;
    x = (x ^ (x >> 27)) * 0x94D049BB133111EBULL;
    return (unsigned char) (x ^ (x >> 31));
}

/* Encrypts the whole file `in` into `out`; returns the number of bytes encrypted. */
EXPORT int encode_cnc_file(const char *in, const char *out, const char *key, char *err)
{
    int result = check_key(key, err);
    unsigned long long seed;
    FILE *source;
    FILE *target;
    int c;

    if (result != 0)
        return result;

    source = fopen(in, "rb");
    if (source == NULL)
    {
        set_error(err, "input file can't be read");
        return -2;
    }
    target = fopen(out, "wb");
    if (target == NULL)
    {
        fclose(source);
        set_error(err, "output file can't be written");
        return -2;
    }

    seed = key_seed(key);
    while ((c = fgetc(source)) != EOF)
    {
        fputc(c ^ stream_byte(seed, result), target);
        result++;
    }

    fclose(source);
    fclose(target);
    return result;
}

/* Decrypts at most `length` bytes of the encrypted file `name`, from `offset`, into dest;
   returns how many. */
EXPORT int decode_cnc_file(unsigned char *dest, const char *name, int offset, int length,
    const char *key, char *err)
{
    int result = check_key(key, err);
    unsigned long long seed;
    FILE *source;
    int i;

    if (result != 0)
        return result;
    if (offset < 0)
    {
        set_error(err, "negative offset");
        return -3;
    }
    if (length < 0)
    {
        set_error(err, "negative length");
        return -2;
    }

    source = fopen(name, "rb");
    if (source == NULL || fseek(source, offset, SEEK_SET) != 0)
    {
        if (source != NULL)
            fclose(source);
        set_error(err, "input file can't be read");
        return -2;
    }
    result = (int) fread(dest, 1, (size_t) length, source);
    fclose(source);

    seed = key_seed(key);
    for (i = 0; i < result; i++)
        dest[i] ^= stream_byte(seed, (long long) offset + i);
    return result;
}

/* Writes the version text into the 256-byte buffer; returns 1 (true). */
EXPORT int get_version(char *buffer)
{
    strcpy(buffer, "1.0 (stand-in)");
    return 1;
}
