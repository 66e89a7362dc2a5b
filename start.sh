#!/usr/bin/env bash
# Starts the game as a player would: the local stand-ins for the mail server and the game's web
# server (https, reached through http_proxy; its certificate made and trusted first), then the
# example host, which plays the scenes and reads commands from standard input.
# Settings (environment): STUB_DATA_DIR (the player's saves and settings, default ~/.game-stub),
# STUB_EMAIL (the signed-in account; empty = signed out), STUB_DEVICE_ID, STUB_VERSION,
# GAMESERVER_PORT (default 5080), GAMESERVER_DATA, MAIL_SPOOL (default /tmp/game-mail).
set -euo pipefail
cd "$(dirname "$0")"
export MAIL_SPOOL=${MAIL_SPOOL:-/tmp/game-mail}
port=${GAMESERVER_PORT:-5080}
export GAMESERVER_DATA=${GAMESERVER_DATA:-$HOME/.game-server/data.json}
mkdir -p "$(dirname "$GAMESERVER_DATA")"

bash stubs/mail/mailserver.sh || echo "(mail server stand-in not started; the game goes on without it)" >&2
bash stubs/certificate.sh game-backend.example game-backend-stand-in || echo "(web server certificate not made; the game's online requests will fail)" >&2
dotnet build Game.sln -v q --nologo >/dev/null

if ! (exec 3<>/dev/tcp/127.0.0.1/"$port") 2>/dev/null; then
	dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll --urls "http://127.0.0.1:$port" >/tmp/gameserver.log 2>&1 &
	server=$!
	trap 'kill $server 2>/dev/null' EXIT
	for _ in $(seq 100); do
		(exec 3<>/dev/tcp/127.0.0.1/"$port") 2>/dev/null && break
		sleep 0.1
	done
fi

http_proxy=http://127.0.0.1:$port dotnet examples/Play/bin/Debug/net10.0/Play.dll
