#!/bin/bash
# Stand-in for the Weltador.Fnd ERP access provider: (re)creates the ERP database weltador_erp on the
# local PostgreSQL, with the ERP users as login roles (ALAIN/alain, SARAH/sarah and the Touch Apps Server's IFSMOBILITY/ifsmobility, members of erp_users),
# and loads erp-seed.sql beside this script. Run as root.
set -euo pipefail

here="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
database=weltador_erp

if [ "$(id -u)" -ne 0 ]; then
   echo "load-erp-seed.sh: run as root (it works through runuser -u postgres)" >&2
   exit 1
fi

admin_psql() {
   runuser -u postgres -- psql -X -q -v ON_ERROR_STOP=1 "$@"
}

admin_psql -d postgres <<'SQL'
SET client_min_messages = warning;
DO $$
BEGIN
   IF NOT EXISTS (SELECT 1 FROM pg_roles WHERE rolname = 'erp_users') THEN
      CREATE ROLE erp_users NOLOGIN;
   END IF;
   IF NOT EXISTS (SELECT 1 FROM pg_roles WHERE rolname = 'alain') THEN
      CREATE ROLE alain LOGIN;
   END IF;
   IF NOT EXISTS (SELECT 1 FROM pg_roles WHERE rolname = 'sarah') THEN
      CREATE ROLE sarah LOGIN;
   END IF;
   IF NOT EXISTS (SELECT 1 FROM pg_roles WHERE rolname = 'ifsmobility') THEN
      CREATE ROLE ifsmobility LOGIN;
   END IF;
END
$$;
ALTER ROLE alain LOGIN PASSWORD 'alain';
ALTER ROLE sarah LOGIN PASSWORD 'sarah';
ALTER ROLE ifsmobility LOGIN PASSWORD 'ifsmobility';
GRANT erp_users TO alain, sarah, ifsmobility;
DROP DATABASE IF EXISTS weltador_erp WITH (FORCE);
CREATE DATABASE weltador_erp;
SQL

admin_psql -d "$database" < "$here/erp-seed.sql"
echo "ERP database $database loaded from $here/erp-seed.sql"
