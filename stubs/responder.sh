#!/usr/bin/env bash
# Stand-in device (see README): answers each line that reaches it over the serial port with one line.
#   HELLO ...          -> READY   (the header that puts it in its ready state)
#   SET name value...  -> OK      (keeps the value)
#   GET name           -> OK value, or ERROR when the name was never set
#   anything else      -> ERROR
# Every line it gets is appended to $DEVICE_LOG when that is set.
set -f
declare -A values
while IFS= read -r line; do
    line=${line%$'\r'}
    [ -n "${DEVICE_LOG:-}" ] && printf '%s\n' "$line" >> "$DEVICE_LOG"
    set -- $line
    case "${1:-}" in
    HELLO) echo "READY" ;;
    SET) if [ $# -ge 3 ]; then values[$2]="${*:3}"; echo "OK"; else echo "ERROR usage: SET name value"; fi ;;
    GET) if [ -n "${2:-}" ] && [ -n "${values[$2]+set}" ]; then echo "OK ${values[$2]}"; else echo "ERROR not set: ${2:-}"; fi ;;
    *) echo "ERROR unknown command: ${1:-}" ;;
    esac
done
