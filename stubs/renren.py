#!/usr/bin/env python3
"""Stand-in for the Renren site, which can't be had here: a small HTTP server on 127.0.0.1 that the
program reaches as its HTTP proxy (http_proxy=http://127.0.0.1:PORT), so that the site's real
addresses stay in the program. It serves login, album counts and lists, photo pages, shared albums
and images, all computed from the small data set below.  Usage: renren.py PORT"""
import re
import secrets
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlsplit

# email: (password, ID); the two accounts are friends
ACCOUNTS = {'zhang@example.com': ('zhang123', 200001), 'li@example.com': ('li123', 200002)}
# owner: [(album ID, name, photo count)]; the first account has 17 albums, its first with 23 photos
ALBUMS = {
    200001: [(300001, '毕业旅行', 23)] + [(300000 + i, '相册%d' % i, i % 5 + 1) for i in range(2, 18)],
    200002: [(300101, '家乡', 6), (300102, '美食', 3)],
}
# public page ID: its 12 albums
PAGES = {'600001': [(400000 + i, '活动%d' % i, i % 4 + 2) for i in range(1, 13)]}
# shared album: http://share.renren.com/share/OWNER/SHARE-ID -> album ID
SHARES = {(200002, 7001): 300101}

sessions = {}  # session cookie t -> ID


def album(owner, aid):
    for a in ALBUMS.get(owner, []) + PAGES.get(owner, []):
        if a[0] == aid:
            return a
    return None


def page_of(items, n, size):
    return items[n * size:(n + 1) * size]


def number(query, name):
    try:
        return int(query.get(name, ['0'])[0])
    except ValueError:
        return 0


def photo_page(aid, k):
    return '<img id="photo-large" src="http://fmn.rrimg.com/large/p_%d_%d.jpg">' % (aid, k)


def image(name):
    return ('photo ' + name).encode()


class Site(BaseHTTPRequestHandler):
    def send(self, body, status=200, cookies=(), kind='text/html; charset=utf-8'):
        if isinstance(body, str):
            body = ('<html><body>%s</body></html>' % body).encode('utf-8')
        self.send_response(status)
        self.send_header('Content-Type', kind)
        self.send_header('Content-Length', str(len(body)))
        for c in cookies:
            self.send_header('Set-Cookie', c + '; Domain=.renren.com; Path=/')
        self.end_headers()
        self.wfile.write(body)

    def viewer(self):
        for part in self.headers.get('Cookie', '').split(';'):
            name, _, value = part.strip().partition('=')
            if name == 't' and value in sessions:
                return sessions[value]
        return None

    def do_POST(self):
        url = urlsplit(self.path)
        if (url.hostname, url.path) != ('www.renren.com', '/PLogin.do'):
            return self.send('not found', 404)
        form = parse_qs(self.rfile.read(int(self.headers.get('Content-Length', 0))).decode('utf-8'))
        email, pwd = form.get('email', [''])[0], form.get('password', [''])[0]
        account = ACCOUNTS.get(email)
        if account is None or account[0] != pwd:
            return self.send('账号或密码错误')
        token = secrets.token_hex(8)
        sessions[token] = account[1]
        self.send('登陆成功', cookies=('id=%d' % account[1], 't=' + token))

    def do_GET(self):
        url = urlsplit(self.path)
        query = parse_qs(url.query)
        handler = {'photo.renren.com': self.photo, 'page.renren.com': self.public,
                   'share.renren.com': self.share, 'fmn.rrimg.com': self.images}.get(url.hostname)
        body = handler(url.path, query) if handler else None
        if body is None:
            return self.send('not found', 404)
        self.send(body, kind='image/jpeg' if isinstance(body, bytes) else 'text/html; charset=utf-8')

    def photo(self, path, query):
        if path == '/getPhotoAlbumProfile.do':
            albums = PAGES.get(query.get('owner', [''])[0])
            return '{"pageAlbums":{%s}}' % ('"albumTotal":%d' % len(albums) if albums is not None else '')
        # own and friend albums are seen only with the session of a login
        if self.viewer() is None:
            return ''
        if path == '/getalbumprofile.do':
            albums = ALBUMS.get(number(query, 'owner'))
            return '{"albumProfile":{%s}}' % ('"albumCount":%d' % len(albums) if albums is not None else '')
        m = re.fullmatch(r'/photo/(\d+)/!album!list', path)
        if m:
            owner = int(m.group(1))
            return ''.join('<li class="album-item" data-id="%d"><span class="album-name">%s</span>'
                           '<span class="album-count">%d</span><a href="http://photo.renren.com/photo/%d/album-%d">进入相册</a></li>'
                           % (aid, name, count, owner, aid)
                           for aid, name, count in page_of(ALBUMS.get(owner, []), number(query, 'page'), 15))
        m = re.fullmatch(r'/photo/(\d+)/album-(\d+)', path)
        a = m and album(int(m.group(1)), int(m.group(2)))
        if a:
            return ''.join('<a class="photo-link" data-id="%d-%d" href="http://photo.renren.com/photo/%s/photo-%d-%d">'
                           % (a[0], k, m.group(1), a[0], k) for k in page_of(range(1, a[2] + 1), number(query, 'curpage'), 20))
        m = re.fullmatch(r'/photo/(\d+)/photo-(\d+)-(\d+)', path)
        return self.photo_of(m and album(int(m.group(1)), int(m.group(2))), m and int(m.group(3)))

    def photo_of(self, a, k):
        return photo_page(a[0], k) if a and 1 <= k <= a[2] else None

    def public(self, path, query):
        m = re.fullmatch(r'/(\w+)/!hot', path)
        if m:
            return ''.join('<div class="page-album"><a href="/%s/album/%d">%s</a><span class="count">%d</span></div>'
                           % (m.group(1), aid, name, count)
                           for aid, name, count in page_of(PAGES.get(m.group(1), []), number(query, 'page'), 10))
        m = re.fullmatch(r'/(\w+)/album/(\d+)', path)
        a = m and album(m.group(1), int(m.group(2)))
        if a:
            return ''.join('<a class="page-photo" href="/%s/photo/%d-%d">' % (m.group(1), a[0], k)
                           for k in page_of(range(1, a[2] + 1), number(query, 'curpage'), 15))
        m = re.fullmatch(r'/(\w+)/photo/(\d+)-(\d+)', path)
        return self.photo_of(m and album(m.group(1), int(m.group(2))), m and int(m.group(3)))

    def share(self, path, query):
        m = re.fullmatch(r'/share/(\d+)/(\d+)(?:/photo-(\d+))?', path)
        aid = m and SHARES.get((int(m.group(1)), int(m.group(2))))
        if not aid:
            return None
        a = album(int(m.group(1)), aid)
        if m.group(3):
            return self.photo_of(a, int(m.group(3)))
        if 'curpage' not in query:
            return '<h2 class="share-album">%s</h2><span class="share-count">%d</span>' % (a[1], a[2])
        return ''.join('<a class="share-photo" href="http://share.renren.com%s/photo-%d">' % (path, k)
                       for k in page_of(range(1, a[2] + 1), number(query, 'curpage'), 20))

    def images(self, path, query):
        m = re.fullmatch(r'/large/p_(\d+)_(\d+)\.jpg', path)
        owners = list(ALBUMS) + list(PAGES)
        if m and any(self.photo_of(album(o, int(m.group(1))), int(m.group(2))) for o in owners):
            return image(path.rsplit('/', 1)[1])
        return None

    def log_message(self, format, *args):
        pass


if __name__ == '__main__':
    ThreadingHTTPServer(('127.0.0.1', int(sys.argv[1])), Site).serve_forever()
