#!/bin/bash
# The start: builds everything, starts the server stand-in, waits until it listens, then runs the
# game (stubs/Player), which reads typed commands on standard input. The server's own lines (OTPs,
# captcha codes) go to standard error; it stops when this script closes its input.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build Game.sln -nologo -v q -clp:NoSummary >&2
coproc SERVER {
    dotnet stubs/Server/bin/Debug/net10.0/Server.dll 2>&1 | while IFS= read -r line; do
        echo "$line" >&2
        if [ "$line" = "server ready" ]; then echo ready; fi
    done
}
read -r ready <&"${SERVER[0]}"
dotnet stubs/Player/bin/Debug/net10.0/Player.dll "$@" || true
exec {SERVER[1]}>&-
wait "$SERVER_PID" 2>/dev/null || true
