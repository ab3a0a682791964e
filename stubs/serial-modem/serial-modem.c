/*
 * Stand-in for a USB serial adapter's modem-control lines, for Mono on Linux (LD_PRELOAD).
 * Mono's SerialPort.Open sets DTR and RTS through ioctl TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC; a
 * pseudo-terminal (the device stand-in's serial line) refuses these with ENOTTY. This library
 * wraps ioctl: where a terminal refuses one of these four requests, it keeps the line states
 * itself for that descriptor (CTS, DSR and CD read as on, as with a device attached), so that the
 * port opens. Every other request, and every request the terminal accepts, goes to the C library
 * unchanged. Built by stubs/DeviceStandIn/DeviceStandIn.csproj with gcc.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <unistd.h>

#define MAX_FDS 4096

static int lines[MAX_FDS];

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    void *arg;
    int result, *bits;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);

    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");

    result = real_ioctl(fd, request, arg);
    if (result != -1 || errno != ENOTTY || fd < 0 || fd >= MAX_FDS || !isatty(fd))
        return result;

    bits = (int *)arg;
    switch (request) {
    case TIOCMGET:
        *bits = lines[fd] | TIOCM_CTS | TIOCM_DSR | TIOCM_CD;
        return 0;
    case TIOCMSET:
        lines[fd] = *bits & (TIOCM_DTR | TIOCM_RTS);
        return 0;
    case TIOCMBIS:
        lines[fd] |= *bits & (TIOCM_DTR | TIOCM_RTS);
        return 0;
    case TIOCMBIC:
        lines[fd] &= ~*bits;
        return 0;
    }
    errno = ENOTTY;
    return -1;
}
