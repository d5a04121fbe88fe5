#!/bin/bash
# Builds the solution and runs every test. Installs what is missing and starts the servers the
# tests use (stubs/servers.sh) first.
set -e
cd "$(dirname "$0")/.."
if [ -f stubs/servers.sh ]; then
  bash stubs/servers.sh start
fi
dotnet test XCalendarApp.sln --logger "console;verbosity=normal" "$@"
