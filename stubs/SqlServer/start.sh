#!/usr/bin/env bash
# Starts the SQL Server stand-in for runs: builds it if needed, gives it a fresh data folder (every */sql/UFSystem.sql and
# */sql/UFDATA.sql of the repository run into it), listens on 127.0.0.1:PORT and returns once it answers.
# Usage: bash stubs/SqlServer/start.sh [port (14333)] [data folder (.run/sqlserver)]
here="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
root="$(cd "$here/../.." && pwd)"
port="${1:-14333}"
data="${2:-$root/.run/sqlserver}"
exe="$here/bin/Debug/SqlServerStandIn.exe"
if [ ! -f "$exe" ] || [ -n "$(find "$here" -maxdepth 1 \( -name '*.cs' -o -name '*.csproj' -o -name 'settings.xml' \) -newer "$exe")" ]; then
  dotnet build "$here/SqlServerStandIn.csproj" -nologo -v q >/dev/null || { echo "SQL Server stand-in: build failed" >&2; exit 1; }
fi
mkdir -p "$(dirname "$data")"
pidfile="$data.pid"
if [ -f "$pidfile" ] && kill -0 "$(cat "$pidfile")" 2>/dev/null; then kill "$(cat "$pidfile")"; sleep 1; fi
if (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; then echo "Port $port on 127.0.0.1 is already in use" >&2; exit 1; fi
rm -rf "$data"
nohup mono "$exe" "$port" "$data" "$root" >"$data.log" 2>&1 &
echo $! >"$pidfile"
for i in $(seq 1 120); do
  kill -0 "$(cat "$pidfile")" 2>/dev/null || break
  if (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; then
    echo "SQL Server stand-in on 127.0.0.1,$port (pid $(cat "$pidfile"), data $data, log $data.log)"
    exit 0
  fi
  sleep 0.5
done
echo "SQL Server stand-in did not start; see $data.log" >&2
exit 1
