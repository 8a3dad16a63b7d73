#!/usr/bin/env bash
# Runs a command with REPORTING_DB_CONNECTION_STRING set. When the variable is not set, it points at a local
# PostgreSQL (database "reporting"), which this script installs (apt-get) and starts when none answers.
set -euo pipefail

if [ -z "${REPORTING_DB_CONNECTION_STRING:-}" ]; then
  if ! pg_isready -q -h localhost 2>/dev/null; then
    if ! command -v pg_ctlcluster >/dev/null; then
      apt-get update -qq
      DEBIAN_FRONTEND=noninteractive apt-get install -y -qq postgresql >/dev/null
    fi
    read -r version cluster _ < <(pg_lsclusters -h | head -n 1)
    pg_ctlcluster "$version" "$cluster" start || true
    until pg_isready -q -h localhost; do sleep 1; done
  fi
  su postgres -c "psql -q -c \"ALTER USER postgres PASSWORD 'postgres'\""
  su postgres -c "psql -tAc \"SELECT 1 FROM pg_database WHERE datname = 'reporting'\"" | grep -q 1 \
    || su postgres -c "psql -q -c 'CREATE DATABASE reporting'"
  export REPORTING_DB_CONNECTION_STRING="Host=localhost;Database=reporting;Username=postgres;Password=postgres"
fi

exec "$@"
