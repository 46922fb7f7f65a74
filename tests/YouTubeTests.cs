/*
 * Runs YouTube logins in two input modes through the form. Chat messages are injected and posts
 * read back through FormFixture.StandInCall's youtube endpoints. Login picks platform index 1,
 * sets SelectInputMode, the API key, the video ID and the channel name, then clicks IRCLogin. The
 * tests then check the log, the chat's posts and the status bar. Dispose sets selectPlatform back
 * to index 0 after each test.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Windows.Forms;
using TwiChaDash.Properties;
using Xunit;

namespace TwiChaDash.Tests
{
    [Collection("form")]
    public class YouTubeTests : IDisposable
    {
        private readonly FormFixture f;

        public YouTubeTests(FormFixture f)
        {
            this.f = f;
            f.Reset();
        }

        public void Dispose() => f.Ui(() => f.C<ComboBox>("selectPlatform").SelectedIndex = 0);

        private void Login(int mode, string key, string video, string channel = "")
        {
            f.Ui(() =>
            {
                f.C<ComboBox>("selectPlatform").SelectedIndex = 1;
                f.C<ComboBox>("SelectInputMode").SelectedIndex = mode;
                f.C<TextBox>("ChangeAPIKey_GoogleYoutube").Text = key;
                f.C<TextBox>("youtubeJoinCh").Text = video;
                f.C<TextBox>("YoutubeUserName").Text = channel;
            });
            f.Click("IRCLogin");
        }

        /// <summary>
        /// The chat IDs used with this are chat-vid1 for video vid1 and chat-live-chan1 for channel
        /// chan1.
        /// </summary>
        private static void Say(string chat, string text) => FormFixture.StandInCall(HttpMethod.Post, $"youtube/say?chat={chat}&user=viewer2&text={Uri.EscapeDataString(text)}");

        private void Post(string text)
        {
            f.Ui(() => f.C<TextBox>("InputText1").Text = text);
            f.Click("GoSendTextOriginal", f.C<Button>("GoSendTextOriginal"));
        }

        [Fact]
        public void ByVideo_ReadsEachMessageOnceAndPostsToTheChat()
        {
            Login(1, "ytkey", "vid1");
            Assert.True(FormFixture.WaitFor(() => f.C<bool>("YoutubeConnected") && f.Ui(() => f.C<Button>("IRCLogout").Enabled)));
            Say("chat-vid1", "good morning");
            Assert.True(FormFixture.WaitFor(() => f.Log().Any(l => l.Contains("おはよう"))));
            // Waiting 1.5 seconds more and still finding exactly one matching line shows that
            // repeated reads do not log the same message twice.
            Thread.Sleep(1500);
            Assert.Single(f.Log(), l => l.Contains("おはよう"));

            Post("ありがとう");
            Assert.True(FormFixture.WaitFor(() => FormFixture.StandInCall(HttpMethod.Get, "youtube/posts?chat=chat-vid1").Contains("ありがとう")));
        }

        [Fact]
        public void ByChannel_ReadOnlyMode_ReadsButPostsNothing()
        {
            // This is mode 0 with only a channel name and no key, so the posted text must not
            // reach the chat, whose post list stays an empty JSON array.
            Login(0, "", "", "chan1");
            Assert.True(FormFixture.WaitFor(() => f.C<bool>("YoutubeConnected")));
            Say("chat-live-chan1", "hello");
            Assert.True(FormFixture.WaitFor(() => f.Log().Any(l => l.Contains("こんにちは"))));

            Post("ありがとう");
            Thread.Sleep(500);
            Assert.Equal("[]", FormFixture.StandInCall(HttpMethod.Get, "youtube/posts?chat=chat-live-chan1"));
        }

        [Fact]
        public void SpentQuota_IsShownAndLogsOut()
        {
            int quota = 0;
            // Counts the calls the spent key can make before its replies contain quotaExceeded,
            // which leaves that key with none.
            while (!FormFixture.StandInCall(HttpMethod.Get, "youtube/v3/videos?part=id&id=x&key=spent").Contains("quotaExceeded"))
            {
                quota++;
            }

            Login(1, "spent", "vid2");
            // Login with the spent key must end with MSG_YOUTUBE_QUOTA in the status bar, no
            // connection, and the login button usable again.
            Assert.True(FormFixture.WaitFor(() => f.Ui(() => f.C<ToolStripStatusLabel>("StatusText").Text) == Resources.MSG_YOUTUBE_QUOTA));
            Assert.False(f.C<bool>("YoutubeConnected"));
            Assert.True(f.Ui(() => f.C<Button>("IRCLogin").Enabled));

            // ログインには足りて、読み取りの途中で尽きるとき
            for (int i = 1; i < quota; i++)
            {
                // The loop makes quota minus one calls with the polling key; if quota were 5, four
                // calls would leave exactly one.
                FormFixture.StandInCall(HttpMethod.Get, "youtube/v3/videos?part=id&id=x&key=polling");
            }
            Login(1, "polling", "vid2");
            // Running out while reading must give a status that starts with MSG_YOUTUBE_ERROR
            // rather than the quota message.
            Assert.True(FormFixture.WaitFor(() => f.Ui(() => f.C<ToolStripStatusLabel>("StatusText").Text).StartsWith(Resources.MSG_YOUTUBE_ERROR)));
            Assert.False(f.C<bool>("YoutubeConnected"));
            Assert.True(f.Ui(() => f.C<Button>("IRCLogin").Enabled));
        }
    }
}
