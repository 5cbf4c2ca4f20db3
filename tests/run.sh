#!/usr/bin/env bash
# Builds the updater, the stand-ins and the tests, then runs every test under Mono in Xvfb.
set -euo pipefail
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
# Mono's registry store for the run, so that the tests leave the machine's own store alone.
export MONO_REGISTRY_PATH="$(mktemp -d)"
dotnet build stubs/SqlServer -v q -nologo
out="$(mktemp)"
set +e
xvfb-run -a -s "-screen 0 1024x768x24" dotnet test tests/Updater.Tests 2>&1 | tee "$out"
rc=${PIPESTATUS[0]}
set -e
# The totals as one plain line.
sed -n 's/.*Failed: *\([0-9]*\), Passed: *\([0-9]*\),.*/\2 passed, \1 failed/p' "$out" | tail -n 1
exit "$rc"
