/*
 * Tests the form's built-in HTTP server on a real local port. Each test instance resets the form,
 * turns on DebugTestMode, sets port 18181 and enables the interface; Dispose turns the interface
 * off again. The tests check the served page, the refusal of post2 without the page's token, the
 * translated text placed in InputText2, the JSON log from get, and moving the listener when the
 * port changes.
 */
using System;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Xunit;

namespace TwiChaDash.Tests
{
    [Collection("form")]
    public class HttpInterfaceTests : IDisposable
    {
        private readonly FormFixture f;
        private readonly HttpClient http = new HttpClient();

        public HttpInterfaceTests(FormFixture f)
        {
            this.f = f;
            f.Reset();
            f.Ui(() =>
            {
                f.C<CheckBox>("DebugTestMode").Checked = true;
                f.C<NumericUpDown>("HttpInterfacePort").Value = 18181;
                f.C<CheckBox>("HttpInterface").Checked = true;
            });
        }

        public void Dispose() => f.Ui(() => f.C<CheckBox>("HttpInterface").Checked = false);

        private string Get(int port, string path) => http.GetStringAsync($"http://127.0.0.1:{port}/{path}").Result;

        [Fact]
        public void Interface_TranslatesListsTheLogAndAnswersThePage()
        {
            var page = Get(18181, "");
            Assert.Contains("post2", page);
            // ページの合言葉のない投稿 (ほかのページからの GET) は受けない
            Assert.NotEqual("ok", Get(18181, "post2?text=" + Uri.EscapeDataString("おはよう")));
            // Reads the token that the served page embeds in its fetch URL.
            var token = Regex.Match(page, "token=(\\w+)").Groups[1].Value;
            Assert.Equal("ok", Get(18181, $"post2?token={token}&text=" + Uri.EscapeDataString("こんにちは友達")));
            Assert.Equal("hello friend", f.Ui(() => f.C<TextBox>("InputText2").Text));

            f.ShowLog();
            f.Form.Procedure_ComeMessage("good game", "viewer", false);
            var item = JArray.Parse(Get(18181, "get"))[0];
            Assert.Equal("viewer", (string)item["ID"]);
            Assert.Contains("良いゲーム", (string)item["Text"]);
        }

        [Fact]
        public void Interface_MovesWithThePortAndOutlivesAnUnknownPath()
        {
            f.Ui(() => f.C<NumericUpDown>("HttpInterfacePort").Value = 18182);
            // After the port change nothing answers on 18181, so GetStringAsync throws.
            Assert.ThrowsAny<Exception>(() => Get(18181, "get"));
            Assert.Equal("", Get(18182, "nothing"));
            Assert.Equal("[]", Get(18182, "get"));
        }
    }
}
