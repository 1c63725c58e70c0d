#!/usr/bin/env bash
# Starts the Schema Manager's PostgreSQL cluster (folder .db/ of the checkout, 127.0.0.1:5433 only) and loads
# src/Schema.sql into the database "schemamanager" when it is new; with --reset the database is made anew.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
bin=$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -n 1)
data="$root/.db"
as_postgres() { runuser -u postgres -- "$@"; }
# The postgres user must reach the folder: open the way to it where a parent of the checkout is closed.
path=""
IFS=/ read -ra parts <<<"${root#/}"
for part in "${parts[@]}"; do
	path="$path/$part"
	as_postgres test -x "$path" || chmod o+x "$path"
done
if [ ! -f "$data/PG_VERSION" ]; then
	mkdir -p "$data" && chown postgres "$data"
	as_postgres "$bin/initdb" -D "$data" -U postgres -A trust >/dev/null
fi
if ! as_postgres "$bin/pg_ctl" -D "$data" status >/dev/null 2>&1; then
	as_postgres "$bin/pg_ctl" -D "$data" -l "$data/server.log" -w \
		-o "-c listen_addresses=127.0.0.1 -p 5433 -k /tmp" start >/dev/null
fi
psql() { command psql -h 127.0.0.1 -p 5433 -U postgres -v ON_ERROR_STOP=1 -q "$@"; }
if [ "${1:-}" = "--reset" ] || [ -z "$(psql -d postgres -tAc "SELECT 1 FROM pg_database WHERE datname = 'schemamanager'")" ]; then
	psql -d postgres -c "DROP DATABASE IF EXISTS schemamanager WITH (FORCE)" -c "CREATE DATABASE schemamanager" 2>/dev/null
	psql -d schemamanager -f "$root/src/Schema.sql" >/dev/null
fi
echo "PostgreSQL: 127.0.0.1:5433, database schemamanager"
