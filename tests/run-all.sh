#!/usr/bin/env bash
# Builds the solution and runs every test suite; exits non-zero when any test fails.
set -euo pipefail
cd "$(dirname "$0")/.."

dotnet test Minovel.sln -c Release
