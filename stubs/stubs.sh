#!/usr/bin/env bash
# Starts and stops the stand-ins for the outside servers the setup talks to.
#   stubs/stubs.sh start   builds and starts every stand-in below, in the background
#   stubs/stubs.sh stop    stops the stand-ins this script started (by the ids in their pid files)
# What "start" changes on this machine, and leaves in place (nothing of it is undone, not even by "stop"):
#   - adds the line "127.0.0.1 updates.example" to /etc/hosts (once);
#   - adds a test CA made here to the system store as
#     /usr/local/share/ca-certificates/minovel-stubs-test-ca.crt and runs update-ca-certificates;
#   - binds port 443 on 127.0.0.1 while the release host stand-in runs (and 44380, 44381 for the others).
# Everything else it writes stays under $MINOVEL_STUBS_STATE (default /tmp/minovel-stubs).
# More stand-ins: write a start_<name> function that ends with "launch <name> <command...>", and add
# <name> to STANDINS; "stop" finds them through their pid files.
set -euo pipefail
ROOT="$(cd "$(dirname "$0")/.." && pwd)"
STATE="${MINOVEL_STUBS_STATE:-/tmp/minovel-stubs}"
PKI="$STATE/pki"
STANDINS="release-host server-health device-trust"
VERSION="$(sed -n 's/.*Version = "\(.*\)";.*/\1/p' "$ROOT/Minovel/src/eVAT/Setup/PackageEntry/PackageBuildInfo.cs")"

# launch <name> <command...>: runs the command in the background, its output in $STATE/<name>.log.
launch() {
  local name="$1"; shift
  nohup "$@" > "$STATE/$name.log" 2>&1 &
  echo $! > "$STATE/$name.pid"
}

# The test CA and one server certificate per host name, made once and kept in $PKI.
certificates() {
  mkdir -p "$PKI"
  if [ ! -f "$PKI/ca.crt" ]; then
    openssl req -x509 -newkey rsa:2048 -nodes -days 365 -subj "/CN=Minovel stand-in test CA" \
      -addext "basicConstraints=critical,CA:TRUE" -addext "keyUsage=critical,keyCertSign,cRLSign" \
      -keyout "$PKI/ca.key" -out "$PKI/ca.crt" 2>/dev/null
  fi
  if ! cmp -s "$PKI/ca.crt" /usr/local/share/ca-certificates/minovel-stubs-test-ca.crt; then
    cp "$PKI/ca.crt" /usr/local/share/ca-certificates/minovel-stubs-test-ca.crt
    update-ca-certificates > /dev/null
  fi
}
server_certificate() {
  local host="$1"
  [ -f "$PKI/$host.crt" ] && return
  openssl req -newkey rsa:2048 -nodes -subj "/CN=$host" -keyout "$PKI/$host.key" -out "$PKI/$host.csr" 2>/dev/null
  printf 'subjectAltName=DNS:%s\nextendedKeyUsage=serverAuth\nbasicConstraints=CA:FALSE\nkeyUsage=critical,digitalSignature,keyEncipherment\n' "$host" > "$PKI/$host.ext"
  openssl x509 -req -in "$PKI/$host.csr" -CA "$PKI/ca.crt" -CAkey "$PKI/ca.key" -CAcreateserial -days 365 \
    -extfile "$PKI/$host.ext" -out "$PKI/$host.crt" 2>/dev/null
}
hosts_line() {
  grep -qE "^127\.0\.0\.1[[:space:]]+$1\$" /etc/hosts || echo "127.0.0.1 $1" >> /etc/hosts
}

# The release host serves $STATE/release: <version>/app.zip holds the core setup stand-in as
# Minovel.Setup.exe, and stable/<version>/core.zip is the same package for the stable manifest.
start_release_host() {
  hosts_line updates.example
  server_certificate updates.example
  local core="$STATE/core-setup"
  dotnet publish "$ROOT/stubs/CoreSetup/CoreSetup.csproj" -c Release -o "$core/bin" -v q -nologo > "$STATE/core-setup.build.log"
  rm -rf "$core/package" "$STATE/release/$VERSION" "$STATE/release/stable/$VERSION"
  mkdir -p "$core/package" "$STATE/release/$VERSION" "$STATE/release/stable/$VERSION"
  cp "$core/bin/CoreSetup.exe" "$core/package/Minovel.Setup.exe"
  (cd "$core/package" && zip -q -X "$STATE/release/$VERSION/app.zip" Minovel.Setup.exe)
  cp "$STATE/release/$VERSION/app.zip" "$STATE/release/stable/$VERSION/core.zip"
  dotnet build "$ROOT/stubs/ReleaseHost/ReleaseHost.csproj" -c Release -o "$STATE/release-host" -v q -nologo > "$STATE/release-host.build.log"
  launch release-host dotnet "$STATE/release-host/ReleaseHost.dll" "$STATE/release" "$PKI/updates.example.crt" "$PKI/updates.example.key" 443
  for _ in $(seq 1 60); do
    curl -sf "https://updates.example/updates/release/$VERSION/app.zip.meta" > /dev/null && return
    sleep 0.5
  done
  echo "release host stand-in did not answer; see $STATE/release-host.log" >&2
  return 1
}

# wait_for <name> <url>: waits until the stand-in answers at the URL (any HTTP status).
wait_for() {
  for _ in $(seq 1 60); do
    curl -s -o /dev/null "$2" && return
    sleep 0.5
  done
  echo "$1 stand-in did not answer; see $STATE/$1.log" >&2
  return 1
}

# The server health endpoint https://localhost:44380/health of a server that runs $VERSION and is
# ready for its clients to update; callers pin the thumbprint of $PKI/localhost.crt.
start_server_health() {
  server_certificate localhost
  dotnet build "$ROOT/stubs/ServerHealth/ServerHealth.csproj" -c Release -o "$STATE/server-health" -v q -nologo > "$STATE/server-health.build.log"
  launch server-health dotnet "$STATE/server-health/ServerHealth.dll" "$PKI/localhost.crt" "$PKI/localhost.key" 44380 "$VERSION"
  wait_for server-health https://localhost:44380/health
}

# The device-trust endpoints under http://127.0.0.1:44381/klienskapu/devices/.
start_device_trust() {
  dotnet build "$ROOT/stubs/DeviceTrust/DeviceTrust.csproj" -c Release -o "$STATE/device-trust" -v q -nologo > "$STATE/device-trust.build.log"
  launch device-trust dotnet "$STATE/device-trust/DeviceTrust.dll" 44381
  wait_for device-trust http://127.0.0.1:44381/klienskapu/devices/verify
}

stop() {
  local file
  for file in "$STATE"/*.pid; do
    [ -e "$file" ] || continue
    kill "$(cat "$file")" 2> /dev/null || true
    rm -f "$file"
  done
}

case "${1:-}" in
  start)
    mkdir -p "$STATE"
    stop
    certificates
    for name in $STANDINS; do "start_${name//-/_}"; done
    echo "stand-ins running: $STANDINS (state in $STATE)";;
  stop) stop;;
  *) echo "usage: $0 start|stop" >&2; exit 2;;
esac
