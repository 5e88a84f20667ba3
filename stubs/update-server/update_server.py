#!/usr/bin/env python3
"""Stand-in for the maker's update server, which can't be had here.

Start it as `python3 stubs/update-server/update_server.py PORT`; it listens on 127.0.0.1.
It answers `GET /?method=Updater.Plugin.GetLatestInfo&pluginId=ID` with the plugin's newest
build from plugins.json beside it, as `<rsp stat="ok"><pluginInfo>...</pluginInfo></rsp>`, each
value URL-encoded; an unknown plugin or method gets `<rsp stat="fail">`. The installer that the
answer's url names is served from installers/, and fileHash is its SHA-1.
"""
import hashlib
import http.server
import json
import os
import sys
import urllib.parse
from xml.sax.saxutils import escape

HERE = os.path.dirname(os.path.abspath(__file__))
FIELDS = ("pluginId", "name", "description", "version", "language", "type", "updateType")


def load_plugins():
    with open(os.path.join(HERE, "plugins.json"), encoding="utf-8") as data:
        return {plugin["pluginId"]: plugin for plugin in json.load(data)}


class UpdateHandler(http.server.BaseHTTPRequestHandler):
    def do_GET(self):
        address = urllib.parse.urlsplit(self.path)
        if address.path.startswith("/installers/"):
            return self.send_installer(os.path.basename(address.path))
        query = urllib.parse.parse_qs(address.query)
        plugin = load_plugins().get(query.get("pluginId", [""])[0])
        if query.get("method", [""])[0] != "Updater.Plugin.GetLatestInfo" or plugin is None:
            return self.send_xml('<rsp stat="fail"><err code="1" msg="Unknown plugin or method"/></rsp>')
        with open(os.path.join(HERE, "installers", plugin["installer"]), "rb") as installer:
            digest = hashlib.sha1(installer.read()).hexdigest()
        values = dict((field, plugin[field]) for field in FIELDS)
        values["url"] = "http://%s/installers/%s" % (self.headers["Host"], plugin["installer"])
        values["fileHash"] = digest
        body = "".join("<%s>%s</%s>" % (name, escape(urllib.parse.quote_plus(value)), name)
                       for name, value in values.items())
        self.send_xml('<rsp stat="ok"><pluginInfo>%s</pluginInfo></rsp>' % body)

    def send_installer(self, name):
        path = os.path.join(HERE, "installers", name)
        if not os.path.isfile(path):
            return self.send_error(404)
        with open(path, "rb") as installer:
            self.send_body(installer.read(), "application/octet-stream")

    def send_xml(self, text):
        self.send_body(('<?xml version="1.0" encoding="utf-8"?>' + text).encode("utf-8"), "text/xml; charset=utf-8")

    def send_body(self, body, content_type):
        self.send_response(200)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


if __name__ == "__main__":
    server = http.server.ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), UpdateHandler)
    print("update server on http://127.0.0.1:%d/" % server.server_port, flush=True)
    server.serve_forever()
