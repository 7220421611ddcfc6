#!/usr/bin/env python3
"""Stand-in for the time stamp authority (RFC 3161 over HTTP) that PKNETUtils.addTimeStamp names with TSA_URL.

Listens on 127.0.0.1. At start it makes a time stamping certificate in --dir; each POSTed
application/timestamp-query is answered with a token signed by it (Debian's openssl ts). With --user/--password
a request must carry those HTTP Basic credentials (asked for with a 401 challenge).

    python3 stubs/tsa/tsa_stub.py --port 8318 --dir /tmp/tsa --user tsa --password segreta
"""
import argparse
import base64
import os
import subprocess
import tempfile
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

CONFIG = """[ tsa ]
default_tsa = tsa_config
[ tsa_config ]
serial = {dir}/serial
signer_cert = {dir}/tsa.crt
signer_key = {dir}/tsa.key
signer_digest = sha256
default_policy = 1.3.6.1.4.1.99999.1
digests = sha256, sha1
accuracy = secs:1
ess_cert_id_alg = sha256
"""


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def answer(self, status, body, content_type, headers=()):
        self.send_response(status)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(body)))
        for key, value in headers:
            self.send_header(key, value)
        self.end_headers()
        self.wfile.write(body)

    def do_POST(self):
        query = self.rfile.read(int(self.headers.get("Content-Length") or 0))
        args = self.server.args
        if args.user:
            expected = "Basic " + base64.b64encode((args.user + ":" + args.password).encode()).decode()
            if self.headers.get("Authorization") != expected:
                return self.answer(401, b"Unauthorized", "text/plain", [("WWW-Authenticate", 'Basic realm="tsa"')])
        with tempfile.TemporaryDirectory(dir=args.dir) as work:
            request, reply = os.path.join(work, "request.tsq"), os.path.join(work, "reply.tsr")
            with open(request, "wb") as f:
                f.write(query)
            subprocess.run(["openssl", "ts", "-reply", "-config", os.path.join(args.dir, "tsa.cnf"),
                            "-queryfile", request, "-out", reply], check=True, capture_output=True)
            with open(reply, "rb") as f:
                self.answer(200, f.read(), "application/timestamp-reply")

    def log_message(self, fmt, *args):
        pass


def main():
    parser = argparse.ArgumentParser()
    parser.add_argument("--port", type=int, default=8318)
    parser.add_argument("--dir", default=tempfile.gettempdir())
    parser.add_argument("--user")
    parser.add_argument("--password", default="")
    args = parser.parse_args()
    args.dir = os.path.abspath(args.dir)
    os.makedirs(args.dir, exist_ok=True)
    subprocess.run(["openssl", "req", "-x509", "-newkey", "rsa:2048", "-nodes", "-days", "30", "-subj", "/CN=TSA di prova",
                    "-addext", "extendedKeyUsage=critical,timeStamping",
                    "-keyout", os.path.join(args.dir, "tsa.key"), "-out", os.path.join(args.dir, "tsa.crt")],
                   check=True, capture_output=True)
    with open(os.path.join(args.dir, "serial"), "w") as f:
        f.write("01\n")
    with open(os.path.join(args.dir, "tsa.cnf"), "w") as f:
        f.write(CONFIG.format(dir=args.dir))
    server = ThreadingHTTPServer(("127.0.0.1", args.port), Handler)
    server.args = args
    server.serve_forever()


if __name__ == "__main__":
    main()
