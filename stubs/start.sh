#!/bin/bash
# Starts the app: starts the servers it talks to (stubs/servers.sh: Radicale and the stand-in server), builds the
# Android host (stubs/AndroidHost, which builds the app with it) and runs it with this terminal's stdin/stdout,
# so that the user types the host's commands ('help' lists them).
#   bash stubs/start.sh [--data DIR] [--onetask STORE] [--closed | URI]     (arguments go to the host; see stubs/AndroidHost/Program.cs)
set -e
STUBS="$(cd "$(dirname "$0")" && pwd)"
bash "$STUBS/servers.sh" start
echo "Building the app and the Android host..."
log="$(mktemp)"
dotnet build "$STUBS/AndroidHost/Stubs.AndroidHost.csproj" -nologo > "$log" 2>&1 || { cat "$log" >&2; rm -f "$log"; exit 1; }
rm -f "$log"
exec dotnet "$STUBS/AndroidHost/bin/Debug/net10.0/Stubs.AndroidHost.dll" --root "$(dirname "$STUBS")" "$@"
