#!/usr/bin/env bash
# Installs Mono and PostgreSQL when missing, starts PostgreSQL, prepares its database, runs the tests.
set -euo pipefail
cd "$(dirname "$0")"
if ! dpkg -s mono-complete postgresql >/dev/null 2>&1; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y mono-complete postgresql
fi
# A lock left by a server that is gone keeps PostgreSQL from starting.
pg_isready -q || rm -f /var/run/postgresql/.s.PGSQL.5432.lock
service postgresql start
# Both fail harmlessly when the role or database is there already.
su postgres -c "psql -qc \"CREATE ROLE outlooksyncdb LOGIN PASSWORD 'outlooksyncdb'\"" 2>/dev/null || true
su postgres -c "createdb -O outlooksyncdb outlooksyncdb" 2>/dev/null || true
PGPASSWORD=outlooksyncdb psql -q -h localhost -U outlooksyncdb -d outlooksyncdb -f src/OutlookSyncDb/Schema.sql
MONO_EVENTLOG_TYPE="local:$(mktemp -d)" dotnet test tests/OutlookSyncDb.Tests
