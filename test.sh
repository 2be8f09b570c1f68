#!/usr/bin/env bash
# Builds everything, starts the local services (stubs/services.sh), runs all tests under Mono, stops the services.
set -uo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build BlackLists.slnx -v q -nologo || exit 1
bash stubs/services.sh start || exit 1
xvfb-run -a dotnet test tests/ListasNegras.Tests --no-build -nologo
status=$?
bash stubs/services.sh stop
exit $status
