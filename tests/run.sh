#!/usr/bin/env bash
# Builds the updater, the stand-ins and the tests, then runs every test under Mono in Xvfb.
set -euo pipefail
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
xvfb-run -a -s "-screen 0 1024x768x24" dotnet test tests/Updater.Tests
