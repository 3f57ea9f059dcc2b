#!/usr/bin/env python3
"""STAND-IN for the handheld spectrum analyzer device (no real device is rebuilt here).

It answers the device command set that the analyzer class (src/GarverenSpectrumAnalyzer.Device.cs)
speaks, over TCP on 127.0.0.1 and/or over a pseudo-terminal linked as /dev/ttyUSB<n> (where Mono's
SerialPort.GetPortNames looks; Mono needs stubs/pty_shim.so preloaded to open it). Python 3 standard
library only. Serial line 115200 8N1 (a pty ignores the rate).

Command set (ASCII; a command ends in "\\r", "\\n" or "\\r\\n"; every reply ends with the prompt "->"):
  stop                      -> OK
  info                      -> ProductCode= SerialNumber= Version= Family= MinFrequency= MaxFrequency= Drive=
  set key=value [...]       -> OK | ERR <reason>   keys: start stop step rbw vbw (kHz) att gain (dB)
                               lna 0|1, det 0 MAX|1 MIN|2 AVG, mode 0|1|2, sid 0|1, offset (dB)
  sweep                     -> DATA <startKHz> <stepKHz> <count> <v1>,...,<vcount>   (integer dBm)
  DN_RUN <file>             -> "==|", 20 lines ".", DONE; then info reports the version the file
                               <Drive>FIRMWARE/<anything>_v<version>.fw names
  anything else             -> ERR unknown command

TCP transports (--mode): "mikrotik" = raw bridge, the TCP stream is the device's serial line;
"olimex" = telnet-like login (banner "sc-monitoring-station login:", "Password:", shell prompt
"~$"; with --autologin the prompt at once), "export TMOUT=90", then "minicom -D/dev/ttyACM0 -b
115200 -8 -w" prints "Welcome to minicom" and the connection is the device from then on (with
--no-minicom the shell has no minicom). The client's WILL TERMINAL-TYPE is answered once with
SB TERMINAL-TYPE SEND.

Sweeps come from a signal model: a noise floor (--noise, dBm at RBW 100 kHz) plus carriers
(--carrier kHz:dBm, repeatable). Each point covers start+i*step +- step/2; a carrier's shape is
Gaussian with -3 dB at +-RBW/2. MAX/MIN/AVG take the bin's nearest/farthest/middle offset and
put the noise above/below/around the floor. att raises the floor, gain and LNA lower it,
offset shifts every level, a narrower VBW smooths the noise.

Example:  python3 stubs/sa_device.py --tcp 0 --print-port --mode olimex --carrier 900000:-40
"""
import argparse
import atexit
import math
import os
import pty
import random
import signal
import socket
import sys
import tempfile
import threading
import time
import tty

PROMPT = "->"
SET_KEYS = ("start", "stop", "step", "rbw", "vbw", "att", "gain", "lna", "det", "mode", "sid", "offset")
MINICOM_CMD = "minicom -D/dev/ttyACM0 -b 115200 -8 -w"
HOST = "sc-monitoring-station"
VERBOSE = False


def log(msg):
    if VERBOSE:
        sys.stderr.write(msg + "\n")
        sys.stderr.flush()


class Device:
    """The device's state and its command set; shared by every transport."""

    def __init__(self, a):
        self.a = a
        self.version = a.version
        self.lock = threading.Lock()
        self.minicom_busy = False
        self.drive = os.path.join(os.path.abspath(a.drive), "")
        for sub in ("CURVES", "FIRMWARE"):
            os.makedirs(self.drive + sub, exist_ok=True)
        step = {"V1": 500, "Eband": 2500}.get(a.family, max(1, (a.max - a.min) // 1000))
        self.s = dict(start=a.min, stop=a.max, step=step, rbw=300, vbw=100, att=0, gain=0,
                      lna=0, det=0, mode=0, sid=0, offset=0)
        span = a.max - a.min
        self.carriers = a.carrier or [(a.min + span * 3 // 10, -40), (a.min + span * 7 // 10, -60)]

    def handle(self, line, out):
        """Runs one command line; out(text) writes to the line."""
        log("> " + line)
        if line == "":
            out(PROMPT)
            return
        words = line.split(" ")
        if line == "stop":
            reply = "OK"
        elif line == "info":
            a = self.a
            reply = "\r\n".join(["ProductCode=" + a.product, "SerialNumber=" + a.serial,
                                 "Version=" + self.version, "Family=" + a.family,
                                 "MinFrequency=%d" % a.min, "MaxFrequency=%d" % a.max, "Drive=" + self.drive])
        elif words[0] == "set" and len(words) > 1:
            reply = self.set(words[1:])
        elif line == "sweep":
            reply = self.sweep()
        elif words[0] == "DN_RUN" and len(words) > 1:
            self.upgrade(line[len("DN_RUN "):], out)
            return
        else:
            reply = "ERR unknown command"
        out(reply + "\r\n" + PROMPT)

    def set(self, pairs):
        with self.lock:
            s = dict(self.s)
            for p in pairs:
                k, eq, v = p.partition("=")
                if k not in SET_KEYS:
                    return "ERR unknown key " + k
                try:
                    s[k] = int(v)
                except ValueError:
                    return "ERR bad value " + p
            a = self.a
            if not (a.min <= s["start"] <= s["stop"] <= a.max):
                return "ERR frequency outside %d..%d" % (a.min, a.max)
            if s["step"] < 1 or s["rbw"] < 1 or s["vbw"] < 1:
                return "ERR step, rbw and vbw must be positive"
            if (s["stop"] - s["start"]) // s["step"] >= 100000:
                return "ERR too many points"
            if s["lna"] not in (0, 1) or s["sid"] not in (0, 1) or s["det"] not in (0, 1, 2) or s["mode"] not in (0, 1, 2):
                return "ERR bad value"
            self.s = s
        return "OK"

    def sweep(self):
        with self.lock:
            s = dict(self.s)
        count = (s["stop"] - s["start"]) // s["step"] + 1
        rbw, half, det = s["rbw"], s["step"] / 2.0, s["det"]
        floor = self.a.noise + 10 * math.log10(rbw / 100.0) + s["att"] - s["gain"] - 10 * s["lna"]
        sigma = 1.5 * max(0.2, min(1.0, math.sqrt(s["vbw"] / float(rbw))))
        values = []
        for i in range(count):
            f = s["start"] + i * s["step"]
            n = abs(random.gauss(0, sigma))
            noise = floor + 2 + n if det == 0 else floor - 2 - n if det == 1 else floor + 0.3 * random.gauss(0, sigma)
            mw = 10 ** (noise / 10.0)
            for fc, level in self.carriers:
                d = abs(f - fc)
                d = max(0.0, d - half) if det == 0 else d + half if det == 1 else d
                drop = 3.0 * (d / (rbw / 2.0)) ** 2
                if drop < 150:
                    mw += 10 ** ((level - drop) / 10.0)
            values.append(str(max(-150, min(30, int(round(10 * math.log10(mw) + s["offset"]))))))
        time.sleep(0.05)
        return "DATA %d %d %d %s" % (s["start"], s["step"], count, ",".join(values))

    def upgrade(self, name, out):
        path = self.drive + "FIRMWARE/" + os.path.basename(name)
        if not os.path.isfile(path):
            out("ERR no such file\r\n" + PROMPT)
            return
        out("==|\r\n")
        for i in range(20):
            time.sleep(0.2)
            out(".\r\n")
        stem = os.path.basename(name)[:-3] if name.endswith(".fw") else os.path.basename(name)
        self.version = stem[stem.rfind("_v") + 2:] if "_v" in stem else stem
        log("firmware %s: version %s" % (path, self.version))
        out("DONE\r\n" + PROMPT)


class Lines:
    """Splits a byte stream into lines at "\\r", "\\n" or "\\r\\n"."""

    def __init__(self):
        self.buf = bytearray()
        self.cr = False

    def feed(self, data):
        lines = []
        for b in data:
            if b == 10 and self.cr:
                self.cr = False
                continue
            self.cr = b == 13
            if b in (10, 13):
                lines.append(self.buf.decode("ascii", "replace"))
                self.buf = bytearray()
            elif b != 0:
                self.buf.append(b)
        return lines


class Telnet:
    """Drops telnet option bytes (IAC ...) from what the client sends."""

    def __init__(self):
        self.state = 0

    def strip(self, data):
        out = bytearray()
        for b in data:
            if self.state == 0:
                if b == 255:
                    self.state = 1
                else:
                    out.append(b)
            elif self.state == 1:
                self.state = 2 if 251 <= b <= 254 else 3 if b == 250 else 0
            elif self.state == 2:
                self.state = 0
            elif self.state == 3:
                self.state = 4 if b == 255 else 3
            else:
                self.state = 0 if b == 240 else 3
        return bytes(out)


def serve_tcp(dev, conn, mode):
    a = dev.a
    out = lambda text: conn.sendall(text.encode("ascii"))
    lines, telnet = Lines(), Telnet()
    state = "device" if mode == "mikrotik" else "shell" if a.autologin else "login"
    user, asked = a.user, False
    try:
        if mode == "olimex":
            # IAC DO TERMINAL-TYPE, IAC WILL ECHO, IAC WILL SUPPRESS-GO-AHEAD, then the banner
            conn.sendall(bytes([255, 253, 24, 255, 251, 1, 255, 251, 3]) +
                         ("\r\nDebian GNU/Linux 11\r\n\r\n" + ("%s@%s:~$ " % (user, HOST) if a.autologin else
                                                                  "%s login: " % HOST)).encode("ascii"))
        while True:
            data = conn.recv(4096)
            if not data:
                break
            if mode == "olimex":
                if not asked and bytes([255, 251, 24]) in data:
                    asked = True
                    conn.sendall(bytes([255, 250, 24, 1, 255, 240]))
                data = telnet.strip(data)
            for line in lines.feed(data):
                if state == "device":
                    dev.handle(line, out)
                elif state == "login":
                    out(line + "\r\n")
                    if line.strip():
                        user, state = line.strip(), "password"
                        out("Password: ")
                    else:
                        out("%s login: " % HOST)
                elif state == "password":
                    out("\r\n")
                    if user == a.user and line == a.password:
                        state = "shell"
                        out("Last login: %s\r\n%s@%s:~$ " % (time.ctime(), user, HOST))
                    else:
                        time.sleep(1)
                        state = "login"
                        out("\r\nLogin incorrect\r\n%s login: " % HOST)
                else:
                    out(line + "\r\n")
                    cmd = " ".join(line.split())
                    if cmd in ("exit", "logout"):
                        return
                    if cmd.startswith("minicom ") and a.no_minicom:
                        out("-sh: minicom: not found\r\n")
                    elif cmd == MINICOM_CMD:
                        with dev.lock:
                            busy, dev.minicom_busy = dev.minicom_busy, True
                        if not busy:
                            state = "device"
                            out("\x1b[H\x1b[2J\r\nWelcome to minicom 2.8\r\n\r\nOPTIONS: I18n\r\n"
                                "Port /dev/ttyACM0, %s\r\n\r\nPress CTRL-A Z for help on special keys\r\n\r\n"
                                % time.strftime("%H:%M:%S"))
                            continue
                        out("Device /dev/ttyACM0 is locked.\r\n")
                    elif cmd.startswith("minicom "):
                        port = [w[2:] for w in cmd.split() if w.startswith("-D")] or ["/dev/modem"]
                        out("minicom: cannot open %s: No such file or directory\r\n" % port[0])
                    elif cmd and not cmd.startswith("export "):
                        out("-sh: %s: not found\r\n" % cmd.split()[0])
                    out("%s@%s:~$ " % (user, HOST))
    except OSError as e:
        log("connection: %s" % e)
    finally:
        if state == "device" and mode == "olimex":
            dev.minicom_busy = False
        conn.close()


def listen_tcp(dev, port, mode):
    srv = socket.socket(socket.AF_INET, socket.SOCK_STREAM)
    srv.setsockopt(socket.SOL_SOCKET, socket.SO_REUSEADDR, 1)
    srv.bind(("127.0.0.1", port))
    srv.listen(5)

    def loop():
        while True:
            conn, peer = srv.accept()
            log("connection from %s:%d" % peer)
            threading.Thread(target=serve_tcp, args=(dev, conn, mode), daemon=True).start()

    threading.Thread(target=loop, daemon=True).start()
    return srv.getsockname()[1]


def open_pty(dev, n):
    link = "/dev/ttyUSB%d" % n
    if os.path.lexists(link):
        if not os.path.islink(link):
            sys.exit("%s exists and is not a link; choose another --pty number" % link)
        os.remove(link)
    master, slave = pty.openpty()
    tty.setraw(slave)  # no echo, no line editing: the stand-in would read its own replies otherwise
    try:
        os.symlink(os.ttyname(slave), link)
    except OSError as e:
        sys.exit("cannot link %s: %s (needs write access to /dev)" % (link, e))
    atexit.register(lambda: os.path.islink(link) and os.remove(link))

    def out(text):
        data = text.encode("ascii")
        while data:
            data = data[os.write(master, data):]

    def loop():
        lines = Lines()
        while True:
            try:
                data = os.read(master, 4096)
            except OSError:  # no client has the port open
                time.sleep(0.1)
                continue
            for line in lines.feed(data):
                dev.handle(line, out)

    threading.Thread(target=loop, daemon=True).start()
    log("serial line on %s -> %s" % (link, os.ttyname(slave)))
    return slave  # kept open, so the line stays up while the client closes and reopens it


def carrier(text):
    f, level = text.split(":")
    return int(f), float(level)


def main():
    global VERBOSE
    p = argparse.ArgumentParser(description=__doc__, formatter_class=argparse.RawDescriptionHelpFormatter)
    p.add_argument("--tcp", type=int, metavar="PORT", help="listen on 127.0.0.1:PORT (0 = any free port)")
    p.add_argument("--mode", choices=("mikrotik", "olimex"), default="mikrotik", help="TCP server type (default mikrotik)")
    p.add_argument("--print-port", action="store_true", help="print the TCP port on stdout once everything listens")
    p.add_argument("--pty", type=int, metavar="N", help="serial line on a pty linked as /dev/ttyUSB<N>")
    p.add_argument("--user", default="admin", help="olimex login user (default admin)")
    p.add_argument("--password", default="admin", help="olimex login password (default admin)")
    p.add_argument("--autologin", action="store_true", help="olimex: the shell prompt at once, no login")
    p.add_argument("--no-minicom", action="store_true", help="olimex: the shell has no minicom")
    p.add_argument("--drive", default=os.path.join(tempfile.gettempdir(), "sa_device_drive"),
                   help="device storage folder with CURVES/ and FIRMWARE/ (created; default %(default)s)")
    p.add_argument("--family", default="V1", choices=("V1", "Eband", "Sub3", "V2"), help="default V1")
    p.add_argument("--product", default="SC-6-12", help="product code (default %(default)s)")
    p.add_argument("--serial", default="J0S10000001", help="serial number (default %(default)s)")
    p.add_argument("--version", default="1.0.0", help="firmware version (default %(default)s)")
    p.add_argument("--min", type=int, default=6000000, help="min frequency kHz (default %(default)s)")
    p.add_argument("--max", type=int, default=12000000, help="max frequency kHz (default %(default)s)")
    p.add_argument("--noise", type=float, default=-90, help="noise floor dBm at RBW 100 kHz (default %(default)s)")
    p.add_argument("--carrier", type=carrier, action="append", metavar="KHZ:DBM",
                   help="a carrier, repeatable (default: -40 dBm at 30%% and -60 dBm at 70%% of the range)")
    p.add_argument("--seed", type=int, help="random seed for the noise")
    p.add_argument("-v", "--verbose", action="store_true", help="log commands on stderr")
    a = p.parse_args()
    if a.tcp is None and a.pty is None:
        p.error("give --tcp PORT and/or --pty N")
    VERBOSE = a.verbose
    random.seed(a.seed)
    signal.signal(signal.SIGTERM, lambda *x: sys.exit(0))
    signal.signal(signal.SIGINT, lambda *x: sys.exit(0))
    dev = Device(a)
    slave = open_pty(dev, a.pty) if a.pty is not None else None
    if a.tcp is not None:
        port = listen_tcp(dev, a.tcp, a.mode)
        log("%s on 127.0.0.1:%d" % (a.mode, port))
        if a.print_port:
            print(port, flush=True)
    while True:
        time.sleep(1)


if __name__ == "__main__":
    main()
