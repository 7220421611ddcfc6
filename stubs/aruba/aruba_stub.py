#!/usr/bin/env python3
"""Stand-in for the remote signing service (an HSM device) that ArubaOtpSigner calls.

Listens on 127.0.0.1 for the SOAP 1.1 request "pkcs7sign" (certID, typeHSM, typeOtpAuth, user, userPWD, otpPwd,
transport, binaryinput). With the account and OTP it was started with, it signs binaryinput with the test
certificate (openssl cms, attached, DER) and answers status OK and binaryoutput (base64); otherwise status KO.

    python3 stubs/aruba/aruba_stub.py --port 8443 --dir /tmp/aruba --cert signer.crt --key signer.key \
        --user utente --password segreta --otp 123456
"""
import argparse
import base64
import os
import subprocess
import tempfile
import xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from xml.sax.saxutils import escape


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length") or 0))
        request = {el.tag.split("}")[-1]: (el.text or "") for el in ET.fromstring(body).iter()}
        args = self.server.args
        if (request.get("user"), request.get("userPWD"), request.get("otpPwd")) != (args.user, args.password, args.otp):
            reply = "<status>KO</status><description>Credenziali o OTP non validi</description>"
        else:
            with tempfile.TemporaryDirectory(dir=args.dir) as work:
                source, signed = os.path.join(work, "in"), os.path.join(work, "out.p7m")
                with open(source, "wb") as f:
                    f.write(base64.b64decode(request.get("binaryinput", "")))
                subprocess.run(["openssl", "cms", "-sign", "-nodetach", "-binary", "-outform", "DER", "-md", "sha256",
                                "-in", source, "-out", signed, "-signer", args.cert, "-inkey", args.key], check=True)
                with open(signed, "rb") as f:
                    reply = "<status>OK</status><binaryoutput>%s</binaryoutput>" % base64.b64encode(f.read()).decode()
        answer = ('<soapenv:Envelope xmlns:soapenv="http://schemas.xmlsoap.org/soap/envelope/"><soapenv:Body>'
                  '<pkcs7signResponse><return>%s<certID>%s</certID></return></pkcs7signResponse>'
                  '</soapenv:Body></soapenv:Envelope>' % (reply, escape(request.get("certID", "")))).encode()
        self.send_response(200)
        self.send_header("Content-Type", "text/xml; charset=utf-8")
        self.send_header("Content-Length", str(len(answer)))
        self.end_headers()
        self.wfile.write(answer)

    def log_message(self, fmt, *args):
        pass


def main():
    parser = argparse.ArgumentParser()
    parser.add_argument("--port", type=int, default=8443)
    parser.add_argument("--dir", default=tempfile.gettempdir())
    parser.add_argument("--cert", required=True)
    parser.add_argument("--key", required=True)
    parser.add_argument("--user", default="")
    parser.add_argument("--password", default="")
    parser.add_argument("--otp", default="")
    args = parser.parse_args()
    server = ThreadingHTTPServer(("127.0.0.1", args.port), Handler)
    server.args = args
    server.serve_forever()


if __name__ == "__main__":
    main()
