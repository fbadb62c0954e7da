#!/usr/bin/env bash
# Stops the nginx, fastcgi-mono-server4, WELTADOR Cloud and Authenticate stand-ins that scripts/start-server.sh started (their pid files in build/run).
set -uo pipefail
cd "$(dirname "$0")/.."
run="$(pwd)/build/run"
if [ -f "$run/nginx.pid" ]; then
   kill "$(cat "$run/nginx.pid")" 2>/dev/null
   rm -f "$run/nginx.pid"
fi
if [ -f "$run/cloud.pid" ]; then
   kill "$(cat "$run/cloud.pid")" 2>/dev/null
   rm -f "$run/cloud.pid"
fi
if [ -f "$run/authenticate.pid" ]; then
   kill "$(cat "$run/authenticate.pid")" 2>/dev/null
   rm -f "$run/authenticate.pid"
fi
if [ -f "$run/fastcgi.pid" ]; then
   pid="$(cat "$run/fastcgi.pid")"
   kill -- "-$pid" 2>/dev/null || kill "$pid" 2>/dev/null
   for i in $(seq 1 20); do kill -0 "$pid" 2>/dev/null || break; sleep 0.5; done
   kill -9 "$pid" 2>/dev/null
   rm -f "$run/fastcgi.pid"
fi
exit 0
