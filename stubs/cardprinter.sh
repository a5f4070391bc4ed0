#!/usr/bin/env bash
# Stand-in for the card printer (a device, not rebuilt here): starts cupsd when it
# is not running and adds the CUPS queue CardPrinter, whose device is a file that
# holds, byte for byte, the PostScript of the last card printed. Running it twice is harmless.
set -euo pipefail
out=/tmp/CardPrinter.ps
conf=/etc/cups/cups-files.conf
grep -q '^FileDevice Yes' "$conf" || { echo 'FileDevice Yes' >> "$conf"; pkill -x cupsd || true; while pgrep -x cupsd > /dev/null; do sleep 0.2; done; }
for i in $(seq 100); do lpstat -r 2>/dev/null | grep -q 'is running' && break; pgrep -x cupsd > /dev/null || cupsd || true; sleep 0.2; done
lpadmin -p CardPrinter -E -v "file://$out" -P "$(dirname "$0")/CardPrinter.ppd" || { tail -n 20 /var/log/cups/error_log; exit 1; }
echo "CardPrinter prints to $out"
