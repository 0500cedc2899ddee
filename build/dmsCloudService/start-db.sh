#!/usr/bin/env bash
# Starts the dms database for the cloud service (007) and its tests: installs PostgreSQL from
# Debian when it is missing, starts the cluster on 127.0.0.1:5432, creates the role and database
# dms (password dms, as in 007_dmsCloudService/appsettings.json) and applies
# 007_dmsCloudService/db/schema.sql. Safe to run again.
set -euo pipefail
schema="$(cd "$(dirname "$0")/../.." && pwd)/007_dmsCloudService/db/schema.sql"
if ! ls /usr/lib/postgresql/*/bin/postgres >/dev/null 2>&1; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq postgresql >/dev/null
fi
ver="$(ls /usr/lib/postgresql | sort -n | tail -1)"
pg_lsclusters -h | grep -q "^$ver main " || pg_createcluster "$ver" main >/dev/null
pg_lsclusters -h | grep -q "^$ver main .* online" || pg_ctlcluster "$ver" main start
for _ in $(seq 30); do pg_isready -q -h 127.0.0.1 -p 5432 && break; sleep 1; done
psql_pg() { runuser -u postgres -- psql -v ON_ERROR_STOP=1 -qAt "$@"; }
[ "$(psql_pg -c "SELECT 1 FROM pg_roles WHERE rolname = 'dms'")" = 1 ] || psql_pg -c "CREATE ROLE dms LOGIN PASSWORD 'dms'"
[ "$(psql_pg -c "SELECT 1 FROM pg_database WHERE datname = 'dms'")" = 1 ] || psql_pg -c "CREATE DATABASE dms OWNER dms"
PGPASSWORD=dms PGOPTIONS="-c client_min_messages=warning" psql -v ON_ERROR_STOP=1 -q -h 127.0.0.1 -U dms -d dms -f "$schema"
echo "dms database ready on 127.0.0.1:5432"
