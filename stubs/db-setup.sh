#!/bin/bash
# Stands in for the SQL Server instance of a site: starts the local PostgreSQL 15 that the
# TSqlStandIn provider talks to, and creates role pops (password pops) and database pops if missing.
# Usage: db-setup.sh [--recreate]   (--recreate drops and recreates the database; the stand-in then
# loads db/*.sql again on its first connection)
set -e
service postgresql start >/dev/null
for i in $(seq 1 30); do pg_isready -q -h 127.0.0.1 && break; sleep 1; done
pg_isready -q -h 127.0.0.1 || { echo "postgresql did not start" >&2; exit 1; }
psql_do() { su postgres -c "psql -v ON_ERROR_STOP=1 -tAc \"$1\""; }
psql_do "SELECT 1 FROM pg_roles WHERE rolname='pops'" | grep -q 1 \
  || psql_do "CREATE ROLE pops LOGIN PASSWORD 'pops'" >/dev/null
if [ "$1" = "--recreate" ]; then
  psql_do "DROP DATABASE IF EXISTS pops WITH (FORCE)" >/dev/null
fi
psql_do "SELECT 1 FROM pg_database WHERE datname='pops'" | grep -q 1 \
  || su postgres -c "createdb -O pops pops"
echo "postgresql ready: Host=127.0.0.1;Port=5432;Username=pops;Password=pops;Database=pops"
