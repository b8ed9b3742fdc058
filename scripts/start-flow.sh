#!/usr/bin/env bash
# Starts the Flow program from bin/ (build first with scripts/test.sh or dotnet build All.slnx), with the
# UDisks stand-in on a private system bus (scripts/udisks-bus.sh).
cd "$(dirname "$0")/../bin" && MONO_IOMAP=all exec bash ../scripts/udisks-bus.sh mono Flow.exe "$@"
