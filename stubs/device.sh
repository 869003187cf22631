#!/usr/bin/env bash
# Stand-in device (see README): a pseudo-terminal made with socat whose other end is the responder
# (stubs/responder.sh, or the command given second), and the LD_PRELOAD shim that lets Mono's
# SerialPort open it. Usage: stubs/device.sh [DIR [RESPONDER]]; DIR (default /tmp/device) gets
# port (the serial port to open), modemlines.so (the shim) and received (every line the device got).
# Runs until stopped.
set -eu
here=$(cd "$(dirname "$0")" && pwd)
dir=${1:-/tmp/device}
mkdir -p "$dir"
rm -f "$dir/port" "$dir/received"
gcc -shared -fPIC -o "$dir/modemlines.so" "$here/modemlines.c" -ldl
export DEVICE_LOG="$dir/received"
trap 'kill $(jobs -p) 2>/dev/null' EXIT
trap 'exit 0' TERM INT
socat PTY,link="$dir/port",raw,echo=0 EXEC:"${2:-$here/responder.sh}" &
while [ ! -e "$dir/port" ]; do sleep 0.1; done
# Held open, the port lives through the program's own opens and closes.
sleep infinity < "$dir/port" &
echo "port: $dir/port"
echo "shim: LD_PRELOAD=$dir/modemlines.so"
wait
