#!/usr/bin/env bash
# Creates the WinNcc database on the local PostgreSQL (SQL Server's replacement here) and runs
# every NN_*.sql script of this folder in name order. Usage: create-database.sh [DBNAME] (default WinNcc).
# Run as root or postgres. Drops and recreates the database; the roles are created when missing.
set -euo pipefail
DB="${1:-WinNcc}"
DIR="$(cd "$(dirname "$0")" && pwd)"
# The NccBackup password is the one DatabaseManager.cs connects with.
BACKUP_PASSWORD='NCC_BACKUP_PASSWORD_PLACEHOLDER'

as_postgres() {
  if [ "$(id -un)" = postgres ]; then "$@"
  elif command -v runuser >/dev/null 2>&1; then runuser -u postgres -- "$@"
  else su postgres -s /bin/bash -c "$(printf '%q ' "$@")"
  fi
}

psql_admin() { as_postgres psql -X -q -v ON_ERROR_STOP=1 -d postgres "$@"; }

psql_admin -o /dev/null -v db="$DB" -v backup="$BACKUP_PASSWORD" <<'SQL'
set client_min_messages = warning;
select format('create role winncc login password %L', 'winncc')
 where not exists (select 1 from pg_roles where rolname = 'winncc') \gexec
select format('create role %I login password %L', 'NccBackup', :'backup')
 where not exists (select 1 from pg_roles where rolname = 'NccBackup') \gexec
select format('grant winncc to %I', 'NccBackup') \gexec
select format('select pg_terminate_backend(pid) from pg_stat_activity where datname = %L and pid <> pg_backend_pid()', :'db') \gexec
select format('drop database if exists %I', :'db') \gexec
select format('create database %I owner winncc encoding %L template template0', :'db', 'UTF8') \gexec
SQL

# The scripts run as postgres with role winncc set, so every object belongs to winncc.
for f in "$DIR"/[0-9][0-9]_*.sql; do
  [ -e "$f" ] || continue
  echo "== $(basename "$f")"
  as_postgres psql -X -q -v ON_ERROR_STOP=1 -d "$DB" \
    -c 'set client_min_messages = warning' -c 'set role winncc' -f - <"$f"
done
echo "Database \"$DB\" created."
