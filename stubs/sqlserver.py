#!/usr/bin/env python3
"""Stand-in for Microsoft SQL Server, for the CRM 2011 diagnostic report on a Linux machine.

A small TDS 7.4 server on 127.0.0.1, standard library only. Each database is an in-memory
SQLite database loaded from DATA_DIR/<database>.sql; master.sql holds the server's logins
and the values that answer @@ variables, SERVERPROPERTY(...) and sp_configure. SQL batches
run on SQLite (one statement a batch); an error becomes an ERROR token. Every column is sent
as NVARCHAR. No TLS: PRELOGIN answers that encryption is not supported. No RPC requests.

Usage: python3 sqlserver.py PORT [DATA_DIR]   (DATA_DIR defaults to data/ beside this file)
"""
import os
import re
import socketserver
import sqlite3
import struct
import sys
import threading

LOCK = threading.Lock()
DATABASES = {}  # lower-case database name -> sqlite3 connection
COLLATION = bytes([0x09, 0x04, 0xD0, 0x00, 0x34])  # Latin1 (LCID 0x0409), case-insensitive
PACKET_SIZE = 4096

# The T-SQL server forms, answered from master's tables.
SERVER_FORM = re.compile(r"@@(\w+)|SERVERPROPERTY\s*\(\s*'([^']*)'\s*\)"
                         r"|^\s*EXEC(?:UTE)?\s+sp_configure\s+'([^']*)'\s*;?\s*$", re.I)
SERVER_QUERIES = [
    "(SELECT value FROM server_variables WHERE name = ? COLLATE NOCASE)",
    "(SELECT value FROM server_properties WHERE name = ? COLLATE NOCASE)",
    "SELECT name, minimum, maximum, config_value, run_value FROM configurations WHERE name = ? COLLATE NOCASE",
]


def load(data_dir):
    for file in sorted(os.listdir(data_dir)):
        if file.endswith(".sql"):
            db = sqlite3.connect(":memory:", check_same_thread=False)
            with open(os.path.join(data_dir, file), encoding="utf-8") as script:
                db.executescript(script.read())
            DATABASES[file[:-4].lower()] = db


def translate(sql):
    """Rewrites the server forms into parameterised queries on master's tables."""
    params = []

    def replace(match):
        for group, query in enumerate(SERVER_QUERIES, 1):
            if match.group(group) is not None:
                params.append(match.group(group))
                return query

    sql = SERVER_FORM.sub(replace, sql)
    return sql, params


def text(value):
    return value.hex() if isinstance(value, bytes) else str(value)


def b_varchar(value):
    return bytes([len(value)]) + value.encode("utf-16-le")


def done(status, count=0, command=0xC1):
    return struct.pack("<BHHQ", 0xFD, status, command, count)


def error(number, severity, message):
    body = (struct.pack("<iBBH", number, 1, severity, len(message)) + message.encode("utf-16-le")
            + b_varchar("127.0.0.1") + b_varchar("") + struct.pack("<i", 1))
    return b"\xAA" + struct.pack("<H", len(body)) + body + done(0x02, 0, 0)


def result(names, rows):
    out = b"\x81" + struct.pack("<H", len(names))
    for name in names:
        out += struct.pack("<IHBH", 0, 0x0001, 0xE7, 8000) + COLLATION + b_varchar(name)
    for row in rows:
        out += b"\xD1"
        for value in row:
            if value is None:
                out += b"\xFF\xFF"
            else:
                data = text(value).encode("utf-16-le")[:8000]
                out += struct.pack("<H", len(data)) + data
    return out + done(0x10, len(rows))


def version():
    """The PRELOGIN version, from master's ProductVersion (major.minor.build)."""
    row = DATABASES["master"].execute(
        "SELECT value FROM server_properties WHERE name = 'ProductVersion'").fetchone()
    major, minor, build = (int(part) for part in (row[0] if row else "0.0.0").split(".")[:3])
    return struct.pack(">BBHH", major, minor, build, 0)


class Session(socketserver.BaseRequestHandler):
    version = b""  # set once the data is loaded, before the first connection

    def handle(self):
        self.database = None
        self.packet_id = 0
        while True:
            message = self.read_message()
            if message is None:
                return
            kind, payload = message
            if kind == 0x12:
                self.prelogin()
            elif kind == 0x10:
                if not self.login(payload):
                    return
            elif kind == 0x01:
                self.batch(payload)
            elif kind == 0x06:
                self.send(done(0x20, 0, 0))
            else:
                self.send(error(50000, 16, "This stand-in runs SQL batches only."))

    def read_exact(self, count):
        data = b""
        while len(data) < count:
            chunk = self.request.recv(count - len(data))
            if not chunk:
                return None
            data += chunk
        return data

    def read_message(self):
        """One request, which may span several packets (status bit 0x01 marks the last)."""
        kind, payload = None, b""
        while True:
            header = self.read_exact(8)
            if header is None:
                return None
            packet_kind, status, length = struct.unpack(">BBH", header[:4])
            body = self.read_exact(length - 8)
            if body is None:
                return None
            kind = packet_kind if kind is None else kind
            payload += body
            if status & 0x01:
                return kind, payload

    def send(self, data):
        for start in range(0, max(len(data), 1), PACKET_SIZE - 8):
            chunk = data[start:start + PACKET_SIZE - 8]
            last = start + PACKET_SIZE - 8 >= len(data)
            self.packet_id = (self.packet_id + 1) % 256
            header = struct.pack(">BBHHBB", 0x04, 0x01 if last else 0x00, len(chunk) + 8, 0, self.packet_id, 0)
            self.request.sendall(header + chunk)

    def prelogin(self):
        options = [(0x00, self.version), (0x01, b"\x02"), (0x02, b"\x00"), (0x04, b"\x00")]
        offset = len(options) * 5 + 1
        head, data = b"", b""
        for token, value in options:
            head += struct.pack(">BHH", token, offset + len(data), len(value))
            data += value
        self.send(head + b"\xFF" + data)

    def login(self, data):
        def field(position):
            offset, length = struct.unpack_from("<HH", data, position)
            return data[offset:offset + 2 * length]

        user = field(40).decode("utf-16-le")
        # LOGIN7 scrambles the password: each byte's nibbles swapped, then XOR 0xA5.
        password = bytes(((b ^ 0xA5) << 4 & 0xF0) | ((b ^ 0xA5) >> 4) for b in field(44)).decode("utf-16-le")
        database = field(68).decode("utf-16-le") or "master"
        with LOCK:
            known = DATABASES["master"].execute(
                "SELECT 1 FROM logins WHERE name = ? AND password = ?", (user, password)).fetchone()
        if not known:
            self.send(error(18456, 14, "Login failed for user '%s'." % user))
            return False
        if database.lower() not in DATABASES:
            self.send(error(4060, 11, 'Cannot open database "%s" requested by the login. The login failed.' % database))
            return False
        self.database = DATABASES[database.lower()]
        ack = b"\x01" + bytes([0x74, 0x00, 0x00, 0x04]) + b_varchar("SQL Server stand-in") + self.version[:4]
        self.send(b"\xAD" + struct.pack("<H", len(ack)) + ack + done(0x00, 0, 0))
        return True

    def batch(self, payload):
        # A batch starts with ALL_HEADERS, whose first four bytes give its length.
        headers = struct.unpack_from("<I", payload)[0]
        sql, params = translate(payload[headers:].decode("utf-16-le"))
        db = DATABASES["master"] if params else self.database
        with LOCK:
            try:
                cursor = db.execute(sql, params)
                rows = cursor.fetchall()
                db.commit()
            except sqlite3.Error as ex:
                self.send(error(50000, 16, str(ex)))
                return
        if cursor.description is None:
            self.send(done(0x10, max(cursor.rowcount, 0), 0))
        else:
            self.send(result([column[0] for column in cursor.description], rows))


class Server(socketserver.ThreadingTCPServer):
    allow_reuse_address = True
    daemon_threads = True


if __name__ == "__main__":
    load(sys.argv[2] if len(sys.argv) > 2 else os.path.join(os.path.dirname(os.path.abspath(__file__)), "data"))
    Session.version = version()
    with Server(("127.0.0.1", int(sys.argv[1])), Session) as server:
        print("listening on 127.0.0.1:%d" % server.server_address[1], flush=True)
        server.serve_forever()
