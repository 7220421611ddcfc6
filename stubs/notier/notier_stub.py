#!/usr/bin/env python3
"""Stand-in for the NoTI-ER document service (REST over https with a client certificate), on 127.0.0.1.

A POST carrying the multipart part "metadati" (the fiscal data of a document, XML) stores it under a new URN and
answers <Esito><CodiceEsito>OK</CodiceEsito><Urn/></Esito> (KO with CodiceErrore and DescrizioneErrore for data
that is not XML). A GET with query parameters lists the stored documents whose elements have those values; a GET
of <path>/<urn> answers that document. Clients must present a certificate issued by --client-ca.

    python3 stubs/notier/notier_stub.py --port 8444 --dir /tmp/notier --cert s.crt --key s.key --client-ca ca.crt
"""
import argparse
import json
import os
import re
import ssl
import urllib.parse
import xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from xml.sax.saxutils import escape


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def answer(self, status, body, content_type="application/xml; charset=utf-8"):
        body = body.encode("utf-8")
        self.send_response(status)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def documents(self):
        path = os.path.join(self.server.dir, "documenti.json")
        return json.load(open(path)) if os.path.exists(path) else {}

    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length") or 0))
        boundary = re.search(r"boundary=\"?([^\";]+)", self.headers.get("Content-Type", ""))
        xml = None
        for part in body.split(b"--" + boundary.group(1).encode())[1:] if boundary else []:
            head, _, content = part.partition(b"\r\n\r\n")
            if b'name="metadati"' in head:
                xml = content.rsplit(b"\r\n", 1)[0].decode("utf-8", "replace")
        try:
            root = ET.fromstring(xml)
        except (ET.ParseError, TypeError):
            return self.answer(200, "<Esito><CodiceEsito>KO</CodiceEsito><CodiceErrore>E01</CodiceErrore>"
                                    "<DescrizioneErrore>Metadati mancanti o non validi</DescrizioneErrore></Esito>")
        documents = self.documents()
        urn = "urn:notier:%d" % (len(documents) + 1)
        documents[urn] = {"xml": xml, "campi": {c.tag: (c.text or "") for c in root}}
        with open(os.path.join(self.server.dir, "documenti.json"), "w") as f:
            json.dump(documents, f, indent=1)
        self.answer(200, "<Esito><CodiceEsito>OK</CodiceEsito><Urn>%s</Urn></Esito>" % urn)

    def do_GET(self):
        url = urllib.parse.urlsplit(self.path)
        documents = self.documents()
        urn = urllib.parse.unquote(url.path.rsplit("/", 1)[-1])
        if urn in documents:
            return self.answer(200, documents[urn]["xml"])
        filters = {k: v[-1] for k, v in urllib.parse.parse_qs(url.query).items()}
        if not filters and urn:
            return self.answer(404, "<Esito><CodiceEsito>KO</CodiceEsito><DescrizioneErrore>Documento non trovato</DescrizioneErrore></Esito>")
        found = [(u, d) for u, d in documents.items() if all(d["campi"].get(k) == v for k, v in filters.items())]
        self.answer(200, "<Documenti>%s</Documenti>" % "".join(
            "<Documento><Urn>%s</Urn>%s</Documento>" % (u, "".join("<%s>%s</%s>" % (k, escape(v), k) for k, v in d["campi"].items()))
            for u, d in found))

    def log_message(self, fmt, *args):
        pass


def main():
    parser = argparse.ArgumentParser()
    parser.add_argument("--port", type=int, default=8444)
    parser.add_argument("--dir", default=".")
    parser.add_argument("--cert", required=True)
    parser.add_argument("--key", required=True)
    parser.add_argument("--client-ca", required=True)
    args = parser.parse_args()
    os.makedirs(args.dir, exist_ok=True)
    server = ThreadingHTTPServer(("127.0.0.1", args.port), Handler)
    server.dir = args.dir
    context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
    context.load_cert_chain(args.cert, args.key)
    context.verify_mode = ssl.CERT_REQUIRED
    context.load_verify_locations(args.client_ca)
    server.socket = context.wrap_socket(server.socket, server_side=True)
    server.serve_forever()


if __name__ == "__main__":
    main()
