#!/usr/bin/env bash
# Builds the Schema Manager, starts it on a fresh database (scripts/start.sh --reset) and runs the tests against it.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
bash "$root/scripts/start.sh" --reset
dotnet test "$root/tests/SchemaManager.Tests.csproj" -nologo
