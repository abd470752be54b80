#!/usr/bin/env bash
# Builds the solution and runs every test suite; exits non-zero when any test fails.
#   1. dotnet test Minovel.sln: the contracts tests, natively.
#   2. the setup's start under Wine (stubs/run-setup.sh --silent), checked for its refusal of the stand-in core;
#   3. tests/Minovel.Setup.Tests: published for win-x64 and run under Wine (prefix made once in .wine/ of
#      this clone) on an Xvfb display of its own, against the stand-ins of stubs/stubs.sh, which says what
#      it changes on this machine. The stand-ins and the display are stopped at the end.
set -euo pipefail
cd "$(dirname "$0")/.."
ROOT="$PWD"

dotnet test Minovel.sln -c Release

# The start: the setup program records its evidence, downloads the core from the stand-in release host,
# verifies it and refuses it, since the stand-in core is not the pinned one (exit 1603; Wine passes on 67).
# stubs/run-setup.sh makes the Wine prefix (.wine of this clone) when it is missing; the tests below use it too.
WINE=/usr/lib/wine/wine64
export WINEPREFIX="$ROOT/.wine" WINEDEBUG=-all
mkdir -p out
code=0
MINOVEL_SETUP_WORK="$ROOT/out/setup-start" stubs/run-setup.sh --silent > out/setup-start.log 2>&1 || code=$?
if [ "$code" != 67 ] || ! grep -q "A host csomagja" out/setup-start.log || ! grep -q '"package-entry"' out/setup-start.log; then
  echo "setup start: 0 passed, 1 failed (exit $code)"; cat out/setup-start.log; exit 1
fi
echo "setup start: 1 passed, 0 failed"

dotnet publish tests/Minovel.Setup.Tests -r win-x64 --self-contained -c Release -o out/setup-tests -v q -nologo

display=90
while [ -e "/tmp/.X11-unix/X$display" ] || [ -e "/tmp/.X$display-lock" ]; do display=$((display + 1)); done
Xvfb ":$display" -screen 0 1024x768x24 > /dev/null 2>&1 &
xvfb=$!
trap 'kill $xvfb 2> /dev/null || true; "$ROOT/stubs/stubs.sh" stop' EXIT
stubs/stubs.sh start

DISPLAY=":$display" timeout 900 "$WINE" out/setup-tests/Minovel.Setup.Tests.exe
