#!/usr/bin/env python3
"""Stand-in for the device on the far end of the serial cable.

It answers as station/slave 01 in the protocol it is started with, reading requests on standard
input and writing replies on standard output, so that socat joins it to a pseudo-terminal:

    socat pty,rawer,link=/dev/ttyUSB0 EXEC:"python3 stubs/device.py 1"

  0  text frames: (01rCCC) reads and (01wCCC<value>) writes the value stored for channel CCC;
     both are answered (01aCCC<value>), followed by a BCC when the request carried one, then CR.
  1  Modbus RTU, 2  Modbus ASCII: holding registers 0 to 99, all 0 at the start; functions 03, 06
     and 16; exception 01 for any other function, 02 for an address out of range.

A frame for another station, or with a wrong BCC, CRC or LRC, gets no answer, as on a real line.
"""
import os
import select
import sys

STATION = 1
REGISTERS = 100
channels = {}
registers = [0] * REGISTERS


def bcc(data):
    value = 0
    for b in data:
        value ^= b
    return value


def crc16(data):
    crc = 0xFFFF
    for b in data:
        crc ^= b
        for _ in range(8):
            crc = (crc >> 1) ^ 0xA001 if crc & 1 else crc >> 1
    return crc


def lrc(data):
    return -sum(data) & 0xFF


def text_reply(frame):
    """Protocol 0: frame is the request without its CR."""
    end = frame.rfind(b')')
    if not frame.startswith(b'(') or end < 0:
        return None
    body, check = frame[:end + 1], frame[end + 1:]
    if check and check.upper() != b'%02X' % bcc(body):
        return None
    text = body.decode('ascii', 'replace')
    if len(text) < 8 or text[1:3] != '%02d' % STATION:
        return None
    command, channel, value = text[3], text[4:7], text[7:-1]
    if command == 'w':
        channels[channel] = value
    elif command != 'r':
        return None
    reply = ('(%02da%s%s)' % (STATION, channel, channels.get(channel, '0'))).encode('ascii')
    if check:
        reply += b'%02X' % bcc(reply)
    return reply + b'\r'


def modbus_reply(pdu):
    """Answers one Modbus request (slave address, function, data) with the same layout."""
    function, data = pdu[1], pdu[2:]

    def exception(code):
        return bytes([STATION, function | 0x80, code])

    def word(i):
        return data[i] << 8 | data[i + 1]

    if function == 3 and len(data) == 4:
        start, count = word(0), word(2)
        if count < 1 or start + count > REGISTERS:
            return exception(2)
        values = b''.join(v.to_bytes(2, 'big') for v in registers[start:start + count])
        return bytes([STATION, 3, len(values)]) + values
    if function == 6 and len(data) == 4:
        if word(0) >= REGISTERS:
            return exception(2)
        registers[word(0)] = word(2)
        return pdu
    if function == 16 and len(data) >= 5:
        start, count = word(0), word(2)
        if count < 1 or start + count > REGISTERS or data[4] != 2 * count or len(data) != 5 + 2 * count:
            return exception(2)
        for i in range(count):
            registers[start + i] = word(5 + 2 * i)
        return pdu[:6]
    return exception(1)


def rtu_reply(frame):
    if len(frame) < 4 or frame[0] != STATION or crc16(frame[:-2]) != frame[-2] | frame[-1] << 8:
        return None
    reply = modbus_reply(frame[:-2])
    crc = crc16(reply)
    return reply + bytes([crc & 0xFF, crc >> 8])


def ascii_reply(frame):
    """Modbus ASCII: frame is ':' and the hex digits, without CR LF."""
    try:
        data = bytes.fromhex(frame[1:].decode('ascii'))
    except ValueError:
        return None
    if len(data) < 3 or data[0] != STATION or lrc(data[:-1]) != data[-1]:
        return None
    reply = modbus_reply(data[:-1])
    return b':' + (reply + bytes([lrc(reply)])).hex().upper().encode('ascii') + b'\r\n'


def main():
    protocol = int(sys.argv[1]) if len(sys.argv) > 1 else 0
    buffer = b''
    while True:
        # An RTU frame has no end mark: it ends where the line falls silent.
        ready = select.select([0], [], [], 0.02)[0]
        if ready:
            data = os.read(0, 1024)
            if not data:
                return
            buffer += data
            if protocol == 1:
                continue
        frames = []
        if protocol == 1:
            if buffer:
                frames, buffer = [buffer], b''
        elif protocol == 0:
            *frames, buffer = buffer.split(b'\r')
        else:
            *frames, buffer = buffer.split(b'\r\n')
            frames = [f[f.find(b':'):] for f in frames if b':' in f]
        for frame in frames:
            reply = (text_reply, rtu_reply, ascii_reply)[protocol](frame)
            if reply:
                os.write(1, reply)


if __name__ == '__main__':
    main()
