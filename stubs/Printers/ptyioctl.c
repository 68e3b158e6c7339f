/* Stands in for the modem-control lines of a real serial port: Mono 6.8's SerialPort.Open() sets DTR/RTS
   with ioctl(TIOCM*), which Linux >= 5.13 refuses on a pty (ENOTTY). Loaded with LD_PRELOAD, this makes
   those ioctls succeed on a tty that rejects them, so the socat pty can stand in for a COM port. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <unistd.h>
static int (*real_ioctl)(int, unsigned long, ...);
static int lines = TIOCM_DTR | TIOCM_RTS | TIOCM_CTS | TIOCM_DSR | TIOCM_CAR;
int ioctl(int fd, unsigned long req, ...) {
  va_list ap; va_start(ap, req); void *arg = va_arg(ap, void *); va_end(ap);
  if (!real_ioctl) real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
  int rc = real_ioctl(fd, req, arg);
  if (rc == -1 && (errno == ENOTTY || errno == EINVAL) && isatty(fd)) {
    switch (req) {
      case TIOCMGET: *(int *)arg = lines; return 0;
      case TIOCMSET: lines = *(int *)arg | TIOCM_CTS | TIOCM_DSR | TIOCM_CAR; return 0;
      case TIOCMBIS: lines |= *(int *)arg; return 0;
      case TIOCMBIC: lines &= ~*(int *)arg; return 0;
    }
  }
  return rc;
}
