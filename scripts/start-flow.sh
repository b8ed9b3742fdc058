#!/usr/bin/env bash
# Starts the Flow program from bin/ (build first with scripts/test.sh or dotnet build All.slnx), with the
# stand-ins of the services it connects to while it runs: the Device Manager (stubs/DeviceManager) on
# 127.0.0.1:64211, the AlraNia relay (stubs/AlraNiaRelay) on 127.0.0.1:8080 (Flow's vpad_relayUrl), and
# the UDisks daemon on a private system bus (scripts/udisks-bus.sh).
cd "$(dirname "$0")/../bin" || exit 1
# The Device Manager stand-in plays clickers from its standard input: it gets a pipe this script holds
# open, and ends when the script does.
fifo=$(mktemp -u) && mkfifo "$fifo" || exit 1
mono DeviceManagerStandIn.exe 64211 <"$fifo" >/dev/null 2>&1 &
device_manager=$!
exec 3>"$fifo"
rm -f "$fifo"
mono AlraNiaRelay.exe --port 8080 --data "${TMPDIR:-/tmp}/alrania-relay" >/dev/null 2>&1 &
relay=$!
trap 'kill "$device_manager" "$relay" 2>/dev/null' EXIT
MONO_IOMAP=all bash ../scripts/udisks-bus.sh mono Flow.exe "$@"
