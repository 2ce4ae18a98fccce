# Sourced by .ci/test: starts the SQL Server stand-in in the background on 127.0.0.1 (port 14333, or the next free one when
# another run holds it) with a fresh data folder, waits until it accepts, and exports for the tests:
#   SQLSERVER_STANDIN=127.0.0.1,<port>   SQLSERVER_STANDIN_USER=sa   SQLSERVER_STANDIN_PASSWORD=<sa password of its settings>
# The stand-in ends by itself when the shell that sourced this script ends.
_ss_here="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"
_ss_root="$(cd "$_ss_here/../.." && pwd)"
dotnet build "$_ss_here/SqlServerStandIn.csproj" -nologo -v q >/dev/null || echo "SQL Server stand-in: build failed" >&2
_ss_port=14333
while (exec 3<>"/dev/tcp/127.0.0.1/$_ss_port") 2>/dev/null && [ "$_ss_port" -lt 14383 ]; do _ss_port=$((_ss_port + 1)); done
_ss_data="$(mktemp -d "${TMPDIR:-/tmp}/sqlserver-standin.XXXXXX")"
SQLSERVER_STANDIN_PARENT=$$ mono "$_ss_here/bin/Debug/SqlServerStandIn.exe" "$_ss_port" "$_ss_data/data" "$_ss_root" >"$_ss_data/log" 2>&1 &
_ss_pid=$!
for _ss_i in $(seq 1 120); do
  (exec 3<>"/dev/tcp/127.0.0.1/$_ss_port") 2>/dev/null && break
  kill -0 "$_ss_pid" 2>/dev/null || { echo "SQL Server stand-in did not start; see $_ss_data/log" >&2; break; }
  sleep 0.5
done
export SQLSERVER_STANDIN="127.0.0.1,$_ss_port"
export SQLSERVER_STANDIN_USER=sa
export SQLSERVER_STANDIN_PASSWORD="$(sed -n 's/.*<login name="sa" password="\([^"]*\)".*/\1/p' "$_ss_here/settings.xml")"
unset _ss_here _ss_root _ss_port _ss_data _ss_pid _ss_i
