#!/usr/bin/env python3
"""Stand-in for SQL Server, which can't be had here: speaks the part of TDS 7.4 that
Mono's System.Data.SqlClient uses for this program and hands the SQL to sqlite3.
Usage: python3 stubs/sqlserver.py DBFILE [PORT]   (127.0.0.1, port 1433 by default)
A new DBFILE gets the schema src/Users.sql. Credentials are not checked."""
import os, socketserver, sqlite3, struct, sys

COLLATION = bytes.fromhex('0904d00034')
DESCRIPTOR = struct.pack('<Q', 1)


def done(status=0, curcmd=0, count=0):
    return struct.pack('<BHHQ', 0xFD, status, curcmd, count)


def b_varchar(text):
    return bytes([len(text)]) + text.encode('utf-16-le')


def us_varchar(text):
    return struct.pack('<H', len(text)) + text.encode('utf-16-le')


def error(message):
    body = struct.pack('<IBB', 50000, 1, 16) + us_varchar(message) + b_varchar('sqlite') + b_varchar('') + struct.pack('<I', 1)
    return struct.pack('<BH', 0xAA, len(body)) + body + done(0x02)


def rpc_parameters(data):
    """sp_executesql: proc id 10, option flags, then @stmt, @params and the values."""
    pos = 4 + 2
    values = []
    while pos < len(data):
        name = data[pos + 1:pos + 1 + 2 * data[pos]].decode('utf-16-le')
        pos += 1 + 2 * data[pos] + 1
        if data[pos] != 0xE7 or data[pos + 1:pos + 3] == b'\xff\xff':
            raise ValueError('parameter type 0x%02X is not supported' % data[pos])
        length, = struct.unpack_from('<H', data, pos + 8)
        pos += 10
        values.append((name, None if length == 0xFFFF else data[pos:pos + length].decode('utf-16-le')))
        pos += 0 if length == 0xFFFF else length
    return values[0][1], {name[1:]: value for name, value in values[2:]}


def result(cursor):
    if cursor.description is None:
        return done(0x10, 0, max(cursor.rowcount, 0))
    rows = cursor.fetchall()
    kinds = []
    reply = struct.pack('<BH', 0x81, len(cursor.description))
    for i, column in enumerate(cursor.description):
        sample = next((row[i] for row in rows if row[i] is not None), None)
        kinds.append(int if isinstance(sample, int) else float if isinstance(sample, float) else str)
        type_info = {int: b'\x26\x08', float: b'\x6D\x08', str: b'\xE7\x40\x1F' + COLLATION}[kinds[i]]
        reply += struct.pack('<IH', 0, 1) + type_info + b_varchar(column[0][:128])
    for row in rows:
        reply += b'\xD1'
        for kind, value in zip(kinds, row):
            if value is None:
                reply += b'\xFF\xFF' if kind is str else b'\x00'
            elif kind is str:
                text = str(value).encode('utf-16-le')
                reply += struct.pack('<H', len(text)) + text
            else:
                reply += struct.pack('<Bq' if kind is int else '<Bd', 8, value)
    return reply + done(0x10, 0xC1, len(rows))


class Handler(socketserver.BaseRequestHandler):
    def read(self, count):
        data = b''
        while len(data) < count:
            chunk = self.request.recv(count - len(data))
            if not chunk:
                raise EOFError
            data += chunk
        return data

    def message(self):
        payload = b''
        while True:
            kind, status, length = struct.unpack('>BBH4x', self.read(8))
            if status & 0x08 and self.db.in_transaction:
                self.db.rollback()
            payload += self.read(length - 8)
            if status & 0x01:
                return kind, payload

    def send(self, payload):
        for start in range(0, len(payload), 4088):
            part = payload[start:start + 4088]
            last = 1 if start + 4088 >= len(payload) else 0
            self.request.sendall(struct.pack('>BBHHBB', 0x04, last, len(part) + 8, 0, 1, 0) + part)

    def answer(self, kind, data):
        if kind == 0x12:
            return bytes.fromhex('010006 0001 ff 02')
        if kind == 0x10:
            ack = b'\x01\x74\x00\x00\x04' + b_varchar('sqlite') + b'\x01\x00\x00\x00'
            return b'\xE3\x08\x00\x07\x05' + COLLATION + b'\x00' + struct.pack('<BH', 0xAD, len(ack)) + ack + done()
        data = data[struct.unpack_from('<I', data)[0]:]
        if kind == 0x01:
            return result(self.db.execute(data.decode('utf-16-le')))
        if kind == 0x03:
            return result(self.db.execute(*rpc_parameters(data)))
        request, = struct.unpack_from('<H', data)
        if request == 5:
            self.db.execute('BEGIN')
            return b'\xE3\x0B\x00\x08\x08' + DESCRIPTOR + b'\x00' + done()
        self.db.execute('COMMIT' if request == 7 else 'ROLLBACK')
        return b'\xE3\x0B\x00' + (b'\x09' if request == 7 else b'\x0A') + b'\x00\x08' + DESCRIPTOR + done()

    def handle(self):
        self.db = sqlite3.connect(self.server.path, isolation_level=None)
        try:
            while True:
                kind, data = self.message()
                try:
                    reply = self.answer(kind, data)
                except Exception as e:
                    reply = error(str(e))
                self.send(reply)
        except (EOFError, ConnectionError):
            pass
        finally:
            self.db.close()


class Server(socketserver.ThreadingTCPServer):
    allow_reuse_address = True
    daemon_threads = True


if __name__ == '__main__':
    path = sys.argv[1]
    if not os.path.exists(path):
        schema = os.path.join(os.path.dirname(os.path.abspath(__file__)), '..', 'src', 'Users.sql')
        with sqlite3.connect(path) as db, open(schema) as f:
            db.executescript(f.read())
    server = Server(('127.0.0.1', int(sys.argv[2]) if len(sys.argv) > 2 else 1433), Handler)
    server.path = path
    server.serve_forever()
