#!/usr/bin/env bash
# Starts the servers' stand-in (stubs/Servidor) on a free loopback port, runs the app with
# http_proxy pointing at it, passes standard input through (typed commands, see README.md), and
# stops the server when the app ends.
set -e
cd "$(dirname "$0")"
for proyecto in Aplicacion.csproj stubs/Servidor/Servidor.csproj; do
	dotnet build -nologo "$proyecto" > /tmp/start-build.log 2>&1 || { cat /tmp/start-build.log >&2; exit 1; }
done
PUERTO=$(python3 -c 'import socket; s = socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')
dotnet stubs/Servidor/bin/Debug/net10.0/Servidor.dll "$PUERTO" </dev/null &
SERVIDOR=$!
trap 'kill $SERVIDOR 2>/dev/null' EXIT
until (exec 3<>"/dev/tcp/127.0.0.1/$PUERTO") 2>/dev/null; do sleep 0.2; done
http_proxy="http://127.0.0.1:$PUERTO" dotnet bin/Debug/net10.0/Aplicacion.dll
