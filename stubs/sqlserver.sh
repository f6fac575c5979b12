#!/bin/bash
# Runs the command given with what VAT Rate Change needs from stubs/: PostgreSQL (Debian's package), with the login
# roles and the accounting database (accounts) made from src/schema.sql where they are missing, and the SQL Server
# stand-in (stubs/SqlServer) on 127.0.0.1:1433 and the local named pipe. NTLM_USER_FILE points the Windows sign-in
# (gss-ntlmssp) of the program and of the stand-in at the accounts in stubs/ntlm_users.
set -e
cd "$(dirname "$0")/.."
export NTLM_USER_FILE="$PWD/stubs/ntlm_users"

pg_ctlcluster "$(ls /etc/postgresql | sort -V | tail -1)" main start 2>/dev/null || true
sql() { runuser -u postgres -- psql -qtAX "$@"; }
until sql -c "select 1" >/dev/null 2>&1; do sleep 0.5; done
[ "$(sql -c "select 1 from pg_roles where rolname='sa'")" = 1 ] || sql -c "create role sa login password 'vatrate'"
[ "$(sql -c "select 1 from pg_roles where rolname='$(whoami)'")" = 1 ] || sql -c "create role \"$(whoami)\" login in role sa"
if [ "$(sql -c "select 1 from pg_database where datname='accounts'")" != 1 ]; then
	sql -c "create database accounts owner sa"
	sql -d accounts -c "set role sa" -f src/schema.sql
fi

dotnet build stubs/SqlServer -v q -nologo
dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll &
server=$!
trap 'kill $server' EXIT
until (echo > /dev/tcp/127.0.0.1/1433) 2>/dev/null; do sleep 0.5; done
echo "Type: Server Name 127.0.0.1 (for Named Pipes: .), Database Name Accounts; SQL Server Authentication: User Name sa, Password vatrate;"
echo "      Windows Authentication: signs in as $(whoami), the account in stubs/ntlm_users."
"$@"
