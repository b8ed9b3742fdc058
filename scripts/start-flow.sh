#!/usr/bin/env bash
# Starts the Flow program from bin/ (build first with scripts/test.sh or dotnet build All.slnx).
cd "$(dirname "$0")/../bin" && MONO_IOMAP=all exec mono Flow.exe "$@"
