// 画面に出す文言
namespace TwiChaDash.Properties
{
    /// <summary>
    /// Each member is an expression-bodied property that returns a fixed Japanese literal. Nothing
    /// is looked up by culture, so the same text appears whatever the UI language.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// Each access builds no new text; the same literal is returned every time.
        /// </summary>
        public static string MSG_DISCONNECT => "切断しました";
        public static string MSG_LoginError => "既にログインしています。先にログアウトしてください。";
        public static string MSG_MIXER_CONNECTED => "Mixer に接続しました";
        public static string MSG_TWITCH_CONNECTED => "Twitch に接続しました";
        public static string MSG_MIXER_ERROR => "Mixer に接続できません";
        public static string MSG_YOUTUBE_ERROR => "YouTube に接続できません";
        public static string MSG_YOUTUBE_QUOTA => "YouTube API の割り当て (quota) を使い切りました";
        public static string MSG_PY_LOADOK => "カスタムアプリを読み込みました";
        public static string MSG_PY_LOADERR => "カスタムアプリを読み込めません";
        public static string MSG_HTTP_ERROR => "HTTP インターフェースを開始できません";
        public static string MSG_ROOMDATA_SAVEERR => "ユーザー一覧を保存できません";
        public static string MSG_ROOMDATA_UPDATEERR => "ユーザー一覧を更新できません";
        public static string MSG_ADD_USERID => "追加するユーザー ID";

        /// <summary>
        /// The page's two buttons use fetch to call /post1 or /post2 with the token and the
        /// URL-encoded box text, ignore the reply and clear the box at once. {token} is literal
        /// text in this string; HttpInterfaceTests expects the served page to carry a
        /// word-character token in its place and reads it with token=(\w+).
        /// </summary>
        public static string HTML_SENDHOME => @"<!DOCTYPE html>
<html><head><meta charset=""utf-8""><title>TwiChaDash</title></head>
<body>
<input id=""text"" size=""60"">
<button onclick=""send('post1')"">そのまま送信</button>
<button onclick=""send('post2')"">翻訳して送信</button>
<script>
function send(path) {
  var box = document.getElementById('text');
  fetch('/' + path + '?token={token}&text=' + encodeURIComponent(box.value));
  box.value = '';
}
</script>
</body></html>";
    }
}
