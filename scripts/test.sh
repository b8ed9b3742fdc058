#!/usr/bin/env bash
# Builds every project and runs all tests under Xvfb; ends with the line "N passed, N failed".
set -uo pipefail
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
dotnet build All.slnx -nologo -v q -clp:ErrorsOnly || exit 1
out=$(mktemp)
xvfb-run -a dotnet test tests/Tests.csproj --no-build -nologo 2>&1 | tee "$out"
rc=${PIPESTATUS[0]}
line=$(grep -E '(Passed|Failed)! +- Failed: +[0-9]+, Passed: +[0-9]+' "$out" | tail -1)
failed=$(sed -E 's/.*Failed: +([0-9]+),.*/\1/' <<<"$line"); passed=$(sed -E 's/.*Passed: +([0-9]+),.*/\1/' <<<"$line")
echo "${passed:-0} passed, ${failed:-0} failed"
[ "$rc" -eq 0 ] && [ -n "$line" ] || exit 1
