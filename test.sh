#!/usr/bin/env bash
# Starts the program through start.sh (which builds every part, tests included) on
# 127.0.0.1:$TEST_PORT (default 8089) with a fresh database
# (SOLLALIO.Galileo.WebAPI/App_Data/Galileo.sqlite is recreated), runs all tests, and stops it.
set -euo pipefail
cd "$(dirname "$0")"
root=$(pwd)
export MONO_IOMAP=all
export PORT=${TEST_PORT:-8089} FCGI_PORT=${TEST_FCGI_PORT:-9089} RUN_DIR=$root/.run/test
rm -f SOLLALIO.Galileo.WebAPI/App_Data/Galileo.sqlite
mkdir -p "$RUN_DIR"
./start.sh > "$RUN_DIR/server.log" 2>&1 &
server=$!
trap 'kill $server 2>/dev/null; wait $server 2>/dev/null || true' EXIT
for _ in $(seq 1 180); do
    code=$(curl -s -o /dev/null -w '%{http_code}' "http://127.0.0.1:$PORT/api/assessments" || true)
    [ "$code" = 401 ] && break
    kill -0 $server 2>/dev/null || { cat "$RUN_DIR/server.log"; exit 1; }
    sleep 1
done
[ "$code" = 401 ] || { echo "The program did not start"; cat "$RUN_DIR/server.log"; exit 1; }
GALILEO_URL="http://127.0.0.1:$PORT/" GALILEO_DB="$root/SOLLALIO.Galileo.WebAPI/App_Data/Galileo.sqlite" \
    dotnet test tests/SOLLALIO.Galileo.Tests.csproj --no-build -nologo
