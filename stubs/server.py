#!/usr/bin/env python3
"""STAND-IN for the download server of the installation assistant (the real one can't be had here).

Builds in a temporary folder what the assistant downloads and serves it on 127.0.0.1 only:
the setup information XML (named by the app's `info` setting), a setup zip holding the setup.exe
stand-in (stubs/SetupStandIn, built by `dotnet build`) with the real byte count in `bytes`,
language packs, RTF licence and privacy texts, and advertisement PNGs.

    python3 stubs/server.py PORT [--reboot] [--message TYPE TEXT] [--info-xml ok|invalid|missing]

--reboot makes the setup exit with 100 (reboot required) instead of 1; --message adds a server
message (TYPE "stop" ends the wizard); --info-xml serves a broken or no information XML.
"""
import argparse
import functools
import http.server
import os
import struct
import sys
import tempfile
import zipfile
import zlib

HERE = os.path.dirname(os.path.abspath(__file__))
SETUP_EXE = os.path.join(HERE, 'SetupStandIn', 'bin', 'Debug', 'net48', 'setup.exe')
LANGUAGES = ('eng', 'deu', 'fra')


def png(width, height, rgb):
    # RGBA (colour type 6): Mono's forms draw 24-bit images beside a ProgressBar as nothing.
    raw = b''.join(b'\x00' + bytes(rgb + (255,)) * width for _ in range(height))

    def chunk(kind, data):
        return struct.pack('>I', len(data)) + kind + data + struct.pack('>I', zlib.crc32(kind + data) & 0xffffffff)

    return (b'\x89PNG\r\n\x1a\n' + chunk(b'IHDR', struct.pack('>IIBBBBB', width, height, 8, 6, 0, 0, 0))
            + chunk(b'IDAT', zlib.compress(raw, 9)) + chunk(b'IEND', b''))


def rtf(title, text):
    return '{\\rtf1\\ansi\\deff0{\\fonttbl{\\f0 Arial;}}\\f0\\fs20{\\b %s}\\par\\par %s\\par}' % (title, text)


def build(folder, args, base):
    with open(os.path.join(folder, 'setup.zip'), 'wb') as f:
        with zipfile.ZipFile(f, 'w', zipfile.ZIP_DEFLATED) as z:
            z.write(args.setup, 'setup.exe')
            z.writestr('setup.ini', 'exitcode=%d\n' % (100 if args.reboot else 1))
            z.writestr('System32/', '')
            z.writestr('System64/', '')
    size = os.path.getsize(os.path.join(folder, 'setup.zip'))

    for lang in LANGUAGES:
        with open(os.path.join(folder, 'langpack_%s.lp' % lang), 'w') as f:
            f.write('language pack %s\n' % lang)
        with open(os.path.join(folder, 'eula_%s.rtf' % lang), 'w') as f:
            f.write(rtf('Licence agreement (%s)' % lang, 'Served by the download server.'))
        with open(os.path.join(folder, 'ps_%s.rtf' % lang), 'w') as f:
            f.write(rtf('Privacy statement (%s)' % lang, 'No personal data is collected.'))
    for name, rgb in (('ad1.png', (30, 90, 160)), ('ad2.png', (40, 140, 60))):
        with open(os.path.join(folder, name), 'wb') as f:
            f.write(png(600, 330, rgb))

    lines = ['<?xml version="1.0" encoding="utf-8"?>', '<setupinfo>', '  <setupfiles>']
    for arch in ('32', '64'):
        lines.append('    <setupfile arch="%s" value="%s/setup.zip" bytes="%d" />' % (arch, base, size))
    lines += ['  </setupfiles>', '  <languagepacks>']
    lines += ['    <languagepack language="%s" value="%s/langpack_%s.lp" />' % (l, base, l) for l in LANGUAGES]
    lines += ['  </languagepacks>', '  <advertisements>',
              '    <image value="%s/ad1.png">' % base]
    lines += ['      <text language="%s" value="Work faster (%s)" locationX="-1" locationY="-2" fontSize="24" color="#FFFFFF" />'
              % (l, l) for l in LANGUAGES]
    lines += ['    </image>', '    <image value="%s/ad2.png" language="eng">' % base,
              '      <text language="eng" value="Share documents" locationX="10" locationY="-3" fontSize="20" color="#FFFF00" />',
              '    </image>', '  </advertisements>', '  <agreements>', '    <eulas>']
    lines += ['      <eula language="%s" value="%s/eula_%s.rtf" />' % (l, base, l) for l in LANGUAGES]
    lines += ['    </eulas>', '    <privacy_statements>']
    lines += ['      <privacy_statement language="%s" value="%s/ps_%s.rtf" />' % (l, base, l) for l in LANGUAGES]
    lines += ['    </privacy_statements>', '  </agreements>', '  <messages>']
    if args.message:
        lines.append('    <message type="%s" text="%s" />' % tuple(args.message))
    lines += ['  </messages>', '</setupinfo>']
    xml = '\n'.join(lines) + '\n'
    if args.info_xml == 'invalid':
        xml = xml[:len(xml) // 2]
    if args.info_xml != 'missing':
        with open(os.path.join(folder, args.info), 'w') as f:
            f.write(xml)


def main():
    parser = argparse.ArgumentParser()
    parser.add_argument('port', type=int)
    parser.add_argument('--reboot', action='store_true')
    parser.add_argument('--message', nargs=2, metavar=('TYPE', 'TEXT'))
    parser.add_argument('--info-xml', choices=('ok', 'invalid', 'missing'), default='ok')
    parser.add_argument('--info', default='setupinfo.xml')
    parser.add_argument('--setup', default=SETUP_EXE)
    args = parser.parse_args()

    folder = tempfile.mkdtemp(prefix='download-server-')
    build(folder, args, 'http://127.0.0.1:%d' % args.port)

    class Handler(http.server.SimpleHTTPRequestHandler):
        def log_message(self, *a):
            pass

    server = http.server.ThreadingHTTPServer(('127.0.0.1', args.port), functools.partial(Handler, directory=folder))
    print('serving %s on 127.0.0.1:%d' % (folder, args.port), flush=True)
    server.serve_forever()


if __name__ == '__main__':
    sys.exit(main())
