#!/usr/bin/env python3
"""Stand-in for the update server: serves a folder of packages over HTTP on 127.0.0.1.

The folder holds Firmware/ and Software/, each package with its version in its file name
(SQFW_1.02.zip, Setup_1.1.exe). GET /?type=Firmware&version=1.01 answers
<Update NewVersion="1.02" URL="..." Checksum="..."/> for the newest package above that version, the
checksum being the MD5 of the file, or "Not Available"; GET /Firmware/SQFW_1.02.zip downloads it.

Usage: python3 stubs/update_server.py FOLDER [PORT]   (port 8765 by default, as the program's setting)
"""
import functools, hashlib, http.server, os, re, sys, urllib.parse

def parse(version):
    return tuple(int(part) for part in version.split(".") if part.isdigit())

def version_in_name(name):
    match = re.search(r"\d+(\.\d+)*$", os.path.splitext(name)[0])
    return match.group(0) if match else ""

class Handler(http.server.SimpleHTTPRequestHandler):
    def do_GET(self):
        url = urllib.parse.urlsplit(self.path)
        if url.path != "/":
            return super().do_GET()
        query = urllib.parse.parse_qs(url.query)
        kind, asked = query.get("type", [""])[0], query.get("version", [""])[0]
        folder = os.path.join(self.directory, os.path.basename(kind))
        names = os.listdir(folder) if os.path.isdir(folder) else []
        newest = max(names, key=lambda name: parse(version_in_name(name)), default="")
        answer = "Not Available"
        if newest and parse(version_in_name(newest)) > parse(asked):
            with open(os.path.join(folder, newest), "rb") as package:
                checksum = hashlib.md5(package.read()).hexdigest()
            answer = '<Update NewVersion="%s" URL="http://%s/%s/%s" Checksum="%s"/>' % (
                version_in_name(newest), self.headers["Host"], kind, urllib.parse.quote(newest), checksum)
        body = answer.encode()
        self.send_response(200)
        self.send_header("Content-Type", "text/plain; charset=utf-8")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

if __name__ == "__main__":
    port = int(sys.argv[2]) if len(sys.argv) > 2 else 8765
    handler = functools.partial(Handler, directory=sys.argv[1])
    http.server.ThreadingHTTPServer(("127.0.0.1", port), handler).serve_forever()
