/*
 * STAND-IN for serial hardware: an LD_PRELOAD shim that lets Mono's SerialPort use a
 * pseudo-terminal, such as the stand-in device's /dev/ttyUSB<n> (stubs/sa_device.py --pty n).
 *
 * A pty has no modem lines: TIOCMGET, TIOCMSET, TIOCMBIS and TIOCMBIC fail there with ENOTTY,
 * and SerialPort.Open (libMonoPosixHelper set_signal for DTR/RTS) then throws, as do
 * DtrEnable/RtsEnable/CtsHolding/DsrHolding/CDHolding (set_signal, get_signals). Here those
 * ioctls succeed on any terminal that lacks them: DTR/RTS are kept per descriptor, and
 * CTS, DSR and CD read as on. Every other call goes to the C library unchanged.
 *
 * Build: gcc -shared -fPIC -o stubs/pty_shim.so stubs/pty_shim.c -ldl
 * Use:   LD_PRELOAD=$PWD/stubs/pty_shim.so mono ...
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <unistd.h>

#define MAX_FD 4096

static int lines[MAX_FD];

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real)(int, unsigned long, ...);
    va_list ap;
    void *arg;
    int r, err, *bits;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    if (!real)
        real = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    r = real(fd, request, arg);
    if (r != -1 || errno != ENOTTY || arg == NULL || fd < 0 || fd >= MAX_FD)
        return r;
    if (request != TIOCMGET && request != TIOCMSET && request != TIOCMBIS && request != TIOCMBIC)
        return r;
    err = errno;
    if (!isatty(fd))
    {
        errno = err;
        return r;
    }
    bits = (int *)arg;
    if (request == TIOCMGET)
        *bits = lines[fd] | TIOCM_CTS | TIOCM_DSR | TIOCM_CD;
    else if (request == TIOCMSET)
        lines[fd] = *bits & (TIOCM_DTR | TIOCM_RTS);
    else if (request == TIOCMBIS)
        lines[fd] |= *bits & (TIOCM_DTR | TIOCM_RTS);
    else
        lines[fd] &= ~*bits;
    return 0;
}
