#!/usr/bin/env bash
# Publishes the setup program (Minovel.Setup) for win-x64, starts the stand-ins (stubs/stubs.sh,
# which says what it changes on this machine), and runs the setup under Wine on its own Xvfb display.
#   stubs/run-setup.sh [setup arguments...]      e.g. stubs/run-setup.sh --silent
# It exits with the setup's exit code as Wine passes it on (the low 8 bits: 1603 arrives as 67); a setup
# still running after $MINOVEL_SETUP_TIMEOUT seconds (default 600, e.g. at an unanswered dialog) is ended.
# Left behind in $MINOVEL_SETUP_WORK (default /tmp/minovel-setup): the published setup, the Wine prefix
# (unless WINEPREFIX is given; a new prefix maps the missing Windows UI fonts to DejaVu Sans), a
# screenshot of the display every second while the setup runs, and the setup's output.
# The stand-ins and the Xvfb display it started are stopped at the end; nothing else is undone.
set -euo pipefail
ROOT="$(cd "$(dirname "$0")/.." && pwd)"
WORK="${MINOVEL_SETUP_WORK:-/tmp/minovel-setup}"
WINE=/usr/lib/wine/wine64
export WINEPREFIX="${WINEPREFIX:-$WORK/wineprefix}" WINEDEBUG="${WINEDEBUG:--all}"
mkdir -p "$WORK"

dotnet publish "$ROOT/Minovel/Minovel.Setup.csproj" -r win-x64 --self-contained -c Release -o "$WORK/publish" -v q -nologo -clp:ErrorsOnly
"$ROOT/stubs/stubs.sh" start

if [ ! -d "$WINEPREFIX/drive_c" ]; then
  "$WINE" wineboot -i > "$WORK/wineboot.log" 2>&1
  for font in "Segoe UI" "Microsoft Sans Serif" "Tahoma"; do
    "$WINE" reg add 'HKCU\Software\Wine\Fonts\Replacements' /v "$font" /d "DejaVu Sans" /f > /dev/null
  done
fi

display=90
while [ -e "/tmp/.X11-unix/X$display" ] || [ -e "/tmp/.X$display-lock" ]; do display=$((display + 1)); done
Xvfb ":$display" -screen 0 1024x768x24 > /dev/null 2>&1 &
xvfb=$!
trap 'kill $xvfb 2> /dev/null || true; "$ROOT/stubs/stubs.sh" stop' EXIT
export DISPLAY=":$display"
sleep 1

rm -rf "$WORK/screens"; mkdir -p "$WORK/screens"
started="$WORK/started"; touch "$started"
timeout "${MINOVEL_SETUP_TIMEOUT:-600}" "$WINE" "$WORK/publish/Minovel.Setup.exe" "$@" > "$WORK/setup.out" 2>&1 &
setup=$!
shot=0
while kill -0 $setup 2> /dev/null; do
  shot=$((shot + 1)); import -window root "$WORK/screens/screen-$(printf %03d $shot).png" 2> /dev/null || true; sleep 1
done
code=0; wait $setup || code=$?
/usr/lib/wine/wineserver -w || true

echo "setup output:"; iconv -f CP1252 -t UTF-8 "$WORK/setup.out" || cat "$WORK/setup.out"
echo "setup exit code (low 8 bits): $code"
echo "screenshots: $WORK/screens"
echo "evidence written by this run:"
find "$WINEPREFIX/drive_c" -path '*Minovel*' -type f -newer "$started" -print
find "$WINEPREFIX/drive_c" -path '*InstallerEvidence*' -name process.json -newer "$started" -exec cat {} \;
exit $code
