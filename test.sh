#!/usr/bin/env bash
# Builds everything (the solution and the native stand-ins in stubs/) and runs all tests under Mono
# and Xvfb, with backslash paths mapped and the pty shim preloaded for the stand-in Garmin unit.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build ZennoMex.sln
MONO_IOMAP=all LD_PRELOAD="$PWD/stubs/bin/libptyshim.so" xvfb-run -a dotnet test ZennoMex.sln --no-build
