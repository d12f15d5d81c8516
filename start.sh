#!/bin/bash
# Starts the program under Mono with the stand-ins it needs: the catalog server stand-in
# (port 80 of this machine), the SMTP stand-in (port 25), explorer.exe on the PATH, and
# Xvfb when there is no display. Arguments are passed to the program, e.g. the unattended
# upload: ./start.sh username=seller1 password=seller-pass1 profile="Buyer AG" catalogpath=...
set -e
cd "$(dirname "$0")"
ROOT=$(pwd)
dotnet build -v q seltaRen/seltaRen.csproj >/dev/null
dotnet build -v q stubs/server/CatalogServer.csproj >/dev/null
dotnet build -v q stubs/smtp/SmtpSink.csproj >/dev/null
for host in upload.example catman.example mailhub.example; do
  grep -q "[[:space:]]$host\b" /etc/hosts || echo "127.0.0.1 $host" >> /etc/hosts
done
STATE=${CATMAN_STATE:-$ROOT/stubs/state}
mkdir -p "$STATE"
if ! (exec 3<>/dev/tcp/127.0.0.1/80) 2>/dev/null; then
  mono stubs/server/bin/Debug/net48/CatalogServer.exe stubs/server/data "$STATE/server" >"$STATE/server.log" 2>&1 &
fi
if ! (exec 3<>/dev/tcp/127.0.0.1/25) 2>/dev/null; then
  mono stubs/smtp/bin/Debug/net48/SmtpSink.exe "$STATE/mail" >"$STATE/smtp.log" 2>&1 &
fi
sleep 1
export MONO_IOMAP=all LANG=C.UTF-8 PATH="$ROOT/stubs/explorer:$PATH"
cd seltaRen/bin/Debug/net48
if [ -z "$DISPLAY" ]; then
  exec xvfb-run -a mono seltaRen.exe "$@"
fi
exec mono seltaRen.exe "$@"
