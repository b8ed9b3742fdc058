#!/usr/bin/env bash
# Runs a command with a private D-Bus standing for the system bus, on which the UDisks stand-in
# (bin/UDisksStandIn.exe, stubs/UDisks) answers as org.freedesktop.UDisks: Flow's licence utilities
# list USB volumes through it. Extra volumes: UDISKS_VOLUMES="SERIAL=MOUNTPATH ...".
# Usage: scripts/udisks-bus.sh COMMAND [ARGS...]   (bus and stand-in stop with the command; stopping
# the script stops the command too)
bin="$(cd "$(dirname "$0")/../bin" && pwd)"
out=$(dbus-daemon --session --fork --print-address=1 --print-pid=1) || exit 1
export DBUS_SYSTEM_BUS_ADDRESS=$(sed -n 1p <<<"$out")
bus_pid=$(sed -n 2p <<<"$out")
# shellcheck disable=SC2086
mono "$bin/UDisksStandIn.exe" ${UDISKS_VOLUMES:-} >/dev/null &
standin_pid=$!
trap 'kill $cmd_pid $standin_pid $bus_pid 2>/dev/null' EXIT
trap 'exit 143' TERM INT
for _ in $(seq 100); do
  dbus-send --bus="$DBUS_SYSTEM_BUS_ADDRESS" --dest=org.freedesktop.DBus --print-reply /org/freedesktop/DBus \
    org.freedesktop.DBus.NameHasOwner string:org.freedesktop.UDisks 2>/dev/null | grep -q 'boolean true' && break
  sleep 0.1
done
"$@" &
cmd_pid=$!
wait $cmd_pid
