/*
 * Translates chat text through one of several web translation services for the main form.
 * AddTransItem calls Translate, which first reads the API-key and region controls on the UI thread
 * via Invoke. It then runs TranslateAsync on the thread pool and blocks on its result.
 * TranslateAsync builds one request per engine number and parses the JSON reply through Request,
 * which sends it with netclient. Any failure becomes (null, null), with the reason written to
 * StatusText; AddTransItem then only sets waitTrans instead of adding an item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using TwiChaDash.Properties;

namespace TwiChaDash
{
    public partial class JoinerMain : Form
    {
        /// <summary>
        /// 選択中のエンジンで翻訳して AddItem へ (ItemID 2: InputText2, 1: InputText1, 0: チャットログ)
        /// </summary>
        private void AddTransItem(string SourceName, string Text, int ItemID, string from, string to)
        {
            var (trans, lang) = Translate(Settings.Default.cb_SelectEngine, Text, from, to);
            if (trans == null)
            {
                // 失敗しても送信待ちを解く
                waitTrans.Set();
                return;
            }
            AddItem(SourceName, trans, Text, ItemID, SourceName, lang);
        }

        /// <summary>
        /// 翻訳して (翻訳文, 検出した言語) を返す。失敗したら理由を StatusText に出して (null, null)
        /// </summary>
        private (string, string) Translate(int engine, string text, string from, string to)
        {
            try
            {
                // API キーなどの欄は UI スレッドで読んでおく
                var keys = (Dictionary<Control, string>)Invoke(new Func<Dictionary<Control, string>>(() => new Control[] { ChangeAPIKey_Google, ChangeAPIKey_MS, SelectAzureRegion, ChangeAPIKey_DeepL, ChangeAPIInst_Watson, ChangeAPIKey_Watson }.ToDictionary(c => c, c => c.Text)));
                // Task.Run gives the awaits in TranslateAsync no UI synchronization context to
                // return to. Blocking on Result therefore does not wait on the UI thread, even
                // when Translate itself runs there.
                return Task.Run(() => TranslateAsync(engine, text, from, to, keys)).Result;
            }
            catch (Exception ex)
            {
                // Result wraps failures in an AggregateException, so the inner exception carries
                // the useful message; otherwise ex itself is used.
                var reason = (ex.InnerException ?? ex).Message;
                // BeginInvoke queues the status update without waiting for the UI thread before
                // returning.
                BeginInvoke(new Action(() => { StatusText.Text = "翻訳できません: " + reason; }));
                return (null, null);
            }
        }

        private async Task<(string, string)> TranslateAsync(int engine, string text, string from, string to, Dictionary<Control, string> keys)
        {
            // from counts as known only when it is non-empty and not "*". Otherwise each engine
            // must detect the language: the keyless Google path sends sl=auto, and the others
            // leave the source field out.
            bool known = !string.IsNullOrEmpty(from) && from != "*";
            JToken res;
            switch (engine)
            {
                case 0: // Google (キー不要)
                    res = await Request(HttpMethod.Get, $"{Settings.Default.GoogleTransUri}translate_a/single?client=gtx&sl={(known ? from : "auto")}&tl={to}&dt=t&q={Uri.EscapeDataString(text)}", null);
                    // Element 0 of the reply holds one entry per sentence with the translated
                    // piece first, so joining them rebuilds the text; element 2 is the detected
                    // source language. For example, [[["Hello ",..],["friend",..]],null,"en"]
                    // gives ("Hello friend", "en").
                    return (string.Concat(res[0].Select(t => (string)t[0])), (string)res[2]);

                case 1: // Google Cloud
                    var google = new Dictionary<string, string> { ["key"] = keys[ChangeAPIKey_Google], ["q"] = text, ["target"] = to, ["format"] = "text" };
                    if (known)
                    {
                        google["source"] = from;
                    }
                    res = (await Request(HttpMethod.Post, Settings.Default.GoogleApiTransUri + "language/translate/v2", new FormUrlEncodedContent(google)))["data"]["translations"][0];
                    // When detectedSourceLanguage is absent, the string cast gives null and the
                    // caller's from is returned instead.
                    return ((string)res["translatedText"], (string)res["detectedSourceLanguage"] ?? from);

                case 2: // Microsoft
                    // The body is a JSON array with one {Text} object, and the reply holds one
                    // element per input, hence the [0] after the request.
                    var body = new StringContent(new JArray(new JObject { ["Text"] = text }).ToString(), Encoding.UTF8, "application/json");
                    res = (await Request(HttpMethod.Post, $"{Settings.Default.MsTransUri}translate?api-version=3.0&to={to}" + (known ? "&from=" + from : ""), body, req =>
                    {
                        // These headers are set through the callback, so they apply to this
                        // request only and not to netclient's defaults.
                        req.Headers.Add("Ocp-Apim-Subscription-Key", keys[ChangeAPIKey_MS]);
                        req.Headers.Add("Ocp-Apim-Subscription-Region", keys[SelectAzureRegion]);
                    }))[0];
                    // ?[] lets a reply without detectedLanguage fall through to from instead of
                    // throwing.
                    return ((string)res["translations"][0]["text"], (string)res["detectedLanguage"]?["language"] ?? from);

                case 3: // DeepL
                    var deepl = new Dictionary<string, string> { ["auth_key"] = keys[ChangeAPIKey_DeepL], ["text"] = text, ["target_lang"] = to };
                    if (known)
                    {
                        deepl["source_lang"] = from;
                    }
                    res = (await Request(HttpMethod.Post, Settings.Default.DeepLUri + "v2/translate", new FormUrlEncodedContent(deepl)))["translations"][0];
                    return ((string)res["text"], (string)res["detected_source_language"] ?? from);

                case 4: // IBM Watson
                    var watson = new JObject { ["text"] = new JArray(text), ["target"] = to };
                    if (known)
                    {
                        watson["source"] = from;
                    }
                    res = await Request(HttpMethod.Post, keys[ChangeAPIInst_Watson].TrimEnd('/') + "/v3/translate?version=2018-05-01", new StringContent(watson.ToString(), Encoding.UTF8, "application/json"), req =>
                    {
                        // Basic authentication sends base64 of "apikey:" plus the key, that is,
                        // user name apikey and the key as password.
                        req.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.ASCII.GetBytes("apikey:" + keys[ChangeAPIKey_Watson])));
                    });
                    return ((string)res["translations"][0]["translation"], (string)res["detected_language"] ?? from);

                default: // 翻訳しない
                    // Any other engine number returns the text unchanged with from as its
                    // language, so this path cannot fail.
                    return (text, from);
            }
        }

        private async Task<JToken> Request(HttpMethod method, string uri, HttpContent content, Action<HttpRequestMessage> headers = null)
        {
            using (var req = new HttpRequestMessage(method, uri) { Content = content })
            {
                // The optional callback adds per-request headers before the request is sent.
                headers?.Invoke(req);
                using (var res = await netclient.SendAsync(req).ConfigureAwait(false))
                {
                    // A non-success status throws an HttpRequestException. Result wraps it, and
                    // Translate turns it into the StatusText message.
                    res.EnsureSuccessStatusCode();
                    return JToken.Parse(await res.Content.ReadAsStringAsync().ConfigureAwait(false));
                }
            }
        }
    }
}
