#!/usr/bin/env bash
# Builds every part and runs all tests.
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build SOLLALIO.Galileo.slnx -nologo -v q
dotnet test tests/SOLLALIO.Galileo.Tests.csproj --no-build -nologo
