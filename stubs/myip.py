# Stand-in for the outside service at http://myip.example/spinneret/myip.aspx, which can't be
# reached here: it answers a GET of that path with the caller's address as a plain-text body.
# Start it as `python3 stubs/myip.py PORT`; the program reaches it with http_proxy=http://127.0.0.1:PORT,
# so a request arrives with the absolute URL as its path.
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import urlsplit

class Handler(BaseHTTPRequestHandler):
	def do_GET(self):
		if urlsplit(self.path).path != "/spinneret/myip.aspx":
			self.send_error(404)
			return
		body = self.client_address[0].encode()
		self.send_response(200)
		self.send_header("Content-Type","text/plain")
		self.send_header("Content-Length",str(len(body)))
		self.end_headers()
		self.wfile.write(body)

HTTPServer(("127.0.0.1",int(sys.argv[1])),Handler).serve_forever()
