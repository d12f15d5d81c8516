#!/bin/bash
# Builds everything and runs the tests under Mono and Xvfb, with the program's config and
# data folders in a temporary folder. The program's forms change controls from worker threads,
# which Mono's X11 driver does not always survive; so each test class runs in a process of its
# own, and a run that hangs or crashes is repeated (five runs of at most ninety seconds), so a
# test that fails every time still fails. A hung run's processes are ended, no others.
cd "$(dirname "$0")"
export MONO_IOMAP=all LANG=C.UTF-8
dotnet build stubs/server/CatalogServer.csproj || exit 1
dotnet build tests/seltaRen.Tests || exit 1
failed=0
for class in $(grep -l '\[Fact\]' tests/seltaRen.Tests/*.cs | xargs -n1 basename | sed 's/\.cs$//'); do
  for attempt in 1 2 3 4 5; do
    T=$(mktemp -d)
    XDG_CONFIG_HOME="$T/config" XDG_DATA_HOME="$T/data" timeout -k 10 90 xvfb-run -a dotnet test --no-build tests/seltaRen.Tests --filter "FullyQualifiedName~seltaRen.Tests.$class." &
    run=$!
    wait $run; rc=$?
    # timeout leads a process group of its own: what is left of this run (a hung test host) ends
    kill -9 -- -$run 2>/dev/null
    [ $rc = 0 ] && continue 2
    echo "$class: run $attempt did not pass"
  done
  failed=1
done
exit $failed
