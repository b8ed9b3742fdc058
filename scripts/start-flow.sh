#!/usr/bin/env bash
# Starts the Flow program from bin/ (build first with scripts/test.sh or dotnet build All.slnx), with the
# AlraNia relay stand-in (stubs/AlraNiaRelay) on 127.0.0.1:8080 (Flow's vpad_relayUrl) while it runs, and
# the UDisks stand-in on a private system bus (scripts/udisks-bus.sh). Clickers: run the Device Manager
# stand-in (mono bin/DeviceManagerStandIn.exe, 127.0.0.1:64211) beside it.
cd "$(dirname "$0")/../bin" || exit 1
mono AlraNiaRelay.exe --port 8080 --data "${TMPDIR:-/tmp}/alrania-relay" >/dev/null 2>&1 &
relay=$!
trap 'kill "$relay" 2>/dev/null' EXIT
MONO_IOMAP=all bash ../scripts/udisks-bus.sh mono Flow.exe "$@"
