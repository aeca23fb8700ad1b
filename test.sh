#!/usr/bin/env bash
# Builds the library, the stand-ins, the example and the tests, then runs the tests under Mono.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build tests/Tests.csproj
dotnet build example/Example.csproj
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
timeout 600 mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" tests/bin/Debug/net48/Tests.dll
