# Sourced by .ci/test: starts the HTTP sink on 127.0.0.1 in the background, waits until it answers, and
# exports HTTP_SINK_PORT and HTTP_SINK_DIR (the folder of recorded requests).
export HTTP_SINK_PORT=${HTTP_SINK_PORT:-$(python3 -c "import socket; s=socket.socket(); s.bind(('127.0.0.1', 0)); print(s.getsockname()[1])")}
export HTTP_SINK_DIR=${HTTP_SINK_DIR:-$(mktemp -d /tmp/httpsink.XXXXXX)}
python3 "$(dirname "${BASH_SOURCE[0]}")/httpsink.py" $HTTP_SINK_PORT "$HTTP_SINK_DIR" >/dev/null 2>&1 &
for i in $(seq 50); do
  python3 -c "import socket,sys; socket.create_connection(('127.0.0.1', $HTTP_SINK_PORT), 1)" 2>/dev/null && break
  sleep 0.2
done
