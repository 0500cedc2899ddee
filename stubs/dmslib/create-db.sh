#!/usr/bin/env bash
# Creates the database of the DMS desktop programs (003, 005, 009) for the dmslib stand-in:
# installs PostgreSQL from Debian when it is missing, starts the cluster on 127.0.0.1:5432,
# creates the role and database dmsdesktop (password dmsdesktop, the defaults of dmslib.MainData)
# and applies dms-schema.sql beside this script. Safe to run again.
set -euo pipefail
schema="$(cd "$(dirname "$0")" && pwd)/dms-schema.sql"
if ! ls /usr/lib/postgresql/*/bin/postgres >/dev/null 2>&1; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq postgresql >/dev/null
fi
ver="$(ls /usr/lib/postgresql | sort -n | tail -1)"
pg_lsclusters -h | grep -q "^$ver main " || pg_createcluster "$ver" main >/dev/null
pg_lsclusters -h | grep -q "^$ver main .* online" || pg_ctlcluster "$ver" main start
for _ in $(seq 30); do pg_isready -q -h 127.0.0.1 -p 5432 && break; sleep 1; done
psql_pg() { runuser -u postgres -- psql -v ON_ERROR_STOP=1 -qAt "$@"; }
[ "$(psql_pg -c "SELECT 1 FROM pg_roles WHERE rolname = 'dmsdesktop'")" = 1 ] || psql_pg -c "CREATE ROLE dmsdesktop LOGIN PASSWORD 'dmsdesktop'"
[ "$(psql_pg -c "SELECT 1 FROM pg_database WHERE datname = 'dmsdesktop'")" = 1 ] || psql_pg -c "CREATE DATABASE dmsdesktop OWNER dmsdesktop"
PGPASSWORD=dmsdesktop PGOPTIONS="-c client_min_messages=warning" psql -v ON_ERROR_STOP=1 -q -h 127.0.0.1 -U dmsdesktop -d dmsdesktop -f "$schema"
echo "dmsdesktop database ready on 127.0.0.1:5432"
