/*
 * Drives the chat form through Mixer logins and checks the form's flags, log and buttons
 * afterwards. Each Login selects platform index 2, fills the Mixer user and access key boxes, and
 * clicks IRCLogin. Viewer messages are put into a channel with a mixer/say POST through
 * FormFixture.StandInCall. What the form sent is read back with a mixer/posts GET. The constructor
 * resets the shared fixture before each test, and Dispose sets selectPlatform back to index 0
 * afterwards, so tests in the form collection start from the same platform.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace TwiChaDash.Tests
{
    [Collection("form")]
    public class MixerTests : IDisposable
    {
        private readonly FormFixture f;

        public MixerTests(FormFixture f)
        {
            this.f = f;
            f.Reset();
        }

        public void Dispose() => f.Ui(() => f.C<ComboBox>("selectPlatform").SelectedIndex = 0);

        private void Login(string user, string token)
        {
            f.Ui(() =>
            {
                f.C<ComboBox>("selectPlatform").SelectedIndex = 2;
                f.C<TextBox>("MixerUserName").Text = user;
                f.C<TextBox>("MixerAccessKey").Text = token;
            });
            f.Click("IRCLogin");
        }

        /// <summary>
        /// Only the message text is escaped, so spaces and other characters in it survive the query
        /// string.
        /// </summary>
        private static void Say(string channel, string user, string text) => FormFixture.StandInCall(HttpMethod.Post, $"mixer/say?channel={channel}&user={user}&text={Uri.EscapeDataString(text)}");

        /// <summary>
        /// Polls the channel's post listing until it contains the text, and returns false if
        /// WaitFor gives up.
        /// </summary>
        private static bool Posted(string channel, string text) => FormFixture.WaitFor(() => FormFixture.StandInCall(HttpMethod.Get, "mixer/posts?channel=" + channel).Contains(text));

        [Fact]
        public void Login_ReadsTheChatPostsToItAndStopsAtLogout()
        {
            Login("mixeruser", "token");
            Assert.True(FormFixture.WaitFor(() => f.C<bool>("MixerConnected") && f.Ui(() => f.C<Button>("IRCLogout").Enabled)));
            // The second check after a pause shows that the connection stays up rather than
            // dropping just after login.
            Thread.Sleep(700);
            Assert.True(f.C<bool>("MixerConnected"));
            Say("mixeruser", "fan", "good night");
            // The English message has to reach the log as a line containing おやすみ.
            Assert.True(FormFixture.WaitFor(() => f.Log().Any(l => l.Contains("おやすみ"))));

            f.Ui(() => f.C<TextBox>("InputText1").Text = "またね");
            f.Click("GoSendTextOriginal", f.C<Button>("GoSendTextOriginal"));
            Assert.True(Posted("mixeruser", "またね"));

            // After logout, a message from a new user must not add a row; the one-second wait
            // gives any reader still running time to act.
            f.Click("IRCLogout");
            Say("mixeruser", "late", "hello");
            Thread.Sleep(1000);
            Assert.Null(f.RoomRow("late"));
        }

        [Fact]
        public void RefusedToken_LeavesMixerDisconnected()
        {
            // An empty access key must not connect, and after 1.5 seconds the login button has to
            // be usable again.
            Login("mixeruser", "");
            Thread.Sleep(1500);
            Assert.False(f.C<bool>("MixerConnected"));
            Assert.True(f.Ui(() => f.C<Button>("IRCLogin").Enabled));
        }

        [Fact]
        public void CustomApp_SeesTheInputBoxesAndGoSends()
        {
            var script = Path.Combine(Path.GetTempPath(), "go.py");
            // When loaded, the script sets OriginalText.Text and defines intercept, which appends
            // a question mark to a message.
            File.WriteAllText(script, "OriginalText.Text = 'loaded'\ndef intercept(message, user_name):\n    return message + '?'\n");
            Login("gouser", "token");
            Assert.True(FormFixture.WaitFor(() => f.C<bool>("MixerConnected")));
            f.Ui(() =>
            {
                f.C<TextBox>("enableCustomeAppPath").Text = script;
                f.C<CheckBox>("enableCustomeApp").Checked = true;
            });
            // Loading the script must run its top-level line, whose value shows up in the
            // InputText1 box.
            Assert.Equal("loaded", f.Ui(() => f.C<TextBox>("InputText1").Text));

            // Typing go into InputText1s sends the current text, so the channel's posts must
            // contain loaded and the last log line must end with it.
            f.Ui(() => f.C<TextBox>("InputText1s").Text = "go");
            Assert.True(Posted("gouser", "loaded"));
            Assert.EndsWith("\nloaded", f.Log().Last());
        }

        [Fact]
        public void CustomApp_LoadErrorIsShownAndUnchecksTheBox()
        {
            f.Ui(() =>
            {
                f.C<TextBox>("enableCustomeAppPath").Text = Path.Combine(Path.GetTempPath(), "missing.py");
                f.C<CheckBox>("enableCustomeApp").Checked = true;
            });
            Assert.StartsWith(TwiChaDash.Properties.Resources.MSG_PY_LOADERR, f.Ui(() => f.C<ToolStripStatusLabel>("StatusText").Text));
            Assert.False(f.Ui(() => f.C<CheckBox>("enableCustomeApp").Checked));
        }
    }
}
