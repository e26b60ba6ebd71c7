#!/usr/bin/env python3
"""Stand-in for the online translation page that sytarexWeb.Translate asks, which this machine
cannot reach.

A plain HTTP server on 127.0.0.1 (port 8089, or the first argument). sytarexWeb.DownloadURL goes
through the system proxy, so a run points http_proxy (or WebRequest.DefaultWebProxy) at this
server, which then gets the page's full address. It answers translate_t?text=...&langpair=xx|yy
with a page whose third div holds, on one line, the text translated word by word from the small
word list below (unknown words kept, capitals kept); any other address gets 404.

    python3 stubs/translate/translate_page.py [port]
"""
import html
import re
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import parse_qs, urlsplit

WORDS = {
    "en|de": {"hello": "hallo", "world": "welt", "good": "guten", "morning": "morgen",
              "water": "wasser", "pump": "pumpe", "the": "die", "is": "ist", "green": "gr\u00fcn"},
    "en|fr": {"hello": "bonjour", "world": "monde", "good": "bon", "morning": "matin",
              "water": "eau", "the": "le", "is": "est", "green": "vert"},
}
WORDS["de|en"] = {v: k for k, v in WORDS["en|de"].items()}


def translate(text, pair):
    words = WORDS.get(pair, {})

    def word(match):
        found = words.get(match.group(0).lower(), match.group(0))
        return found[:1].upper() + found[1:] if match.group(0)[:1].isupper() else found

    return re.sub(r"\w+", word, text)


class Page(BaseHTTPRequestHandler):
    def do_GET(self):
        address = urlsplit(self.path)
        query = parse_qs(address.query)
        if not address.path.endswith("/translate_t") or "text" not in query:
            self.send_error(404)
            return
        result = translate(query["text"][0], query.get("langpair", ["en|de"])[0])
        page = ("<html><head><title>Translate</title></head><body>\n"
                "<div id=\"menu\">Translate</div>\n"
                "<div id=\"source\">%s</div>\n"
                "<div id=\"result\">%s</div>\n"
                "</body></html>\n") % (html.escape(query["text"][0]), html.escape(" ".join(result.split())))
        body = page.encode("utf-8")
        self.send_response(200)
        self.send_header("Content-Type", "text/html; charset=utf-8")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


if __name__ == "__main__":
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 8089
    print("Translation page stand-in on 127.0.0.1:%d" % port, flush=True)
    HTTPServer(("127.0.0.1", port), Page).serve_forever()
