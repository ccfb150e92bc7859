#!/bin/bash
# Builds if needed, starts the stand-in server on loopback with the given world (or the shipped one), then the
# client; the server ends when the client closes.
world=${1:+$(realpath "$1")}
cd "$(dirname "$0")" || exit 1
dotnet build tests/Tests.csproj -nologo -v q || exit 1
mono stubs/Server/bin/Debug/net48/Server.exe $world &
server=$!
trap 'kill $server' EXIT
until (echo > /dev/tcp/127.0.0.1/7000) 2>/dev/null; do sleep 0.2; done
mono src/bin/Debug/net48/Client.exe
