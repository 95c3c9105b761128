/* Part of the stand-in for the battery management unit's serial link: a pseudo-terminal pair
 * (socat) replaces the cable. Mono's SerialPort sets the DTR/RTS modem lines with ioctl, which a
 * pty does not have (ENOTTY). Loaded with LD_PRELOAD, this answers success for exactly those four
 * requests when the real call fails that way; every other call goes to the real ioctl. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

static int (*real_ioctl)(int, unsigned long, void *);

/* Resolved at load time: a forked child of a busy process must not call dlsym. */
__attribute__((constructor)) static void find_real_ioctl(void)
{
    real_ioctl = (int (*)(int, unsigned long, void *)) dlsym(RTLD_NEXT, "ioctl");
}

int ioctl(int fd, unsigned long request, ...)
{
    va_list ap;
    va_start(ap, request);
    void *arg = va_arg(ap, void *);
    va_end(ap);
    int rc = real_ioctl(fd, request, arg);
    if (rc == -1 && errno == ENOTTY &&
        (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC)) {
        if (request == TIOCMGET && arg)
            *(int *) arg = 0;
        errno = 0;
        return 0;
    }
    return rc;
}
