#!/usr/bin/env bash
# Builds, creates the database from schema and seed when absent, and serves the API on
# http://127.0.0.1:$PORT (default 8080) through fastcgi-mono-server4 behind nginx, in the
# foreground until stopped.
set -euo pipefail
cd "$(dirname "$0")"
root=$(pwd)
PORT=${PORT:-8080}
FCGI_PORT=${FCGI_PORT:-9000}
web=$root/SOLLALIO.Galileo.WebAPI
run=${RUN_DIR:-$root/.run}
export MONO_IOMAP=all

dotnet build SOLLALIO.Galileo.slnx -nologo -v q
mono stubs/UpdateDatabase/bin/Debug/net48/UpdateDatabase.exe "$web/App_Data/Galileo.sqlite" SOLLALIO.Galileo.Data/Schema/schema.sql

mkdir -p "$run" "$web/App_Data/Logs"
sed -e "s|@RUN@|$run|g" -e "s|@PORT@|$PORT|g" -e "s|@FCGI_PORT@|$FCGI_PORT|g" -e "s|@ROOT@|$web|g" \
    scripts/nginx.conf.in > "$run/nginx.conf"

pids=()
trap 'kill "${pids[@]}" 2>/dev/null; wait' EXIT INT TERM
# ASP.NET shadow-copies bin/, but not the native SQLite.Interop stand-in beside it.
(cd "$web" && LD_LIBRARY_PATH="$web/bin" exec fastcgi-mono-server4 /applications=/:"$web" /socket=tcp:127.0.0.1:"$FCGI_PORT" \
    /logfile="$run/fastcgi.log") &
pids+=($!)
nginx -c "$run/nginx.conf" -p "$run" &
pids+=($!)
echo "Serving on http://127.0.0.1:$PORT/"
wait -n
