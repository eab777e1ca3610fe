#!/usr/bin/env python3
"""Stand-in for the app's web server, on 127.0.0.1, for trying and testing on this machine.

POST .../userdata.php takes the JSON body {act, id, pwd} and answers from USERS.json, a map from
user id to record: an unknown id or a wrong pwd gives {"error": 1}; act "load" gives {"error": 0}
with the user's record (its pwd left out); any other act, such as "save", gives {"error": 0}.
GET serves the files under WWW by the URL's path, also when the request comes as a proxy request,
so that http_proxy=http://localhost:PORT points a fixed clip address at this machine.

Usage: server.py USERS.json WWW [PORT]   (PORT defaults to 8000)
"""
import functools
import json
import sys
from http.server import SimpleHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlsplit


class Handler(SimpleHTTPRequestHandler):
    def do_GET(self):
        self.path = urlsplit(self.path).path
        super().do_GET()

    def do_POST(self):
        if not urlsplit(self.path).path.endswith('/userdata.php'):
            return self.send_error(404)
        request = json.loads(self.rfile.read(int(self.headers['Content-Length'])))
        with open(sys.argv[1], encoding='utf-8') as f:
            record = json.load(f).get(str(request.get('id')))
        if record is None or record['pwd'] != request.get('pwd'):
            reply = {'error': 1}
        elif request.get('act') == 'load':
            reply = dict({k: v for k, v in record.items() if k != 'pwd'}, error=0)
        else:
            reply = {'error': 0}
        body = json.dumps(reply).encode()
        self.send_response(200)
        self.send_header('Content-Type', 'application/json')
        self.send_header('Content-Length', str(len(body)))
        self.end_headers()
        self.wfile.write(body)


if __name__ == '__main__':
    port = int(sys.argv[3]) if len(sys.argv) > 3 else 8000
    ThreadingHTTPServer(('127.0.0.1', port), functools.partial(Handler, directory=sys.argv[2])).serve_forever()
