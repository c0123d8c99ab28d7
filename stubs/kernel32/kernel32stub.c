/*
 * Stand-in per le funzioni di kernel32 e User32 chiamate da 001_Docx2Xbrl (Utility.cs) sotto Mono,
 * mappato da app.config con <dllmap>. GetPrivateProfileStringW legge davvero un file INI (sezioni,
 * chiavi, nomi senza distinzione di maiuscole, valore predefinito per chiave assente);
 * SendMessage scrive su standard error il testo di ogni WM_COPYDATA.
 * Le stringhe Unicode di Mono sono UTF-16; il file INI e' letto come UTF-8.
 */
#include <stdio.h>
#include <stdint.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>
#include <stdlib.h>

typedef uint16_t WCHAR;

/* UTF-16 -> UTF-8 (buffer allocato, da liberare) */
static char *da_utf16(const WCHAR *w)
{
    size_t n = 0, i = 0, o = 0;
    if (w == NULL) return NULL;
    while (w[n]) n++;
    char *s = malloc(n * 3 + 1);
    for (; i < n; i++) {
        uint32_t c = w[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n) { c = 0x10000 + ((c - 0xD800) << 10) + (w[++i] - 0xDC00); }
        if (c < 0x80) s[o++] = (char)c;
        else if (c < 0x800) { s[o++] = 0xC0 | (c >> 6); s[o++] = 0x80 | (c & 0x3F); }
        else if (c < 0x10000) { s[o++] = 0xE0 | (c >> 12); s[o++] = 0x80 | ((c >> 6) & 0x3F); s[o++] = 0x80 | (c & 0x3F); }
        else { s = realloc(s, n * 3 + o + 5); s[o++] = 0xF0 | (c >> 18); s[o++] = 0x80 | ((c >> 12) & 0x3F); s[o++] = 0x80 | ((c >> 6) & 0x3F); s[o++] = 0x80 | (c & 0x3F); }
    }
    s[o] = 0;
    return s;
}

/* UTF-8 -> UTF-16 in out (nSize caratteri compreso il terminatore); restituisce i caratteri scritti */
static int a_utf16(const char *s, WCHAR *out, int nSize)
{
    const unsigned char *p = (const unsigned char *)s;
    int o = 0;
    if (nSize <= 0) return 0;
    while (*p && o < nSize - 1) {
        uint32_t c = *p++;
        if (c >= 0xF0) { c = ((c & 0x07) << 18) | ((p[0] & 0x3F) << 12) | ((p[1] & 0x3F) << 6) | (p[2] & 0x3F); p += 3; }
        else if (c >= 0xE0) { c = ((c & 0x0F) << 12) | ((p[0] & 0x3F) << 6) | (p[1] & 0x3F); p += 2; }
        else if (c >= 0xC0) { c = ((c & 0x1F) << 6) | (p[0] & 0x3F); p += 1; }
        if (c >= 0x10000) {
            if (o + 2 > nSize - 1) break;
            c -= 0x10000; out[o++] = 0xD800 + (c >> 10); out[o++] = 0xDC00 + (c & 0x3FF);
        }
        else out[o++] = (WCHAR)c;
    }
    out[o] = 0;
    return o;
}

static char *spazi_via(char *s)
{
    char *e;
    while (isspace((unsigned char)*s)) s++;
    e = s + strlen(s);
    while (e > s && isspace((unsigned char)e[-1])) *--e = 0;
    return s;
}

/* Cerca [sezione] chiave=valore; copia in buf il valore (o NULL se assente) */
static int leggi_valore(const char *file, const char *sezione, const char *chiave, char *buf, size_t len)
{
    char riga[65536];
    int nella_sezione = 0, trovato = 0;
    FILE *f = fopen(file, "r");
    if (f == NULL) return 0;
    while (!trovato && fgets(riga, sizeof riga, f)) {
        char *r = spazi_via(riga), *uguale;
        if (strncmp(r, "\xEF\xBB\xBF", 3) == 0) r = spazi_via(r + 3);
        if (*r == '[') {
            char *fine = strchr(r, ']');
            if (fine) *fine = 0;
            nella_sezione = strcasecmp(spazi_via(r + 1), sezione) == 0;
        }
        else if (nella_sezione && *r != ';' && (uguale = strchr(r, '=')) != NULL) {
            *uguale = 0;
            if (strcasecmp(spazi_via(r), chiave) == 0) {
                snprintf(buf, len, "%s", spazi_via(uguale + 1));
                trovato = 1;
            }
        }
    }
    fclose(f);
    return trovato;
}

int GetPrivateProfileStringW(const WCHAR *lpAppName, const WCHAR *lpKeyName, const WCHAR *lpDefault,
                             WCHAR *lpReturnedString, int nSize, const WCHAR *lpFileName)
{
    static char valore[65536];
    char *file = da_utf16(lpFileName), *sezione = da_utf16(lpAppName), *chiave = da_utf16(lpKeyName);
    char *predefinito = da_utf16(lpDefault);
    int n;
    if (file && sezione && chiave && leggi_valore(file, sezione, chiave, valore, sizeof valore))
        n = a_utf16(valore, lpReturnedString, nSize);
    else
        n = a_utf16(predefinito ? predefinito : "", lpReturnedString, nSize);
    free(file); free(sezione); free(chiave); free(predefinito);
    return n;
}

typedef struct {
    void *dwData;
    uint32_t cbData;
    const char *lpData;
} COPYDATASTRUCT;

int SendMessage(int hWnd, int Msg, int wParam, COPYDATASTRUCT *lParam)
{
    if (lParam != NULL && lParam->lpData != NULL)
        fprintf(stderr, "%s\n", lParam->lpData);
    return 0;
}
