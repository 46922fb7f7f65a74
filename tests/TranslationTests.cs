using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace TwiChaDash.Tests
{
    [Collection("form")]
    public class TranslationTests
    {
        private readonly FormFixture f;

        public TranslationTests(FormFixture f)
        {
            this.f = f;
            // Reset runs first because every test in the "form" collection drives one shared form,
            // and xUnit never runs tests in one collection in parallel.
            f.Reset();
            f.Ui(() =>
            {
                // Every engine gets a non-empty key so any engine index can be chosen. The refusal
                // test clears only the DeepL key.
                foreach (var name in new[] { "ChangeAPIKey_Google", "ChangeAPIKey_MS", "ChangeAPIKey_DeepL", "ChangeAPIKey_Watson" })
                {
                    f.C<TextBox>(name).Text = "key";
                }
                f.C<TextBox>("ChangeAPIInst_Watson").Text = FormFixture.StandIn;
            });
        }

        private void Engine(int index) => f.Ui(() => f.C<ComboBox>("cb_SelectEngine").SelectedIndex = index);

        [Fact]
        public void GoTranslation_TranslatesInputText1IntoInputText2()
        {
            f.Ui(() => f.C<TextBox>("InputText1").Text = "こんにちは友達");
            f.Click("GoTranslation");
            Assert.Equal("hello friend", f.Ui(() => f.C<TextBox>("InputText2").Text));
        }

        [Theory]
        [InlineData(0)]
        [InlineData(4)]
        public void GoReverseTrans_TranslatesInputText2BackIntoInputText1(int engine)
        {
            Engine(engine);
            f.Ui(() => f.C<TextBox>("InputText2").Text = "thank you");
            f.Click("GoReverseTrans");
            Assert.Equal("ありがとう", f.Ui(() => f.C<TextBox>("InputText1").Text));
        }

        [Theory]
        [InlineData(0, "ja")]
        [InlineData(1, "ja")]
        [InlineData(2, "ja")]
        [InlineData(3, "JA")]
        [InlineData(4, "ja")]
        public void EachEngine_TranslatesChatAndTellsTheLanguage(int engine, string target)
        {
            Engine(engine);
            f.ShowLog();
            f.Call("AddTransItem", "viewer", "Good morning. See you!", 0, "", target);
            var line = f.Log().Last();
            // Spaces are stripped so spacing around the punctuation doesn't matter. The same log
            // line must also name the detected language as "/en", in either case.
            Assert.Contains("おはよう.またね!", line.Replace(" ", ""));
            Assert.Contains("/en", line, StringComparison.OrdinalIgnoreCase);
        }

        [Fact]
        public void RefusedKey_ShowsWhyAndReleasesTheWait()
        {
            Engine(3);
            f.Ui(() =>
            {
                f.C<TextBox>("ChangeAPIKey_DeepL").Text = "";
                f.C<TextBox>("InputText1").Text = "ありがとう";
                f.C<TextBox>("InputText2").Text = "";
            });
            // This is cleared before the click, so IsSet afterwards shows that the refused request
            // set it again.
            f.C<ManualResetEventSlim>("waitTrans").Reset();
            f.Click("GoTranslation");
            Assert.True(FormFixture.WaitFor(() => f.Ui(() => f.C<ToolStripStatusLabel>("StatusText").Text).StartsWith("翻訳できません")));
            Assert.True(f.C<ManualResetEventSlim>("waitTrans").IsSet);
            // A refused key must leave the output box untouched.
            Assert.Equal("", f.Ui(() => f.C<TextBox>("InputText2").Text));
        }
    }
}
