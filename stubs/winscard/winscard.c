/*
 * Stand-in for the Windows entry points that Valnenix.digiDevice calls on its card-reader path,
 * for Mono on Linux: user32!RegisterDeviceNotification and the winscard.dll functions of
 * SmartCard.cs (SCardEstablishContext, SCardReleaseContext, SCardListReadersW, SCardConnectW,
 * SCardDisconnect, SCardStatusW, SCardTransmit) with their Windows data layouts: 32-bit DWORDs,
 * UTF-16 strings and the 8-byte Windows SCARD_IO_REQUEST. Each call is handed on to pcsc-lite
 * (libpcsclite.so.1, which talks to pcscd), whose DWORD is 64 bits wide and whose strings are
 * UTF-8. Built by the 003 project with gcc when not building on Windows; Mono finds it through
 * the dllmap in Valnenix.digiDevice.dll.config.
 */
#include <dlfcn.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

typedef uint32_t WDWORD;           /* Windows DWORD */
typedef uint16_t WCHAR;            /* Windows UTF-16 code unit */
typedef intptr_t WHANDLE;          /* SCARDCONTEXT / SCARDHANDLE (ULONG_PTR) on Windows */
typedef struct { WDWORD dwProtocol; WDWORD cbPciLength; } WIN_IO_REQUEST;

typedef unsigned long PDWORD_;     /* pcsc-lite DWORD on Linux */
typedef long PLONG_;               /* pcsc-lite LONG, SCARDCONTEXT and SCARDHANDLE */
typedef struct { PDWORD_ dwProtocol; PDWORD_ cbPciLength; } PCSC_IO_REQUEST;

#define SCARD_S_SUCCESS             0x00000000L
#define SCARD_E_INSUFFICIENT_BUFFER 0x80100008L
#define SCARD_E_NO_SMARTCARD        0x8010000CL
#define SCARD_E_NO_SERVICE          0x8010001DL
#define SCARD_W_REMOVED_CARD        0x80100069L

static void *pcsc;

/* Looks a pcsc-lite function up in its own library, so that the names exported here do not
   shadow it. */
static void *fn(const char *name)
{
    if (!pcsc) pcsc = dlopen("libpcsclite.so.1", RTLD_NOW | RTLD_LOCAL);
    return pcsc ? dlsym(pcsc, name) : NULL;
}

#define PCSC(name, ...) ((PLONG_ (*)())fn(name) ? ((PLONG_ (*)())fn(name))(__VA_ARGS__) : (PLONG_)SCARD_E_NO_SERVICE)

/* UTF-8 (as pcsc-lite gives it) to UTF-16 for n bytes, NULs included; returns the units written
   (or needed, when out is NULL). Reader names are plain ASCII in practice; others decode per
   code point, outside the BMP as surrogate pairs. */
static size_t utf8_to_utf16(const char *in, size_t n, WCHAR *out)
{
    size_t i = 0, o = 0;
    while (i < n) {
        unsigned char c = (unsigned char)in[i];
        uint32_t cp; int len;
        if (c < 0x80) { cp = c; len = 1; }
        else if ((c & 0xE0) == 0xC0) { cp = c & 0x1F; len = 2; }
        else if ((c & 0xF0) == 0xE0) { cp = c & 0x0F; len = 3; }
        else { cp = c & 0x07; len = 4; }
        for (int k = 1; k < len && i + k < n; k++) cp = (cp << 6) | (in[i + k] & 0x3F);
        i += len;
        if (cp >= 0x10000) {
            if (out) { out[o] = (WCHAR)(0xD800 + ((cp - 0x10000) >> 10)); out[o + 1] = (WCHAR)(0xDC00 + (cp & 0x3FF)); }
            o += 2;
        } else {
            if (out) out[o] = (WCHAR)cp;
            o++;
        }
    }
    return o;
}

/* NUL-terminated UTF-16 to a newly allocated UTF-8 string. */
static char *utf16_to_utf8(const WCHAR *in)
{
    size_t n = 0;
    while (in[n]) n++;
    char *out = malloc(n * 4 + 1), *p = out;
    for (size_t i = 0; i < n; i++) {
        uint32_t cp = in[i];
        if (cp >= 0xD800 && cp < 0xDC00 && i + 1 < n) { cp = 0x10000 + ((cp - 0xD800) << 10) + (in[i + 1] - 0xDC00); i++; }
        if (cp < 0x80) *p++ = (char)cp;
        else if (cp < 0x800) { *p++ = (char)(0xC0 | (cp >> 6)); *p++ = (char)(0x80 | (cp & 0x3F)); }
        else if (cp < 0x10000) { *p++ = (char)(0xE0 | (cp >> 12)); *p++ = (char)(0x80 | ((cp >> 6) & 0x3F)); *p++ = (char)(0x80 | (cp & 0x3F)); }
        else { *p++ = (char)(0xF0 | (cp >> 18)); *p++ = (char)(0x80 | ((cp >> 12) & 0x3F)); *p++ = (char)(0x80 | ((cp >> 6) & 0x3F)); *p++ = (char)(0x80 | (cp & 0x3F)); }
    }
    *p = 0;
    return out;
}

/* Windows states are numbered 0 (unknown) to 6 (specific); pcsc-lite sets bit n for state n. */
static WDWORD win_state(PDWORD_ state)
{
    WDWORD s = 0;
    for (WDWORD b = 0; b < 7; b++) if (state & (1UL << b)) s = b;
    return s;
}

/* There is no hot-plug notice on this host: the registration is kept as a copy of the filter,
   whose address is the handle. */
void *RegisterDeviceNotification(void *hRecipient, void *notificationFilter, WDWORD flags)
{
    WDWORD size = notificationFilter ? *(WDWORD *)notificationFilter : 0;
    void *registration = malloc(size ? size : 1);
    if (size) memcpy(registration, notificationFilter, size);
    return registration;
}

int32_t SCardEstablishContext(WDWORD dwScope, void *pvReserved1, void *pvReserved2, WHANDLE *phContext)
{
    PLONG_ context = 0;
    PLONG_ r = PCSC("SCardEstablishContext", (PDWORD_)dwScope, pvReserved1, pvReserved2, &context);
    *phContext = (WHANDLE)context;
    return (int32_t)r;
}

int32_t SCardReleaseContext(WHANDLE hContext)
{
    return (int32_t)PCSC("SCardReleaseContext", (PLONG_)hContext);
}

/* mszReaders NULL or a buffer of no characters asks for the length only. */
int32_t SCardListReadersW(WHANDLE hContext, const WCHAR *mszGroups, WCHAR *mszReaders, WDWORD *pcchReaders)
{
    PDWORD_ bytes = 0;
    PLONG_ r = PCSC("SCardListReaders", (PLONG_)hContext, NULL, NULL, &bytes);
    if (r != SCARD_S_SUCCESS) return (int32_t)r;
    char *names = malloc(bytes);
    r = PCSC("SCardListReaders", (PLONG_)hContext, NULL, names, &bytes);
    if (r == SCARD_S_SUCCESS) {
        WDWORD units = (WDWORD)utf8_to_utf16(names, bytes, NULL);
        if (mszReaders && *pcchReaders > 0) {
            if (*pcchReaders < units) r = SCARD_E_INSUFFICIENT_BUFFER;
            else utf8_to_utf16(names, bytes, mszReaders);
        }
        *pcchReaders = units;
    }
    free(names);
    return (int32_t)r;
}

/* pcsc-lite reports an empty reader as "no smart card"; Windows as a removed card. */
int32_t SCardConnectW(WHANDLE hContext, const WCHAR *szReader, WDWORD dwShareMode, WDWORD dwPreferredProtocols, WHANDLE *phCard, WDWORD *pdwActiveProtocol)
{
    char *reader = utf16_to_utf8(szReader);
    PLONG_ card = 0;
    PDWORD_ protocol = 0;
    PLONG_ r = PCSC("SCardConnect", (PLONG_)hContext, reader, (PDWORD_)dwShareMode, (PDWORD_)dwPreferredProtocols, &card, &protocol);
    free(reader);
    *phCard = (WHANDLE)card;
    *pdwActiveProtocol = (WDWORD)protocol;
    return (int32_t)(r == SCARD_E_NO_SMARTCARD ? SCARD_W_REMOVED_CARD : r);
}

int32_t SCardDisconnect(WHANDLE hCard, WDWORD dwDisposition)
{
    return (int32_t)PCSC("SCardDisconnect", (PLONG_)hCard, (PDWORD_)dwDisposition);
}

int32_t SCardStatusW(WHANDLE hCard, WCHAR *szReaderName, WDWORD *pcchReaderLen, WDWORD *pdwState, WDWORD *pdwProtocol, unsigned char *pbAtr, WDWORD *pcbAtrLen)
{
    char name[256];
    unsigned char atr[33];
    PDWORD_ nameLen = sizeof name, state = 0, protocol = 0, atrLen = sizeof atr;
    PLONG_ r = PCSC("SCardStatus", (PLONG_)hCard, name, &nameLen, &state, &protocol, atr, &atrLen);
    if (r != SCARD_S_SUCCESS) return (int32_t)r;
    WDWORD units = (WDWORD)utf8_to_utf16(name, nameLen, NULL);
    if (szReaderName && *pcchReaderLen >= units) utf8_to_utf16(name, nameLen, szReaderName);
    else if (szReaderName) r = SCARD_E_INSUFFICIENT_BUFFER;
    *pcchReaderLen = units;
    if (pdwState) *pdwState = win_state(state);
    if (pdwProtocol) *pdwProtocol = (WDWORD)protocol;
    if (pbAtr && *pcbAtrLen >= atrLen) memcpy(pbAtr, atr, atrLen);
    else if (pbAtr) r = SCARD_E_INSUFFICIENT_BUFFER;
    *pcbAtrLen = (WDWORD)atrLen;
    return (int32_t)r;
}

int32_t SCardTransmit(WHANDLE hCard, const WIN_IO_REQUEST *pioSendPci, const unsigned char *pbSendBuffer, WDWORD cbSendLength, WIN_IO_REQUEST *pioRecvPci, unsigned char *pbRecvBuffer, WDWORD *pcbRecvLength)
{
    PCSC_IO_REQUEST send = { pioSendPci->dwProtocol, sizeof(PCSC_IO_REQUEST) };
    PCSC_IO_REQUEST recv = { pioRecvPci ? pioRecvPci->dwProtocol : 0, sizeof(PCSC_IO_REQUEST) };
    PDWORD_ length = *pcbRecvLength;
    PLONG_ r = PCSC("SCardTransmit", (PLONG_)hCard, &send, pbSendBuffer, (PDWORD_)cbSendLength, pioRecvPci ? &recv : NULL, pbRecvBuffer, &length);
    if (pioRecvPci) pioRecvPci->dwProtocol = (WDWORD)recv.dwProtocol;
    *pcbRecvLength = (WDWORD)length;
    return (int32_t)r;
}
