#!/bin/sh
# Builds the SQLite.Interop stand-in (SQLite.Interop.c) as OUTDIR/libSQLite.Interop.so
# against the system libsqlite3 (Debian: apt-get install gcc libsqlite3-dev).
# Usage: build.sh OUTDIR
# Put System.Data.SQLite.dll.config (this folder) beside System.Data.SQLite.dll
# in the same bin folder so that Mono maps "SQLite.Interop.dll" to this library.
# Where Mono shadow-copies the assemblies (ASP.NET, fastcgi-mono-server4) the
# .config goes along but this library does not: run such a host with
# LD_LIBRARY_PATH=<that bin folder>.
set -eu
if [ $# -ne 1 ]; then
  echo "usage: $0 OUTDIR" >&2
  exit 2
fi
here=$(cd "$(dirname "$0")" && pwd)
mkdir -p "$1"
${CC:-gcc} -shared -fPIC -O2 -Wall -Wextra -o "$1/libSQLite.Interop.so" \
  "$here/SQLite.Interop.c" -lsqlite3
