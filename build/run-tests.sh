#!/usr/bin/env bash
# Builds everything in ElvaRo.sln and runs every test project that the solution lists under tests/.
# net48 tests run under Mono with xunit.runner.console 2.9.3 inside Xvfb; net10.0 tests with dotnet test.
set -uo pipefail
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
dotnet build ElvaRo.sln -c Debug -nologo -v:q || exit 1
NUGET="${NUGET_PACKAGES:-$HOME/.nuget/packages}"
RUNNER="$NUGET/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
LOG="$(mktemp)"
status=0
for proj in $(dotnet sln ElvaRo.sln list | tr '\\' / | grep '^tests/[^/]*/[^/]*Tests\.csproj$'); do
  name="$(basename "$proj" .csproj)"
  if grep -q '<TargetFramework>net48' "$proj"; then
    xvfb-run -a mono "$RUNNER" "bin/$name/$name.dll" -noshadow -parallel none 2>&1 | tee -a "$LOG"
    [ "${PIPESTATUS[0]}" -eq 0 ] || status=1
  else
    dotnet test "$proj" -nologo 2>&1 | tee -a "$LOG"
    [ "${PIPESTATUS[0]}" -eq 0 ] || status=1
  fi
done
# One closing line over all runners: xunit's "Total: N, Errors: E, Failed: F" and dotnet test's
# "Passed: P, Failed: F" summaries.
python3 - "$LOG" <<'PY'
import re, sys
text = open(sys.argv[1], errors="replace").read()
passed = failed = 0
for t, e, f, s in re.findall(r"Total: (\d+), Errors: (\d+), Failed: (\d+), Skipped: (\d+)", text):
    passed += int(t) - int(f) - int(s); failed += int(f) + int(e)
for f, p in re.findall(r"Failed:\s+(\d+), Passed:\s+(\d+)", text):
    passed += int(p); failed += int(f)
print(f"{passed} passed, {failed} failed")
PY
rm -f "$LOG"
exit $status
