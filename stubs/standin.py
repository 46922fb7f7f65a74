#!/usr/bin/env python3
"""Stand-ins for the outside services TwiChaDash talks to, on 127.0.0.1, standard library only.

One HTTP server (port 18900, or --port) answers:
  translation   Google (translate_a/single), Google Cloud (language/translate/v2),
                Microsoft (translate), DeepL (v2/translate), IBM Watson (v3/translate).
                It tells the language from the characters (kana or kanji: ja, Hangul: ko,
                else en) and translates words between English and Japanese with a small
                table; other words pass through. A request with an empty key is refused.
  YouTube       Data API v3 under /youtube/v3/: search, liveBroadcasts, videos,
                liveChat/messages (GET with pageToken, POST). Each key may spend
                --quota requests; after that: 403 quotaExceeded.
  Mixer         /api/v1/users/search and the chat protocol of stubs/MixerLib.cs.
  viewer side   POST /youtube/say?chat=ID&user=NAME&text=TEXT   a viewer speaks in a chat
                GET  /youtube/posts?chat=ID                     what the program posted
                POST /mixer/say?channel=ID&user=NAME&text=TEXT
                GET  /mixer/posts?channel=ID
                GET  /boyomi/heard                              what was sent to be read aloud
Boyomi-chan (read aloud) stands in on TCP 50001 (its binary command) and HTTP 50080
(GET /talk?text=...&voice=...): each voice and text received is printed and kept.
"""
import argparse
import base64
import gzip
import json
import re
import socketserver
import struct
import sys
import threading
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlparse

WORDS = {
    "hello": "こんにちは", "hi": "やあ", "thank you": "ありがとう", "thanks": "ありがとう",
    "good morning": "おはよう", "good night": "おやすみ", "good": "良い", "see you": "またね",
    "bye": "さようなら", "welcome": "ようこそ", "yes": "はい", "no": "いいえ", "sorry": "ごめんなさい",
    "please": "お願いします", "game": "ゲーム", "stream": "配信", "fun": "楽しい", "cute": "かわいい",
    "cool": "かっこいい", "nice": "いいね", "great": "すごい", "love": "大好き", "cat": "猫",
    "dog": "犬", "music": "音楽", "today": "今日", "tomorrow": "明日", "i": "私", "you": "あなた",
    "friend": "友達", "play": "遊ぶ", "win": "勝ち", "lose": "負け", "funny": "面白い",
    "where": "どこ", "from": "から", "japan": "日本", "english": "英語", "japanese": "日本語",
    "name": "名前", "what": "何", "is": "は", "am": "です",
}
TO_EN = {}
for en, ja in WORDS.items():
    TO_EN.setdefault(ja, en)

lock = threading.Lock()
youtube_chats = {}   # chat id -> [(user, text)]
youtube_posts = {}   # chat id -> [text]
mixer_users = {}     # name -> id
mixer_chats = {}     # channel id -> [(user, text)]
mixer_posts = {}     # channel id -> [text]
heard = []           # (voice, text) sent to Boyomi-chan
spent = {}           # YouTube key -> requests


def detect(text):
    if re.search(r"[\u3040-\u30ff\u4e00-\u9fff]", text):
        return "ja"
    if re.search(r"[\uac00-\ud7af]", text):
        return "ko"
    return "en"


def translate(text, source, target):
    source = (source or detect(text)).lower().split("-")[0]
    target = target.lower().split("-")[0]
    if source == target or {source, target} != {"en", "ja"}:
        return text
    if target == "ja":
        words = re.findall(r"[A-Za-z']+|[^A-Za-z'\s]+", text)
        out, i = [], 0
        while i < len(words):
            pair = " ".join(words[i:i + 2]).lower()
            if i + 1 < len(words) and pair in WORDS:
                out.append(WORDS[pair])
                i += 2
                continue
            out.append(WORDS.get(words[i].lower(), words[i]))
            i += 1
        return re.sub(r" (?=[.,!?])|(?<=[^\x00-\x7f]) (?=[^\x00-\x7f])", "", " ".join(out))
    out, i = [], 0
    while i < len(text):
        for size in range(min(6, len(text) - i), 0, -1):
            if text[i:i + size] in TO_EN:
                out.append(TO_EN[text[i:i + size]])
                i += size
                break
        else:
            out.append(text[i])
            i += 1
    return re.sub(r" +", " ", " ".join(w if w.strip() else "" for w in out)).strip()


def sentences(text):
    return [s for s in re.split(r"(?<=[.!?。！？])\s*", text) if s]


class Handler(BaseHTTPRequestHandler):
    quota = 1000
    polling = 500

    def log_message(self, *args):
        pass

    def answer(self, code, body):
        data = json.dumps(body, ensure_ascii=False).encode()
        self.send_response(code)
        self.send_header("Content-Type", "application/json; charset=utf-8")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def refuse(self, code, message, reason="forbidden"):
        self.answer(code, {"error": {"code": code, "message": message, "errors": [{"reason": reason, "message": message}]}})

    def read(self):
        self.url = urlparse(self.path)
        self.query = {k: v[-1] for k, v in parse_qs(self.url.query).items()}
        length = int(self.headers.get("Content-Length") or 0)
        raw = self.rfile.read(length) if length else b""
        if self.headers.get("Content-Encoding") == "gzip":
            raw = gzip.decompress(raw)
        self.body = raw.decode("utf-8")
        if "application/x-www-form-urlencoded" in (self.headers.get("Content-Type") or ""):
            self.query.update({k: v[-1] for k, v in parse_qs(self.body).items()})

    def do_GET(self):
        self.read()
        self.route()

    def do_POST(self):
        self.read()
        self.route()

    def route(self):
        path, q = self.url.path, self.query
        if path == "/translate_a/single":
            text = q.get("q", "")
            source = None if q.get("sl", "auto") == "auto" else q["sl"]
            found = source or detect(text)
            return self.answer(200, [[[translate(s, found, q["tl"]), s, None, None, 1] for s in sentences(text)], None, found])
        if path == "/language/translate/v2":
            if not q.get("key"):
                return self.refuse(403, "The request is missing a valid API key.")
            item = {"translatedText": translate(q["q"], q.get("source"), q["target"])}
            if not q.get("source"):
                item["detectedSourceLanguage"] = detect(q["q"])
            return self.answer(200, {"data": {"translations": [item]}})
        if path == "/translate":
            if not self.headers.get("Ocp-Apim-Subscription-Key"):
                return self.refuse(401, "Access denied due to missing subscription key.")
            result = []
            for item in json.loads(self.body):
                one = {"translations": [{"text": translate(item["Text"], q.get("from"), q["to"]), "to": q["to"]}]}
                if not q.get("from"):
                    one["detectedLanguage"] = {"language": detect(item["Text"]), "score": 1.0}
                result.append(one)
            return self.answer(200, result)
        if path == "/v2/translate":
            if not q.get("auth_key"):
                return self.refuse(403, "Wrong or missing auth_key.")
            found = q.get("source_lang") or detect(q["text"]).upper()
            return self.answer(200, {"translations": [{"detected_source_language": found, "text": translate(q["text"], found, q["target_lang"])}]})
        if path == "/v3/translate":
            auth = self.headers.get("Authorization", "")
            if not auth.startswith("Basic ") or base64.b64decode(auth[6:]).decode() in ("apikey:", ""):
                return self.refuse(401, "Unauthorized")
            req = json.loads(self.body)
            result = {"translations": [{"translation": translate(t, req.get("source"), req["target"])} for t in req["text"]]}
            if not req.get("source"):
                result["detected_language"] = detect(req["text"][0])
            return self.answer(200, result)
        if path.startswith("/youtube/v3/"):
            return self.youtube(path[len("/youtube/v3/"):], q)
        if path == "/youtube/say":
            with lock:
                youtube_chats.setdefault(q["chat"], []).append((q["user"], q["text"]))
            return self.answer(200, {"ok": True})
        if path == "/youtube/posts":
            return self.answer(200, youtube_posts.get(q["chat"], []))
        if path == "/api/v1/users/search":
            with lock:
                uid = mixer_users.setdefault(q["query"].lower(), 1000 + len(mixer_users))
            return self.answer(200, [{"id": uid, "username": q["query"]}])
        m = re.match(r"^/chat/(\d+)/(auth|messages)$", path)
        if m:
            if self.headers.get("Authorization", "").strip() in ("", "Bearer"):
                return self.refuse(401, "A token is required to join the chat.")
            channel = m.group(1)
            if m.group(2) == "auth":
                return self.answer(200, {"authenticated": True})
            if self.command == "POST":
                with lock:
                    mixer_posts.setdefault(channel, []).append(json.loads(self.body)["message"])
                return self.answer(200, {"ok": True})
            items = mixer_chats.get(channel, [])[int(q.get("since", 0)):]
            return self.answer(200, [{"user_name": u, "message": t} for u, t in items])
        if path in ("/mixer/say", "/mixer/posts"):
            channel = q["channel"] if q["channel"].isdigit() else str(mixer_users.setdefault(q["channel"].lower(), 1000 + len(mixer_users)))
            if path == "/mixer/posts":
                return self.answer(200, mixer_posts.get(channel, []))
            with lock:
                mixer_chats.setdefault(channel, []).append((q["user"], q["text"]))
            return self.answer(200, {"ok": True})
        if path == "/boyomi/heard":
            return self.answer(200, [{"voice": v, "text": t} for v, t in heard])
        self.refuse(404, "Not Found", "notFound")

    def youtube(self, method, q):
        key = q.get("key", "")
        if not key:
            return self.refuse(403, "The request is missing a valid API key.")
        with lock:
            spent[key] = spent.get(key, 0) + 1
            if spent[key] > self.quota:
                return self.refuse(403, "The request cannot be completed because you have exceeded your quota.", "quotaExceeded")
        if method == "search":
            return self.answer(200, {"items": [{"id": {"kind": "youtube#video", "videoId": "live-" + q.get("channelId", "")}}]})
        if method == "liveBroadcasts":
            return self.answer(200, {"items": [{"snippet": {"liveChatId": "chat-" + q["id"]}}]})
        if method == "videos":
            return self.answer(200, {"items": [{"liveStreamingDetails": {"activeLiveChatId": "chat-" + q["id"]}}]})
        if method == "liveChat/messages" and self.command == "POST":
            snippet = json.loads(self.body)["snippet"]
            with lock:
                youtube_posts.setdefault(snippet["liveChatId"], []).append(snippet["textMessageDetails"]["messageText"])
            return self.answer(200, {"snippet": snippet})
        if method == "liveChat/messages":
            items = youtube_chats.get(q["liveChatId"], [])
            start = int(q.get("pageToken") or 0)
            return self.answer(200, {
                "items": [{"snippet": {"type": "textMessageEvent", "displayMessage": t}, "authorDetails": {"displayName": u}} for u, t in items[start:]],
                "nextPageToken": str(len(items)),
                "pollingIntervalMillis": self.polling,
            })
        self.refuse(404, "Not Found", "notFound")


def hear(voice, text):
    with lock:
        heard.append((voice, text))
    print(f"boyomi voice={voice}: {text}", flush=True)


class BoyomiSocket(socketserver.StreamRequestHandler):
    def handle(self):
        head = self.rfile.read(15)
        command, speed, tone, volume, voice, code, length = struct.unpack("<hhhhhbi", head)
        hear(voice, self.rfile.read(length).decode("utf-8"))


class BoyomiHttp(BaseHTTPRequestHandler):
    def log_message(self, *args):
        pass

    def do_GET(self):
        q = {k: v[-1] for k, v in parse_qs(urlparse(self.path).query).items()}
        hear(int(q.get("voice", 0)), q.get("text", ""))
        self.send_response(200)
        self.send_header("Content-Length", "0")
        self.end_headers()


def main():
    parser = argparse.ArgumentParser(description=__doc__, formatter_class=argparse.RawDescriptionHelpFormatter)
    parser.add_argument("--port", type=int, default=18900)
    parser.add_argument("--quota", type=int, default=1000, help="YouTube requests each key may make")
    parser.add_argument("--polling", type=int, default=500, help="YouTube pollingIntervalMillis")
    args = parser.parse_args()
    Handler.quota, Handler.polling = args.quota, args.polling
    socketserver.ThreadingTCPServer.allow_reuse_address = True
    servers = [ThreadingHTTPServer(("127.0.0.1", args.port), Handler),
               socketserver.ThreadingTCPServer(("127.0.0.1", 50001), BoyomiSocket),
               ThreadingHTTPServer(("127.0.0.1", 50080), BoyomiHttp)]
    for server in servers[1:]:
        threading.Thread(target=server.serve_forever, daemon=True).start()
    print(f"stand-ins on 127.0.0.1:{args.port}, Boyomi-chan on 50001 and 50080", flush=True)
    servers[0].serve_forever()


if __name__ == "__main__":
    sys.exit(main())
