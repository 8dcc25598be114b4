#!/usr/bin/env bash
# Builds the whole tree and runs the tests under Mono with xunit's console runner. The device
# kit's hidden window needs an X display, so the tests run under xvfb-run.
set -uo pipefail
cd "$(dirname "$0")"
dotnet build AllaniaBodyCamSync.sln -nologo -v q || exit 1
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
out=$(mktemp)
MONO_IOMAP=all xvfb-run -a mono "$runner" tests/bin/Debug/net48/AllaniaBodyCamSync.Tests.dll | tee "$out"
status=${PIPESTATUS[0]}
summary=$(grep -o 'Total: [0-9]*, Errors: [0-9]*, Failed: [0-9]*, Skipped: [0-9]*' "$out" | tail -n 1)
rm -f "$out"
read -r total errors failed skipped <<<"$(echo "$summary" | tr -cs '0-9' ' ')"
if [ -z "${total:-}" ]; then
    echo "0 passed, 1 failed"
    exit 1
fi
echo "$((total - errors - failed - skipped)) passed, $((failed + errors)) failed, $skipped skipped"
exit "$status"
