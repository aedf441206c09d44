# Stand-in for the update server updates.example, on 127.0.0.1 (reach it with http_proxy=http://127.0.0.1:PORT).
# Usage: python3 update-server.py PORT VERSION UPDATER_EXE; prints the port it listens on (PORT 0 takes a free one).
import http.server, sys

port, version, updater = int(sys.argv[1]), sys.argv[2], sys.argv[3]

class Handler(http.server.BaseHTTPRequestHandler):
    def do_GET(self):
        name = self.path.rsplit("/", 1)[-1]
        if name == "version.txt":
            body = version.encode()
        elif name == "AutoUnZipUpdater.exe":
            body = open(updater, "rb").read()
        else:
            return self.send_error(404)
        self.send_response(200)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

server = http.server.HTTPServer(("127.0.0.1", port), Handler)
print(server.server_port, flush=True)
server.serve_forever()
