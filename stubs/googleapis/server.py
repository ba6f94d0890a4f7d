#!/usr/bin/env python3
# Stand-in for Google's servers, which can't be reached here: an HTTP proxy on 127.0.0.1 that
# answers CONNECT only for the Google hosts the library reaches, ends their TLS with a certificate
# signed by its own CA, and serves sign-in (no password), tokens, userinfo and the parts of the
# YouTube Data API v3 that the library calls, with state of its own.
# Usage: server.py PORT CERT KEY DATA_FOLDER
import gzip, json, os, re, secrets, ssl, sys, urllib.parse
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

HOSTS = {'accounts.google.com', 'oauth2.googleapis.com', 'www.googleapis.com', 'youtube.googleapis.com'}
DEFAULT_ACCOUNT = 'user@example.com'
CATEGORIES = [('1', 'Film & Animation', True), ('10', 'Music', True), ('18', 'Short Movies', False),
              ('22', 'People & Blogs', True), ('30', 'Movies', False)]
codes, access_tokens, refresh_tokens, sessions, videos = {}, {}, {}, {}, {}


class Handler(BaseHTTPRequestHandler):
    protocol_version = 'HTTP/1.1'

    def do_CONNECT(self):
        if self.path.rsplit(':', 1)[0] not in HOSTS:
            self.send_error(403, 'not a host of this stand-in')
            return
        self.send_response(200)
        self.end_headers()
        self.wfile.flush()
        Handler(self.server.tls.wrap_socket(self.connection, server_side=True), self.client_address, self.server)
        self.close_connection = True

    def reply(self, nStatus, body=None, headers=()):
        data = json.dumps(body).encode() if body is not None else b''
        self.send_response(nStatus)
        for strName, strValue in headers:
            self.send_header(strName, strValue)
        self.send_header('Content-Type', 'application/json; charset=UTF-8')
        self.send_header('Content-Length', str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def error(self, nStatus, strReason, strMessage):
        self.reply(nStatus, {'error': {'code': nStatus, 'message': strMessage,
                                       'errors': [{'message': strMessage, 'domain': 'global', 'reason': strReason}]}})

    def body(self):
        data = self.rfile.read(int(self.headers.get('Content-Length') or 0))
        return gzip.decompress(data) if self.headers.get('Content-Encoding') == 'gzip' else data

    def account(self):
        strAuth = self.headers.get('Authorization', '')
        return access_tokens.get(strAuth[len('Bearer '):]) if strAuth.startswith('Bearer ') else None

    def issue_token(self, strEMail, strClient, strScope, bRefresh):
        strToken = secrets.token_urlsafe(24)
        access_tokens[strToken] = strEMail
        response = {'access_token': strToken, 'expires_in': 3599, 'token_type': 'Bearer', 'scope': strScope}
        if bRefresh:
            response['refresh_token'] = secrets.token_urlsafe(24)
            refresh_tokens[response['refresh_token']] = (strEMail, strClient, strScope)
        self.reply(200, response)

    def do_GET(self):
        url = urllib.parse.urlsplit(self.path)
        query = dict(urllib.parse.parse_qsl(url.query))
        if url.netloc:
            self.send_error(403, 'plain HTTP is not served')
        elif url.path == '/o/oauth2/v2/auth':
            strRedirect = query.get('redirect_uri')
            if not strRedirect:
                self.send_error(400, 'redirect_uri missing')
            elif not query.get('client_id'):
                self.reply(302, headers=[('Location', strRedirect + '?error=invalid_request')])
            else:
                strCode = secrets.token_urlsafe(24)
                codes[strCode] = (query['client_id'], strRedirect, query.get('login_hint', DEFAULT_ACCOUNT), query.get('scope', ''))
                self.reply(302, headers=[('Location', strRedirect + '?code=' + strCode)])
        elif self.account() is None:
            self.error(401, 'authError', 'Request is missing valid authentication credential.')
        elif url.path == '/oauth2/v3/userinfo':
            self.reply(200, {'sub': str(abs(hash(self.account()))), 'email': self.account(), 'email_verified': True})
        elif url.path == '/youtube/v3/videoCategories':
            self.reply(200, {'kind': 'youtube#videoCategoryListResponse', 'items': [
                {'kind': 'youtube#videoCategory', 'id': strId, 'snippet': {'title': strTitle, 'assignable': bAssignable}}
                for strId, strTitle, bAssignable in CATEGORIES]})
        elif url.path == '/youtube/v3/channels' and query.get('mine') == 'true':
            self.reply(200, {'kind': 'youtube#channelListResponse', 'items': [
                {'kind': 'youtube#channel', 'id': 'UC' + self.account().split('@')[0], 'status': {'isLinked': True}}]})
        else:
            self.error(404, 'notFound', 'Not found: ' + url.path)

    def do_POST(self):
        url = urllib.parse.urlsplit(self.path)
        if url.path == '/token':
            form = dict(urllib.parse.parse_qsl(self.body().decode()))
            strGrant = form.get('grant_type')
            if strGrant == 'authorization_code' and form.get('code') in codes:
                strClient, strRedirect, strEMail, strScope = codes.pop(form['code'])
                if (strClient, strRedirect) == (form.get('client_id'), form.get('redirect_uri')):
                    return self.issue_token(strEMail, strClient, strScope, True)
            elif strGrant == 'refresh_token' and form.get('refresh_token') in refresh_tokens:
                strEMail, strClient, strScope = refresh_tokens[form['refresh_token']]
                if strClient == form.get('client_id'):
                    return self.issue_token(strEMail, strClient, strScope, False)
            self.reply(400, {'error': 'invalid_grant', 'error_description': 'Bad Request'})
        elif self.account() is None:
            self.error(401, 'authError', 'Request is missing valid authentication credential.')
        elif url.path in ('/upload/youtube/v3/videos', '/upload/youtube/v3/captions') and 'uploadType=resumable' in url.query:
            resource = json.loads(self.body() or b'{}')
            if url.path.endswith('captions') and videos.get(resource.get('snippet', {}).get('videoId')) != self.account():
                return self.error(403, 'forbidden', 'The video is not one of this account.')
            strSession = secrets.token_urlsafe(16)
            sessions[strSession] = (self.account(), url.path.rsplit('/', 1)[1], resource, bytearray())
            strLocation = 'https://youtube.googleapis.com%s?uploadType=resumable&upload_id=%s' % (url.path, strSession)
            self.reply(200, headers=[('Location', strLocation)])
        else:
            self.error(404, 'notFound', 'Not found: ' + url.path)

    def do_PUT(self):
        query = dict(urllib.parse.parse_qsl(urllib.parse.urlsplit(self.path).query))
        if query.get('upload_id') not in sessions:
            return self.error(404, 'notFound', 'No such upload session.')
        strEMail, strKind, resource, data = sessions[query['upload_id']]
        match = re.match(r'bytes (?:(\d+)-\d+|\*)/(\d+|\*)', self.headers.get('Content-Range', ''))
        chunk = self.body()
        if match and match.group(1) is not None and int(match.group(1)) == len(data):
            data += chunk
        if not match or match.group(2) == '*' or len(data) < int(match.group(2)):
            return self.reply(308, headers=[('Range', 'bytes=0-%d' % (len(data) - 1))] if data else [])
        del sessions[query['upload_id']]
        if strKind == 'videos':
            resource['id'] = secrets.token_urlsafe(8)[:11]
            videos[resource['id']] = strEMail
            strFile = resource['id']
        else:
            resource['id'] = secrets.token_urlsafe(16)
            strFile = resource['snippet']['videoId'] + '.caption'
        with open(os.path.join(self.server.data, strFile), 'wb') as file:
            file.write(data)
        self.reply(200, resource)


if __name__ == '__main__':
    server = ThreadingHTTPServer(('127.0.0.1', int(sys.argv[1])), Handler)
    server.tls = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
    server.tls.load_cert_chain(sys.argv[2], sys.argv[3])
    server.data = sys.argv[4]
    server.serve_forever()
