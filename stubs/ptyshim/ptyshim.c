/*
 * Stand-in for a real serial port's modem lines (DTR, RTS, CTS, DSR, CD), loaded with LD_PRELOAD.
 * A pseudo-terminal has no modem lines: on this kernel TIOCMGET and its kin answer ENOTTY, and
 * Mono's SerialPort.Open fails on them. This shim passes every ioctl to libc; only when a
 * modem-line request on a terminal fails with ENOTTY or EINVAL does it answer from a per-descriptor
 * record of the lines, so the calls succeed on a pty as they would on a serial port.
 * Build: gcc -shared -fPIC -O2 -o stubs/bin/libptyshim.so stubs/ptyshim/ptyshim.c -ldl
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <termios.h>
#include <unistd.h>

#define MAX_FDS 4096
#define LINES_AT_OPEN (TIOCM_DTR | TIOCM_RTS | TIOCM_CTS | TIOCM_DSR | TIOCM_CD)

typedef int (*ioctl_fn)(int, unsigned long, void *);

/* The modem lines of each descriptor, offset by one so that 0 means "not set yet". */
static int lines[MAX_FDS];

static int *lines_of(int fd)
{
	if (fd < 0 || fd >= MAX_FDS)
		return 0;
	if (lines[fd] == 0)
		lines[fd] = LINES_AT_OPEN + 1;
	return &lines[fd];
}

int ioctl(int fd, unsigned long request, ...)
{
	static ioctl_fn real_ioctl;
	va_list ap;
	void *arg;
	int result, saved, *state;

	va_start(ap, request);
	arg = va_arg(ap, void *);
	va_end(ap);

	if (!real_ioctl)
		real_ioctl = (ioctl_fn)dlsym(RTLD_NEXT, "ioctl");
	result = real_ioctl(fd, request, arg);
	if (result == 0 || (errno != ENOTTY && errno != EINVAL))
		return result;

	saved = errno;
	switch (request) {
	case TIOCMGET: case TIOCMSET: case TIOCMBIS: case TIOCMBIC:
	case TIOCSBRK: case TIOCCBRK:
		break;
	default:
		errno = saved;
		return result;
	}
	state = lines_of(fd);
	if (!state || !isatty(fd)) {
		errno = saved;
		return result;
	}
	switch (request) {
	case TIOCMGET: *(int *)arg = *state - 1; break;
	case TIOCMSET: *state = (*(int *)arg) + 1; break;
	case TIOCMBIS: *state = ((*state - 1) | *(int *)arg) + 1; break;
	case TIOCMBIC: *state = ((*state - 1) & ~*(int *)arg) + 1; break;
	default: break; /* break on or off: nothing to record */
	}
	errno = 0;
	return 0;
}
