#!/usr/bin/env python3
"""Stand-in for the IW host, the program that IWSocketService and IWSocketService2 talk to.

A plain host on 127.0.0.1:750 (another port as the second argument) that speaks the brace protocol
the clients write and parse, one thread a connection:
  {Set [/nr], a = 1, b = 2}    stores the variables; without /nr it answers {Set a=1, b=2}
  {get a,b}                    answers {Value a=1, b=2}
  {get Name}                   for a table it holds, answers {XML Name} and the table's XML
  {Execute [/nr[,]] command}   answers, unless /nr, {Execute command, result}: the value of the
                               variable that the command's last word names, else "done"
  anything else                answers {Unknown what it got}
Its tables are the *.xml files of the folder given as the first argument, named by file name.

    python3 stubs/iwhost/iwhost.py stubs/iwhost/tables [port]
"""
import os
import socketserver
import sys
import threading

variables = {}
tables = {}
lock = threading.Lock()


def answer(message):
    word, _, rest = message[1:-1].strip().partition(" ")
    word = word.lower()
    rest = rest.strip()
    reply = not rest.lower().startswith("/nr")
    if not reply:
        rest = rest[3:].lstrip(" ,")
    with lock:
        if word == "set":
            pairs = [p.split("=", 1) for p in rest.split(",") if "=" in p]
            for name, value in pairs:
                variables[name.strip()] = value.strip()
            return "{Set %s}" % ", ".join("%s=%s" % (n.strip(), v.strip()) for n, v in pairs) if reply else None
        if word == "get":
            names = [n.strip() for n in rest.split(",") if n.strip()]
            if len(names) == 1 and names[0] in tables:
                return "{XML %s}%s" % (names[0], tables[names[0]])
            return "{Value %s}" % ", ".join("%s=%s" % (n, variables.get(n, "")) for n in names)
        if word == "execute":
            if not reply:
                return None
            last = rest.split()[-1] if rest.split() else ""
            return "{Execute %s, %s}" % (rest, variables.get(last, "done"))
    return "{Unknown %s}" % message[1:-1].strip()


class Connection(socketserver.BaseRequestHandler):
    def handle(self):
        pending = ""
        while True:
            data = self.request.recv(8192)
            if not data:
                return
            pending += data.decode("ascii", "replace")
            while "{" in pending and "}" in pending[pending.index("{"):]:
                start = pending.index("{")
                end = pending.index("}", start)
                reply = answer(pending[start:end + 1])
                pending = pending[end + 1:]
                if reply is not None:
                    self.request.sendall(reply.encode("ascii"))


class Host(socketserver.ThreadingTCPServer):
    allow_reuse_address = True
    daemon_threads = True


if __name__ == "__main__":
    folder = sys.argv[1] if len(sys.argv) > 1 else os.path.join(os.path.dirname(__file__), "tables")
    for file in sorted(os.listdir(folder)):
        if file.endswith(".xml"):
            with open(os.path.join(folder, file)) as f:
                tables[file[:-4]] = " ".join(f.read().split())
    port = int(sys.argv[2]) if len(sys.argv) > 2 else 750
    with Host(("127.0.0.1", port), Connection) as host:
        print("IW host stand-in on 127.0.0.1:%d with tables %s" % (port, ", ".join(tables)), flush=True)
        host.serve_forever()
