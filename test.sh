#!/bin/bash
# Builds everything and runs the NUnit tests; measuring text needs an X display, so without one it runs under Xvfb.
[ -n "$DISPLAY" ] || exec xvfb-run -a "$0" "$@"
cd "$(dirname "$0")" || exit 1
dotnet build tests/Tests.csproj -nologo -v q || exit 1
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
mono "$packages/nunit.consolerunner/3.16.3/tools/nunit3-console.exe" tests/bin/Debug/net48/Tests.dll --noresult "$@"
