#!/usr/bin/env bash
# Builds the solution, runs the tests under Mono from the test output folder and ends with the
# line "N passed, N failed". Exits non-zero when the build or a test fails.
set -uo pipefail
cd "$(dirname "$0")"
dotnet build Aplicativo.sln -nologo -v q || exit 1
cd tests/Aplicativo.Tests/bin/Debug/net48
MONO_IOMAP=all mono xunit.console.exe Aplicativo.Tests.dll | tee xunit.log
status=${PIPESTATUS[0]}
summary=$(grep -o 'Total: [0-9]*, Errors: [0-9]*, Failed: [0-9]*, Skipped: [0-9]*' xunit.log | tail -n 1)
[ -n "$summary" ] || { echo "0 passed, 1 failed"; exit 1; }
read -r total errors failed skipped <<<"$(echo "$summary" | tr -dc '0-9 ' | tr -s ' ')"
echo "$((total - failed - skipped)) passed, $((failed + errors)) failed"
exit "$status"
