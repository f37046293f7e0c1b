/* Stands in for the modem-control lines of a real serial port: the receipt printer here is a socat
 * pseudo-terminal, which has no DTR/RTS, and Mono's SerialPort.Open() sets DTR (ioctl TIOCMBIS/TIOCMBIC/
 * TIOCMGET/TIOCMSET fail with ENOTTY). Loaded with LD_PRELOAD, these ioctls succeed on such a device
 * (no lines set, none read); every other call goes to the C library unchanged.
 * Build: gcc -shared -fPIC -o ptyserial.so ptyserial.c -ldl */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*next)(int, unsigned long, void *);
    __builtin_va_list args;
    __builtin_va_start(args, request);
    void *arg = __builtin_va_arg(args, void *);
    __builtin_va_end(args);
    if (!next) next = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
    int result = next(fd, request, arg);
    if (result == -1 && (errno == ENOTTY || errno == EINVAL)
        && (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC)) {
        if (request == TIOCMGET && arg) *(int *)arg = 0;
        return 0;
    }
    return result;
}
