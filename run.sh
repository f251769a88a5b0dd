#!/usr/bin/env bash
# Starts a brand's app on the platform stand-in, with the server stand-in behind it: ./run.sh <Brand>
# The screen is printed to standard output; actions are read from standard input (e.g. printf 'tap 3\nquit\n' | ./run.sh IxviRa).
set -euo pipefail
cd "$(dirname "$0")"
brand="${1:?usage: ./run.sh <Brand>}"
export BRAVATEC_API_URL="${BRAVATEC_API_URL:-http://127.0.0.1:5080}"

server=""
if [ -f stubs/Server/Server.csproj ]; then
  dotnet build stubs/Server/Server.csproj -nologo -v q >&2
fi
dotnet build examples/Launcher/Launcher.csproj -nologo -v q >&2

if [ -f stubs/Server/Server.csproj ]; then
  hostport="${BRAVATEC_API_URL#*://}"; hostport="${hostport%%/*}"
  host="${hostport%:*}"; port="${hostport##*:}"
  setsid dotnet run --no-build --project stubs/Server/Server.csproj >&2 &
  server=$!
  trap 'kill -- -"$server" 2>/dev/null || true' EXIT
  until (exec 3<>"/dev/tcp/$host/$port") 2>/dev/null; do
    kill -0 "$server" 2>/dev/null || { echo "the server stand-in did not start" >&2; exit 1; }
    sleep 0.2
  done
fi

dotnet run --no-build --project examples/Launcher/Launcher.csproj -- "$brand"
