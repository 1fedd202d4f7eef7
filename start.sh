#!/usr/bin/env bash
# Builds and starts d1: the SQL Server stand-in, fastcgi-mono-server4 and nginx, in the foreground.
# Stop it with Ctrl-C (or SIGTERM): it stops what it started. D1_STORE sets the stand-in's data file.
set -e
cd "$(dirname "$0")"
dotnet build src/d1/d1.csproj -nologo -v q
dotnet build stubs/SqlServer/SqlServer.csproj -nologo -v q
mkdir -p .run src/d1/images
trap 'kill $(jobs -p) 2>/dev/null; wait' EXIT
trap 'exit 0' INT TERM
mono stubs/SqlServer/bin/SqlServer.exe "${D1_STORE:-src/d1/App_Data/Website.db}" src/d1/App_Data/Website.sql > .run/sqlserver.log 2>&1 &
fastcgi-mono-server4 /socket=tcp:127.0.0.1:9000 /applications=/:"$PWD/src/d1" > .run/mono.log 2>&1 &
nginx -p "$PWD/" -c nginx.conf -e .run/nginx-error.log &
echo "d1 at http://127.0.0.1:8080/"
wait
