#!/usr/bin/env python3
"""Stand-in for the vendor's licence web service (LMSAUTHWS), which can't be reached here.

Answers the SOAP call AuthenticateUserLicense (document/literal, LMSAUTHWS's namespace) on
127.0.0.1:8085 and always refuses: Status -1 and an empty result list. No key, setting or date
makes it accept. ProxyAnalyzer's App.config points SLibrary at it.
"""
from http.server import BaseHTTPRequestHandler, HTTPServer

NAMESPACE = "http://www.ixnonex.example/LMS/LMSWebService/"
REFUSAL = ('<?xml version="1.0" encoding="utf-8"?>'
           '<soap:Envelope xmlns:soap="http://schemas.xmlsoap.org/soap/envelope/"><soap:Body>'
           '<AuthenticateUserLicenseResponse xmlns="' + NAMESPACE + '">'
           '<AuthenticateUserLicenseResult /><Status>-1</Status>'
           '</AuthenticateUserLicenseResponse></soap:Body></soap:Envelope>').encode("utf-8")


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        self.rfile.read(int(self.headers.get("Content-Length", 0)))
        known = self.headers.get("SOAPAction", "").strip('"') == NAMESPACE + "AuthenticateUserLicense"
        self.send_response(200 if known else 500)
        self.send_header("Content-Type", "text/xml; charset=utf-8")
        self.send_header("Content-Length", str(len(REFUSAL) if known else 0))
        self.end_headers()
        if known:
            self.wfile.write(REFUSAL)

    def log_message(self, *args):
        pass


if __name__ == "__main__":
    HTTPServer(("127.0.0.1", 8085), Handler).serve_forever()
