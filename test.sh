#!/usr/bin/env bash
# Builds and starts the site with start.sh on a new data file, waits until it answers, runs the tests, then stops it.
cd "$(dirname "$0")"
rm -f .run/test.db
D1_STORE=.run/test.db ./start.sh &
site=$!
trap 'kill $site; wait $site' EXIT
for i in $(seq 120); do curl -sf -o /dev/null http://127.0.0.1:8080/ && break; sleep 1; done
dotnet test tests/d1.Tests
