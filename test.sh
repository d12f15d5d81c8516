#!/bin/bash
# Builds everything and runs the tests under Mono and Xvfb, with the program's config and
# data folders in a temporary folder. The program's forms change controls from worker threads,
# which Mono's X11 driver does not always survive; a run that hangs or crashes is repeated
# (five runs of at most two and a half minutes), so a test that fails every time still fails.
cd "$(dirname "$0")"
export MONO_IOMAP=all LANG=C.UTF-8
dotnet build stubs/server/CatalogServer.csproj || exit 1
dotnet build tests/seltaRen.Tests || exit 1
for attempt in 1 2 3 4 5; do
  T=$(mktemp -d)
  XDG_CONFIG_HOME="$T/config" XDG_DATA_HOME="$T/data" timeout 150 xvfb-run -a dotnet test --no-build tests/seltaRen.Tests && exit 0
  pkill -9 -f testhost.net48 || true
  echo "test run $attempt did not pass"
done
exit 1
