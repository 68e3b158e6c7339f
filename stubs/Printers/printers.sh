#!/usr/bin/env bash
# Stands in for the printers of a POS site (Debian, root, no systemd). Usage: printers.sh start|stop
#  - driver printers: CUPS queues R00 B00 K01 K04 (cups-pdf) -> PDFs in $PRN_DIR/pdf/<queue>/
#  - COM port: socat pty linked at $PRN_DIR/ttyS_R00 -> bytes appended to $PRN_DIR/serial.bin
#    (run the program with LD_PRELOAD=$PRN_DIR/libptyioctl.so, see ptyioctl.c)
#  - LPT port: FIFO $PRN_DIR/LPT1 with a reader -> bytes appended to $PRN_DIR/lpt1.bin
#  - winspool.drv / kernel32 GetPrivateProfileString: $PRN_DIR/libwinapi.so (winapi.c), mapped by <dllmap>;
#    raw jobs for printer N are appended to $PRN_DIR/N.raw
set -euo pipefail
PRN_DIR=${PRN_DIR:-/tmp/prn}
QUEUES="R00 B00 K01 K04"
HERE=$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)

cups_running() { lpstat -r 2>/dev/null | grep -q '^scheduler is running'; }
alive() { [ -f "$PRN_DIR/$1" ] && kill -0 "$(cat "$PRN_DIR/$1")" 2>/dev/null; }

start() {
  local need=() p q i
  for p in cups printer-driver-cups-pdf socat poppler-utils gcc libc6-dev; do
    dpkg-query -W -f='${Status}' "$p" 2>/dev/null | grep -q 'ok installed' || need+=("$p")
  done
  if ((${#need[@]})); then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${need[@]}" >/dev/null
  fi
  mkdir -p "$PRN_DIR/pdf"
  for p in winapi ptyioctl; do   # not rebuilt under a running program that has it loaded
    [ "$PRN_DIR/lib$p.so" -nt "$HERE/$p.c" ] || gcc -O2 -shared -fPIC -o "$PRN_DIR/lib$p.so" "$HERE/$p.c" -ldl
  done

  cups_running || /usr/sbin/cupsd          # never start a second cupsd
  for i in $(seq 1 100); do cups_running && break; sleep 0.1; done
  cups_running || { echo "cupsd did not start" >&2; return 1; }
  for q in $QUEUES; do
    # cups-pdf reads /etc/cups/cups-pdf-<q>.conf for the device URI cups-pdf:/<q>
    printf 'Out %s\nAnonDirName %s\nUserUMask 0022\n' "$PRN_DIR/pdf/$q" "$PRN_DIR/pdf/$q" > "/etc/cups/cups-pdf-$q.conf"
    mkdir -p "$PRN_DIR/pdf/$q"
    lpadmin -p "$q" -E -v "cups-pdf:/$q" -m lsb/usr/cups-pdf/CUPS-PDF_opt.ppd 2>/dev/null
    cupsenable "$q"; cupsaccept "$q"
  done

  if ! alive socat-serial.pid; then
    socat -u "pty,raw,echo=0,link=$PRN_DIR/ttyS_R00" "open:$PRN_DIR/serial.bin,creat,append" </dev/null >/dev/null 2>"$PRN_DIR/socat-serial.log" &
    echo $! > "$PRN_DIR/socat-serial.pid"
    for i in $(seq 1 50); do [ -e "$PRN_DIR/ttyS_R00" ] && break; sleep 0.1; done
  fi
  [ -p "$PRN_DIR/LPT1" ] || { rm -f "$PRN_DIR/LPT1"; mkfifo "$PRN_DIR/LPT1"; }
  if ! alive cat-lpt.pid; then
    cat 0<>"$PRN_DIR/LPT1" >> "$PRN_DIR/lpt1.bin" 2>/dev/null &
    echo $! > "$PRN_DIR/cat-lpt.pid"
  fi
  echo "printers ready in $PRN_DIR: CUPS $QUEUES, COM $PRN_DIR/ttyS_R00, LPT $PRN_DIR/LPT1, $PRN_DIR/libwinapi.so"
}

stop() {
  local f
  for f in socat-serial.pid cat-lpt.pid; do
    alive "$f" && kill "$(cat "$PRN_DIR/$f")" 2>/dev/null || true
    rm -f "$PRN_DIR/$f"
  done
  if [ -f /run/cups/cupsd.pid ]; then kill "$(cat /run/cups/cupsd.pid)" 2>/dev/null || true; fi
}

"${1:-start}"
