#!/usr/bin/env python3
"""Stand-in for the maker's update service that CheckForUpdates asks
(https://updates.example/api/productinfo/<product name>).

Answers GET /api/productinfo/<name> over HTTPS with that product's JSON object from the products
file given on the command line (a JSON object keyed by product name, read at each request), and
404 for an unknown name.

Usage: server.py PRODUCTS.json CERT.pem KEY.pem [HOST [PORT]]   (default 127.0.0.1 443)
"""
import json
import ssl
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import unquote

PREFIX = '/api/productinfo/'


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        with open(sys.argv[1], encoding='utf-8') as f:
            products = json.load(f)
        name = unquote(self.path[len(PREFIX):]) if self.path.startswith(PREFIX) else None
        if name not in products:
            self.send_error(404)
            return
        body = json.dumps(products[name]).encode('utf-8')
        self.send_response(200)
        self.send_header('Content-Type', 'application/json')
        self.send_header('Content-Length', str(len(body)))
        self.end_headers()
        self.wfile.write(body)


def main():
    host = sys.argv[4] if len(sys.argv) > 4 else '127.0.0.1'
    port = int(sys.argv[5]) if len(sys.argv) > 5 else 443
    server = ThreadingHTTPServer((host, port), Handler)
    context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
    context.load_cert_chain(sys.argv[2], sys.argv[3])
    server.socket = context.wrap_socket(server.socket, server_side=True)
    server.serve_forever()


if __name__ == '__main__':
    main()
