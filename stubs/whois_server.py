#!/usr/bin/env python3
"""Stand-in for the whois servers, which can't be reached here.

Speaks the whois protocol on 127.0.0.1:43: reads one query line, answers with the matching record
from whois_records.txt beside it (records are separated by a blank line; a record's first line is
the address or name it answers for), or a no-match reply, then closes the connection.
"""
import os
import socketserver

RECORDS_FILE = os.path.join(os.path.dirname(os.path.abspath(__file__)), "whois_records.txt")


def load_records():
    records = {}
    with open(RECORDS_FILE) as f:
        for block in f.read().strip().split("\n\n"):
            key, _, body = block.partition("\n")
            records[key.strip().lower()] = body
    return records


class Handler(socketserver.StreamRequestHandler):
    def handle(self):
        query = self.rfile.readline().decode("ascii", "replace").strip()
        record = load_records().get(query.lower())
        reply = record if record is not None else 'No match for "%s".' % query
        self.wfile.write((reply.replace("\n", "\r\n") + "\r\n").encode("ascii", "replace"))


if __name__ == "__main__":
    socketserver.ThreadingTCPServer.allow_reuse_address = True
    socketserver.ThreadingTCPServer(("127.0.0.1", 43), Handler).serve_forever()
