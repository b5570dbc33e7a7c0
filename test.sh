#!/usr/bin/env bash
# Builds the solution and runs its tests, with the local hosts the tests need:
# azurite (Azure Blob Storage emulator, from npm) on 127.0.0.1:10000 and a PostgreSQL server of its own
# (on a Unix socket) standing in for SQL Server.
set -euo pipefail
cd "$(dirname "$0")"

HOSTS="$PWD/.hosts"
RUN="$(mktemp -d /tmp/dataplus-hosts.XXXXXX)"
chmod 755 "$RUN"
PIDS=()
cleanup() {
    for pid in "${PIDS[@]}"; do kill "$pid" 2>/dev/null || true; done
    [ -f "$RUN/pg/PG_VERSION" ] && as_postgres pg_ctl -D "$RUN/pg" -m immediate stop >/dev/null 2>&1 || true
    [ -n "${KEEP_RUN:-}" ] || rm -rf "$RUN"
}
trap cleanup EXIT

as_postgres() {
    if [ "$(id -u)" = "0" ]; then runuser -u postgres -- "$@"; else "$@"; fi
}

# azurite
if [ ! -x "$HOSTS/node_modules/.bin/azurite-blob" ]; then
    npm install --prefix "$HOSTS" --no-save --no-package-lock azurite@3.37.0 >/dev/null
fi
"$HOSTS/node_modules/.bin/azurite-blob" --blobHost 127.0.0.1 --blobPort 10000 --location "$RUN/azurite" \
    --silent --skipApiVersionCheck >"$RUN/azurite.log" 2>&1 &
PIDS+=($!)

# PostgreSQL: a cluster of its own, listening on a socket only
PG_BIN="$(ls -d /usr/lib/postgresql/*/bin | sort -V | tail -1)"
export PATH="$PG_BIN:$PATH"
PG_PORT=54329
mkdir -p "$RUN/pg" "$RUN/sock" && chown postgres "$RUN/pg" "$RUN/sock" 2>/dev/null || true
as_postgres initdb -D "$RUN/pg" -U postgres -A trust >/dev/null
as_postgres pg_ctl -D "$RUN/pg" -l "$RUN/pg/server.log" -w \
    -o "-c listen_addresses='' -c unix_socket_directories='$RUN/sock' -p $PG_PORT" start >/dev/null
as_postgres psql -h "$RUN/sock" -p "$PG_PORT" -U postgres -q -v ON_ERROR_STOP=1 <<'SQL'
CREATE DATABASE dataplus;
\c dataplus
CREATE TABLE "Customers" ("ID" int PRIMARY KEY, "Name" text);
CREATE TABLE "Orders" ("ID" int PRIMARY KEY, "CustomerID" int);
CREATE VIEW "CustomerNames" AS SELECT "Name" FROM "Customers";
SQL
export WELMELIO_SQL_POSTGRES="Host=$RUN/sock;Port=$PG_PORT;Username=postgres"

for _ in $(seq 50); do
    (exec 3<>/dev/tcp/127.0.0.1/10000) 2>/dev/null && break
    sleep 0.2
done

dotnet build DataPlus.sln
dotnet test DataPlus.sln --no-build
