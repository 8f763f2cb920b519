#!/usr/bin/env bash
# Starts the game server stand-in on 127.0.0.1 and the game (host) pointed at it; options go to
# the host (--platform, --prefs). The server's port is GAME_SERVER_PORT (default 8421).
set -euo pipefail
cd "$(dirname "$0")"
port="${GAME_SERVER_PORT:-8421}"
dotnet build stubs/GameServer -v q -nologo >/dev/null
dotnet build host -v q -nologo >/dev/null
dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll --port "$port" > gameserver.log 2>&1 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
sleep 1
dotnet host/bin/Debug/net10.0/Host.dll --server "http://127.0.0.1:$port" "$@"
