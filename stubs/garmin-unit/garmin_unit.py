#!/usr/bin/env python3
"""Stand-in for a Garmin GPS unit on its serial link (the unit is a device, not rebuilt here).

It makes a pseudo-terminal, links its slave as COM1 in the folder given (Mono opens SerialPort
"COM1" as ./COM1), and speaks the link protocol of Garmin's published device interface
specification on it: packets framed DLE, id, size, data, checksum, DLE, ETX with every DLE inside
doubled; each well-formed packet it receives is ACKed (a bad one NAKed), and each packet it sends
waits for its ACK (sent again on a NAK or after a second without an answer, three times at most).
It answers
  - the product request (254) with product data (255) and the protocol array (253):
    P000 L001 A010 A100 D108|D110 A301 D310 D301;
  - the A010 command (10) "transfer waypoints" (7) with Records (27), one waypoint record (35, D108
    or D110) for each <wpt> of the GPX file, Transfer Complete (12);
  - the A010 command "transfer tracks" (6) with Records, for each <trk> a track header (99, D310)
    and a track point (34, D301) for each <trkpt>, Transfer Complete.
Positions go in semicircles (2^31 = 180 degrees), times in seconds since 1989-12-31 00:00 UTC.

    python3 garmin_unit.py FOLDER GPXFILE [--waypoint-type D108|D110] [--product-id N]
                           [--software-version N] [--description TEXT]

It runs until it is stopped (SIGTERM or SIGINT), then removes FOLDER/COM1.
"""
import argparse
import calendar
import errno
import os
import pty
import select
import signal
import struct
import sys
import time
import tty
import xml.etree.ElementTree as ET

DLE, ETX, ACK, NAK = 0x10, 0x03, 0x06, 0x15
PID_COMMAND, PID_XFER_CMPLT, PID_RECORDS, PID_TRK_DATA, PID_WPT_DATA, PID_TRK_HDR = 10, 12, 27, 34, 35, 99
PID_PROTOCOL_ARRAY, PID_PRODUCT_RQST, PID_PRODUCT_DATA = 253, 254, 255
CMND_TRANSFER_TRK, CMND_TRANSFER_WPT = 6, 7
GARMIN_EPOCH = calendar.timegm((1989, 12, 31, 0, 0, 0))
NOT_VALID_FLOAT = 1.0e25
NOT_VALID_TIME = 0xFFFFFFFF
SYMBOL_DOT = 18
ACK_TIMEOUT, RETRIES = 1.0, 3


class ClientGone(Exception):
    """The program on the other side closed the port."""


# ---------------------------------------------------------------- GPX input

def gpx_time(text):
    """ISO time of a GPX file as seconds since 1989-12-31 00:00 UTC."""
    text = text.strip().rstrip('Z').split('.')[0]
    return calendar.timegm(time.strptime(text, '%Y-%m-%dT%H:%M:%S')) - GARMIN_EPOCH


def read_gpx(path):
    """Waypoints and tracks of a GPX file, as plain dicts."""
    root = ET.parse(path).getroot()
    for element in root.iter():
        element.tag = element.tag.split('}')[-1]

    def point(element):
        child = lambda name: element.findtext(name)
        return {
            'lat': float(element.get('lat')),
            'lon': float(element.get('lon')),
            'ele': float(child('ele')) if child('ele') else NOT_VALID_FLOAT,
            'time': gpx_time(child('time')) if child('time') else NOT_VALID_TIME,
            'name': (child('name') or '').strip(),
            'cmt': (child('cmt') or '').strip(),
        }

    waypoints = [point(w) for w in root.findall('wpt')]
    tracks = []
    for trk in root.findall('trk'):
        segments = [[point(p) for p in seg.findall('trkpt')] for seg in trk.findall('trkseg')]
        tracks.append({'name': (trk.findtext('name') or '').strip(), 'segments': segments})
    return waypoints, tracks


# ---------------------------------------------------------------- records

def semicircles(degrees):
    return int(round(degrees * 2 ** 31 / 180.0))


def cstr(text):
    return text.encode('ascii', 'replace') + b'\0'


def waypoint_d108(w):
    subclass = bytes(6) + b'\xff' * 12
    return (struct.pack('<BBBBH', 0, 0xFF, 0, 0x60, SYMBOL_DOT) + subclass
            + struct.pack('<iifff', semicircles(w['lat']), semicircles(w['lon']), w['ele'],
                          NOT_VALID_FLOAT, NOT_VALID_FLOAT)
            + b'  ' + b'  '
            + cstr(w['name']) + cstr(w['cmt']) + cstr('') + cstr('') + cstr('') + cstr(''))


def waypoint_d110(w):
    subclass = bytes(6) + b'\xff' * 12
    return (struct.pack('<BBBBH', 0x01, 0, 0x1F, 0x80, SYMBOL_DOT) + subclass
            + struct.pack('<iiffff', semicircles(w['lat']), semicircles(w['lon']), w['ele'],
                          NOT_VALID_FLOAT, NOT_VALID_FLOAT, NOT_VALID_FLOAT)
            + b'  ' + b'  '
            + struct.pack('<IIH', NOT_VALID_TIME, w['time'] & 0xFFFFFFFF, 0)
            + cstr(w['name']) + cstr(w['cmt']) + cstr('') + cstr('') + cstr('') + cstr(''))


def track_header_d310(t):
    return struct.pack('<BB', 1, 0xFF) + cstr(t['name'])


def track_point_d301(p, new_track):
    return struct.pack('<iiIffB', semicircles(p['lat']), semicircles(p['lon']), p['time'] & 0xFFFFFFFF,
                       p['ele'], NOT_VALID_FLOAT, 1 if new_track else 0)


# ---------------------------------------------------------------- link layer

def frame(pid, data):
    body = bytes([len(data)]) + data
    checksum = (-(pid + sum(body))) & 0xFF
    body += bytes([checksum])
    return bytes([DLE, pid]) + body.replace(bytes([DLE]), bytes([DLE, DLE])) + bytes([DLE, ETX])


class Link:
    """Packets over the master side of the pseudo-terminal."""

    def __init__(self, fd):
        self.fd = fd
        self.raw = bytearray()
        self.pending = []

    def write(self, pid, data):
        os.write(self.fd, frame(pid, data))

    def read_bytes(self, timeout):
        ready, _, _ = select.select([self.fd], [], [], timeout)
        if not ready:
            return
        try:
            self.raw += os.read(self.fd, 4096)
        except OSError as e:
            if e.errno != errno.EIO:
                raise
            # No program has the port open: drop what is half-said and wait for the next one.
            self.raw.clear()
            self.pending = []
            time.sleep(0.05)
            raise ClientGone()

    def parse(self):
        """Moves every complete packet of the raw bytes to pending; ACKs or NAKs each."""
        while True:
            start = self.raw.find(bytes([DLE]))
            if start < 0:
                self.raw.clear()
                return
            del self.raw[:start]
            if len(self.raw) < 2:
                return
            if self.raw[1] in (DLE, ETX):
                del self.raw[:1]
                continue
            body, i, end = bytearray(), 2, None
            while i < len(self.raw):
                byte = self.raw[i]
                if byte == DLE:
                    if i + 1 >= len(self.raw):
                        break
                    if self.raw[i + 1] == DLE:
                        body.append(DLE)
                        i += 2
                        continue
                    if self.raw[i + 1] == ETX:
                        end = i + 2
                    break
                body.append(byte)
                i += 1
            if end is None:
                if i + 1 < len(self.raw):      # DLE followed by neither DLE nor ETX: out of step
                    del self.raw[:i]
                    continue
                return                          # packet not complete yet
            pid = self.raw[1]
            del self.raw[:end]
            good = (len(body) >= 2 and body[0] == len(body) - 2
                    and (pid + sum(body)) & 0xFF == 0)
            if pid in (ACK, NAK):
                if good:
                    self.pending.append((pid, bytes(body[1:-1])))
                continue
            self.write(ACK if good else NAK, bytes([pid, 0]))
            if good:
                self.pending.append((pid, bytes(body[1:-1])))

    def receive(self, timeout=None):
        """The next packet (pid, data), or None after timeout seconds."""
        deadline = None if timeout is None else time.time() + timeout
        while True:
            self.parse()
            if self.pending:
                return self.pending.pop(0)
            left = 1.0 if deadline is None else deadline - time.time()
            if left <= 0:
                return None
            self.read_bytes(min(left, 1.0))

    def send(self, pid, data):
        """Sends one packet and waits for its ACK; False when the host never ACKs it."""
        for _ in range(RETRIES):
            self.write(pid, data)
            deadline = time.time() + ACK_TIMEOUT
            while time.time() < deadline:
                packet = self.receive(deadline - time.time())
                if packet is None:
                    break
                answer, payload = packet
                if answer == ACK and payload[:1] == bytes([pid]):
                    return True
                if answer == NAK and payload[:1] == bytes([pid]):
                    break
                if answer not in (ACK, NAK):
                    self.pending.insert(0, packet)   # a new request: the host gave this one up
                    return False
        return False


# ---------------------------------------------------------------- the unit

class Unit:
    def __init__(self, link, args, waypoints, tracks):
        self.link, self.args, self.waypoints, self.tracks = link, args, waypoints, tracks

    def protocol_array(self):
        tags = [('P', 0), ('L', 1), ('A', 10), ('A', 100), ('D', int(self.args.waypoint_type[1:])),
                ('A', 301), ('D', 310), ('D', 301)]
        return b''.join(struct.pack('<cH', tag.encode(), number) for tag, number in tags)

    def send_all(self, packets):
        for pid, data in packets:
            if not self.link.send(pid, data):
                return

    def answer(self, pid, data):
        if pid == PID_PRODUCT_RQST:
            product = struct.pack('<hh', self.args.product_id, self.args.software_version) + cstr(self.args.description)
            self.send_all([(PID_PRODUCT_DATA, product), (PID_PROTOCOL_ARRAY, self.protocol_array())])
        elif pid == PID_COMMAND and len(data) >= 2:
            command = struct.unpack('<H', data[:2])[0]
            if command == CMND_TRANSFER_WPT:
                record = waypoint_d110 if self.args.waypoint_type == 'D110' else waypoint_d108
                records = [(PID_WPT_DATA, record(w)) for w in self.waypoints]
            elif command == CMND_TRANSFER_TRK:
                records = []
                for t in self.tracks:
                    records.append((PID_TRK_HDR, track_header_d310(t)))
                    for segment in t['segments']:
                        for n, p in enumerate(segment):
                            records.append((PID_TRK_DATA, track_point_d301(p, n == 0)))
            else:
                return
            self.send_all([(PID_RECORDS, struct.pack('<H', len(records)))] + records
                          + [(PID_XFER_CMPLT, struct.pack('<H', command))])

    def run(self):
        while True:
            try:
                pid, data = self.link.receive()
                self.answer(pid, data)
            except ClientGone:
                pass


def main():
    parser = argparse.ArgumentParser(description='Stand-in Garmin unit on a pseudo-terminal linked as FOLDER/COM1.')
    parser.add_argument('folder')
    parser.add_argument('gpx')
    parser.add_argument('--waypoint-type', choices=['D108', 'D110'], default='D110')
    parser.add_argument('--product-id', type=int, default=999)
    parser.add_argument('--software-version', type=int, default=250, help='version x 100')
    parser.add_argument('--description', default='Stand-in GPS unit Software Version 2.50')
    args = parser.parse_args()
    waypoints, tracks = read_gpx(args.gpx)

    master, slave = pty.openpty()
    tty.setraw(slave)
    link_path = os.path.join(args.folder, 'COM1')
    if os.path.lexists(link_path):
        os.unlink(link_path)
    os.symlink(os.ttyname(slave), link_path)
    os.close(slave)

    def stop(signum, frame):
        if os.path.lexists(link_path):
            os.unlink(link_path)
        sys.exit(0)
    signal.signal(signal.SIGTERM, stop)
    signal.signal(signal.SIGINT, stop)

    print('COM1 ready: %s' % os.readlink(link_path), flush=True)
    Unit(Link(master), args, waypoints, tracks).run()


if __name__ == '__main__':
    main()
