# Stand-in for a mail server: an SMTP sink on 127.0.0.1 (Debian's aiosmtpd serves SMTP) that saves each
# message it receives as a .eml file in the folder named by SMTP_SINK_DIR.
# Run: SMTP_SINK_DIR=DIR /usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:PORT -c smtpsink.Saver  (from this folder)
import os
import time


class Saver:
    async def handle_DATA(self, server, session, envelope):
        folder = os.environ["SMTP_SINK_DIR"]
        os.makedirs(folder, exist_ok=True)
        name = os.path.join(folder, "%.6f.eml" % time.time())
        with open(name + ".part", "wb") as f:
            f.write(b"X-Envelope-From: " + envelope.mail_from.encode() + b"\r\n")
            f.write(b"X-Envelope-To: " + ",".join(envelope.rcpt_tos).encode() + b"\r\n")
            f.write(envelope.original_content)
        os.rename(name + ".part", name)
        return "250 OK"
