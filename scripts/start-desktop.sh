#!/usr/bin/env bash
# Starts the Desktop program from bin/ (build first with scripts/test.sh or dotnet build All.slnx).
# Its data (the local database DesktopDB.s3db among it) lives in ~/.Cornerstone/Desktop/Data.
cd "$(dirname "$0")/../bin" || exit 1
MONO_IOMAP=all exec mono DesktopLinux.exe "$@"
