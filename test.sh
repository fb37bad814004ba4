#!/usr/bin/env bash
# Builds everything (the solution and the native stand-ins in stubs/) and runs all tests under Mono
# and Xvfb, with backslash paths mapped and the pty shim preloaded for the stand-in Garmin unit.
# Mono's save dialog starts in the folder it last showed, or on the Desktop when that folder is gone,
# and refuses to save while the folder it shows does not exist: XDG_DESKTOP_DIR gives it one that does.
# A test that still waits on a window is stopped after a few minutes.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build ZennoMex.sln
XDG_DESKTOP_DIR="$PWD" MONO_IOMAP=all LD_PRELOAD="$PWD/stubs/bin/libptyshim.so" \
  xvfb-run -a dotnet test ZennoMex.sln --no-build --blame-hang-timeout 3m --blame-hang-dump-type none
