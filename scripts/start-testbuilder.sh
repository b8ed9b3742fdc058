#!/usr/bin/env bash
# Starts the TestBuilder program from bin/ (build first with scripts/test.sh or dotnet build All.slnx),
# with the homework server stand-in (stubs/HomeworkServer) on 127.0.0.1:8642 while it runs; TestBuilder
# publishes homework there when the homework prefix ends in "#local".
cd "$(dirname "$0")/../bin" || exit 1
mono HomeworkServer.exe --port 8642 --data "${TMPDIR:-/tmp}/homework-server" >/dev/null 2>&1 &
homework_server=$!
trap 'kill "$homework_server" 2>/dev/null' EXIT
MONO_IOMAP=all mono TestBuilderLinux.exe "$@"
