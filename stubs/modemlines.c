/*
 * Stand-in for the modem lines (DTR, RTS and the rest) of a serial port, for running the program
 * on a pseudo-terminal. Loaded with LD_PRELOAD; Mono's SerialPort.Open reads and sets the lines
 * with TIOCMGET and TIOCMSET, which a pseudo-terminal refuses with ENOTTY. Where the real call
 * fails so, these two requests are answered from a remembered state; every other call is passed
 * on unchanged.
 *   gcc -shared -fPIC -o stubs/modemlines.so stubs/modemlines.c -ldl
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <stddef.h>
#include <sys/ioctl.h>

static int modem_lines = TIOCM_DTR | TIOCM_RTS;

int ioctl(int fd, unsigned long request, ...)
{
	static int (*real_ioctl)(int, unsigned long, ...);
	va_list ap;
	void *arg;
	int result;

	va_start(ap, request);
	arg = va_arg(ap, void *);
	va_end(ap);
	if (real_ioctl == NULL)
		real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
	result = real_ioctl(fd, request, arg);
	if (result == -1 && errno == ENOTTY) {
		if (request == TIOCMGET) {
			*(int *)arg = modem_lines;
			return 0;
		}
		if (request == TIOCMSET) {
			modem_lines = *(int *)arg;
			return 0;
		}
	}
	return result;
}
