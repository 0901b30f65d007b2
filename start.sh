#!/usr/bin/env bash
# Starts the service on this machine: the SQL Server stand-in (stubs/SqlServer) on 127.0.0.1:14330 over the databases
# in ./data (the settings database made from ObroFen's schema script on first start), then the host (stubs/Host) on
# https://127.0.0.1:PORT/ (default 8443) with a self-signed certificate made when there is none.
# Usage: ./start.sh [port]        Run a script against a database: ./start.sh sql DATABASE SCRIPT.sql
set -e
cd "$(dirname "$0")"
dotnet build stubs/SqlServer/SqlServerStandIn.csproj -c Release -nologo -v q >/dev/null
standin=(dotnet stubs/SqlServer/bin/Release/net10.0/SqlServerStandIn.dll)
mkdir -p data
if [ "${1:-}" = "sql" ]; then
  exec "${standin[@]}" run data "$2" "$3"
fi
dotnet build stubs/Host/ObroFenHost.csproj -nologo -v q >/dev/null
"${standin[@]}" serve 14330 data ObroFenSettings=ObroFen/Database/SettingsDB.sql > data/sqlserver.log 2>&1 &
pid=$!
trap 'kill $pid 2>/dev/null' EXIT
until grep -q listening data/sqlserver.log 2>/dev/null; do
  kill -0 $pid 2>/dev/null || { cat data/sqlserver.log; exit 1; }
  sleep 0.2
done
echo "SQL Server stand-in on 127.0.0.1:14330 (databases in ./data)"
stubs/Host/start-host.sh "${1:-8443}"
