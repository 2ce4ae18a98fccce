# Stand-in for the internet (EIS/WeChat), push, mobile-app and IM servers the message center posts to:
# a small HTTP server on 127.0.0.1 that records each request (method, path, body) as a file in the folder
# given as second argument, and answers 200 with a short JSON body.
import os
import sys
import time
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer


class Recorder(BaseHTTPRequestHandler):
    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length") or 0))
        name = os.path.join(sys.argv[2], "%.6f.txt" % time.time())
        with open(name + ".part", "wb") as f:
            f.write(("%s %s\n" % (self.command, self.path)).encode() + body)
        os.rename(name + ".part", name)
        answer = b'{"errcode":0,"errmsg":"ok"}'
        self.send_response(200)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(answer)))
        self.end_headers()
        self.wfile.write(answer)

    do_GET = do_POST

    def log_message(self, *args):
        pass


os.makedirs(sys.argv[2], exist_ok=True)
ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Recorder).serve_forever()
