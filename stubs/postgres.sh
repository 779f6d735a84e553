#!/usr/bin/env bash
# Stand-in for the clinic database server (SQL Server, which can't be had here): Debian's PostgreSQL,
# installed if missing and started on localhost, with the postgres user's password that
# src/appsettings.json's ClinicConnection gives. Safe to run twice.
set -e
command -v pg_ctlcluster >/dev/null || { apt-get update && apt-get install -y postgresql; }
version=$(pg_lsclusters -h | awk '$2 == "main" { print $1; exit }')
pg_ctlcluster "$version" main status >/dev/null || pg_ctlcluster "$version" main start
su postgres -c "psql -q -c \"ALTER USER postgres PASSWORD 'postgres'\""
