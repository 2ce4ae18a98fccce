# Sourced by .ci/test: starts the SMTP sink on 127.0.0.1 in the background, waits until it answers, and
# exports SMTP_SINK_PORT and SMTP_SINK_DIR (the folder of received .eml files).
export SMTP_SINK_PORT=${SMTP_SINK_PORT:-$(python3 -c "import socket; s=socket.socket(); s.bind(('127.0.0.1', 0)); print(s.getsockname()[1])")}
export SMTP_SINK_DIR=${SMTP_SINK_DIR:-$(mktemp -d /tmp/smtpsink.XXXXXX)}
(cd "$(dirname "${BASH_SOURCE[0]}")" && exec /usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:$SMTP_SINK_PORT -c smtpsink.Saver) >/dev/null 2>&1 &
for i in $(seq 50); do
  python3 -c "import socket,sys; socket.create_connection(('127.0.0.1', $SMTP_SINK_PORT), 1)" 2>/dev/null && break
  sleep 0.2
done
