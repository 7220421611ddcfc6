#!/usr/bin/env python3
"""Stand-in for the web application's HTTP services (upload, download, REST and callback URLs the routes call).

Listens on 127.0.0.1 only. A POST stores what it carries (multipart parts, form fields) under --dir, adds it to
--dir/requests.jsonl and answers, as JSON, what it stored. A GET of a stored file's name serves that file; any other request is
answered with what it sent (method, path, query, headers, body). With --user/--password, paths under /secure/
ask for HTTP Basic credentials.

    python3 stubs/http/http_stub.py --port 8080 --dir /tmp/http-stub
"""
import argparse
import base64
import hashlib
import json
import os
import re
import urllib.parse
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer


def parse_multipart(body, boundary):
    """Parts of a multipart body as (name, filename, content); tolerant of a leading CRLF and of 'form-data;name='."""
    parts = []
    for chunk in body.split(b"--" + boundary)[1:]:
        if chunk.startswith(b"--"):
            break
        head, _, content = chunk.partition(b"\r\n\r\n")
        if content.endswith(b"\r\n"):
            content = content[:-2]
        head = head.decode("utf-8", "replace")
        name = re.search(r'name="([^"]*)"', head)
        filename = re.search(r'filename="([^"]*)"', head)
        parts.append((name.group(1) if name else "", filename.group(1) if filename else None, content))
    return parts


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def answer(self, status, body, content_type="application/json; charset=utf-8", headers=()):
        if isinstance(body, str):
            body = body.encode("utf-8")
        self.send_response(status)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(body)))
        for key, value in headers:
            self.send_header(key, value)
        self.end_headers()
        self.wfile.write(body)

    def authorized(self):
        if not self.server.user or not self.path.startswith("/secure/"):
            return True
        expected = "Basic " + base64.b64encode((self.server.user + ":" + self.server.password).encode()).decode()
        if self.headers.get("Authorization") == expected:
            return True
        self.answer(401, "Unauthorized", "text/plain", [("WWW-Authenticate", 'Basic realm="stub"')])
        return False

    def read_body(self):
        length = int(self.headers.get("Content-Length") or 0)
        return self.rfile.read(length) if length else b""

    def echo(self, body):
        url = urllib.parse.urlsplit(self.path)
        self.answer(200, json.dumps({
            "method": self.command, "path": url.path, "query": urllib.parse.parse_qs(url.query),
            "headers": {k: v for k, v in self.headers.items() if k.lower() not in ("host", "connection")},
            "body": body.decode("utf-8", "replace")}))

    def store(self, name, content):
        name = os.path.basename(name.replace("\\", "/")) or "body"
        with open(os.path.join(self.server.dir, name), "wb") as f:
            f.write(content)
        return {"filename": name, "size": len(content), "sha256": hashlib.sha256(content).hexdigest()}

    def do_GET(self):
        if not self.authorized():
            return
        name = os.path.basename(urllib.parse.urlsplit(self.path).path)
        path = os.path.join(self.server.dir, name)
        if name and os.path.isfile(path):
            with open(path, "rb") as f:
                self.answer(200, f.read(), "application/octet-stream")
        else:
            self.echo(b"")

    def do_POST(self):
        if not self.authorized():
            return
        body = self.read_body()
        content_type = self.headers.get("Content-Type", "")
        stored = {"path": urllib.parse.urlsplit(self.path).path, "fields": {}, "files": {}}
        match = re.search(r"boundary=([^;]+)", content_type)
        if content_type.startswith("multipart/") and match:
            for name, filename, content in parse_multipart(body, match.group(1).strip('"').encode()):
                if filename is None:
                    stored["fields"][name] = content.decode("utf-8", "replace")
                else:
                    stored["files"][name] = self.store(filename, content)
        elif content_type.startswith("application/x-www-form-urlencoded"):
            stored["fields"] = {k: v[-1] for k, v in urllib.parse.parse_qs(body.decode("utf-8")).items()}
        else:
            return self.echo(body)
        with open(os.path.join(self.server.dir, "requests.jsonl"), "a") as log:
            log.write(json.dumps(stored) + "\n")
        self.answer(200, json.dumps(stored))

    do_PUT = do_POST

    def log_message(self, fmt, *args):
        pass


def main():
    parser = argparse.ArgumentParser()
    parser.add_argument("--port", type=int, default=8080)
    parser.add_argument("--dir", default=".")
    parser.add_argument("--user")
    parser.add_argument("--password", default="")
    args = parser.parse_args()
    os.makedirs(args.dir, exist_ok=True)
    server = ThreadingHTTPServer(("127.0.0.1", args.port), Handler)
    server.dir, server.user, server.password = args.dir, args.user, args.password
    print("listening on 127.0.0.1:%d" % args.port, flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
