#!/bin/sh
# Stand-in for the SQL Server database that DataStore (src/DataStore.cs) is written for.
# Run as root on Debian after `apt-get install postgresql unixodbc odbc-postgresql`: starts the
# local PostgreSQL cluster, listening on 127.0.0.1 only, creates the role and database
# norvimex (password norvimex) and applies setup.sql. It can be run again.
# ODBC connection string afterwards:
#   Driver={PostgreSQL Unicode};Server=127.0.0.1;Port=5432;Database=norvimex;Uid=norvimex;Pwd=norvimex;
set -e
here=$(cd "$(dirname "$0")" && pwd)
cd /

ver=$(ls /usr/lib/postgresql | sort -n | tail -1)
if [ ! -d "/etc/postgresql/$ver/main" ]; then
    pg_createcluster "$ver" main
fi
echo "listen_addresses = '127.0.0.1'" > "/etc/postgresql/$ver/main/conf.d/norvimex.conf"
if ! pg_ctlcluster "$ver" main status >/dev/null 2>&1; then
    pg_ctlcluster "$ver" main start
fi

runuser -u postgres -- psql -v ON_ERROR_STOP=1 -q <<'SQL'
SELECT 'CREATE ROLE norvimex LOGIN PASSWORD ''norvimex'''
WHERE NOT EXISTS (SELECT 1 FROM pg_roles WHERE rolname = 'norvimex')\gexec
SELECT 'CREATE DATABASE norvimex OWNER norvimex'
WHERE NOT EXISTS (SELECT 1 FROM pg_database WHERE datname = 'norvimex')\gexec
SQL

PGPASSWORD=norvimex psql -v ON_ERROR_STOP=1 -q -h 127.0.0.1 -U norvimex -d norvimex -f "$here/setup.sql"

# Debian's odbc-postgresql registers its drivers; register them here if it did not.
if ! odbcinst -q -d -n "PostgreSQL Unicode" >/dev/null 2>&1; then
    printf '[PostgreSQL Unicode]\nDescription=PostgreSQL ODBC driver (Unicode version)\nDriver=psqlodbcw.so\nSetup=libodbcpsqlS.so\n' > /tmp/norvimex-odbcinst.ini
    odbcinst -i -d -f /tmp/norvimex-odbcinst.ini
fi
