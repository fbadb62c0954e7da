#!/usr/bin/env bash
# Makes sure the machine's PostgreSQL cluster runs (it holds the ERP stand-in's database).
set -euo pipefail
if ! pg_isready -q -h 127.0.0.1; then
  cluster=$(pg_lsclusters -h | awk 'NR==1 {print $1, $2}')
  pg_ctlcluster $cluster start
fi
for i in $(seq 1 30); do pg_isready -q -h 127.0.0.1 && exit 0; sleep 1; done
echo "PostgreSQL did not start" >&2; exit 1
