#!/usr/bin/env bash
# Installs what the machine needs to build, test and run the Touch Apps Server (Debian packages).
set -euo pipefail
packages="mono-complete mono-fastcgi-server4 nginx-light postgresql xvfb xauth"
missing=""
for p in $packages; do
  dpkg -s "$p" >/dev/null 2>&1 || missing="$missing $p"
done
if [ -n "$missing" ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $missing
fi
