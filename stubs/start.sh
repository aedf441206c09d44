#!/bin/bash
# Builds and starts the service under mono-service, the stand-in for Windows' Service Control Manager,
# with the update server stand-in publishing VERSION (1.1 unless given; "none" starts no server).
# Usage: bash stubs/start.sh [VERSION]; stop it with: kill -TERM $(cat bin/service.lock)
set -e
cd "$(dirname "$0")/.."
dotnet build src -o bin -v q -nologo
mcs -out:bin/AutoUnZipUpdater.exe stubs/AutoUnZipUpdater.cs
mkdir -p "${MONO_REGISTRY_PATH:-/etc/mono/registry}/LocalMachine/software/microsoft/windows/currentversion/run"
version=${1:-1.1}
if [ "$version" != none ]; then
    coproc python3 stubs/update-server.py 8080 "$version" bin/AutoUnZipUpdater.exe
    read -u "${COPROC[0]}" && trap "kill $COPROC_PID" EXIT
fi
http_proxy=http://127.0.0.1:8080 mono-service --no-daemon -l:bin/service.lock bin/AutoUnZipService.exe
