#!/bin/sh
# Builds everything and runs the tests under Mono and Xvfb, with the program's config and
# data folders in a temporary folder.
set -e
cd "$(dirname "$0")"
T=$(mktemp -d)
export MONO_IOMAP=all LANG=C.UTF-8 XDG_CONFIG_HOME="$T/config" XDG_DATA_HOME="$T/data"
dotnet build stubs/server/CatalogServer.csproj
xvfb-run -a dotnet test tests/seltaRen.Tests
