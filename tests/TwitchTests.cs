using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using IrcDotNet;
using TwiChaDash.Properties;
using Xunit;

namespace TwiChaDash.Tests
{
    [Collection("form")]
    public class TwitchTests
    {
        private readonly FormFixture f;

        public TwitchTests(FormFixture f)
        {
            this.f = f;
            f.Reset();
            f.Ui(() =>
            {
                f.C<ComboBox>("selectPlatform").SelectedIndex = 0;
                f.C<TextBox>("twitchServer").Text = "127.0.0.1";
                f.C<NumericUpDown>("twitchPort").Value = 16667;
                f.C<TextBox>("twitchUser").Text = "streamer";
                f.C<TextBox>("twitchPassword").Text = "twitchpass";
                f.C<TextBox>("twitchJoinCh").Text = "mychannel";
            });
        }

        /// <summary>視聴者として話す二つ目の IRC クライアント</summary>
        private sealed class Viewer : System.IDisposable
        {
            /// <summary>
            /// This connects in the field initializer, so constructing a Viewer fails at once when
            /// nothing listens on the port.
            /// </summary>
            private readonly TcpClient tcp = new TcpClient("127.0.0.1", 16667);
            private readonly StreamReader reader;
            private readonly StreamWriter writer;

            public Viewer(string nick, string channel)
            {
                // With a 15-second receive timeout, a WaitFor whose line never arrives throws
                // instead of hanging the test run.
                tcp.ReceiveTimeout = 15000;
                reader = new StreamReader(tcp.GetStream(), Encoding.UTF8);
                // No byte-order mark is written, so the first IRC line starts with PASS. IRC lines
                // end in CRLF, and AutoFlush sends each one at once.
                writer = new StreamWriter(tcp.GetStream(), new UTF8Encoding(false)) { NewLine = "\r\n", AutoFlush = true };
                Send("PASS twitchpass", "NICK " + nick, "USER " + nick + " 0 * :" + nick, "JOIN " + channel);
                // The IRC 366 numeric ends the names list the server sends after JOIN, so
                // returning here means the viewer is in the channel.
                WaitFor(" 366 ");
            }

            public void Send(params string[] lines)
            {
                foreach (var line in lines)
                {
                    writer.WriteLine(line);
                }
            }

            public string WaitFor(string part)
            {
                string line;
                // Returns the first line containing part, or null if the server closes the stream
                // first.
                while ((line = reader.ReadLine()) != null && !line.Contains(part))
                {
                }
                return line;
            }

            public void Dispose() => tcp.Close();
        }

        private void Login()
        {
            f.Click("IRCLogin");
            // Login counts as done only when the status bar shows exactly MSG_TWITCH_CONNECTED.
            Assert.True(FormFixture.WaitFor(() => f.Ui(() => f.C<ToolStripStatusLabel>("StatusText").Text) == Resources.MSG_TWITCH_CONNECTED));
        }

        [Fact]
        public void Login_ReceivesTheChannelAndPostsToIt()
        {
            Login();
            Assert.True(f.C<bool>("twitchConnected"));
            // twitchJoinCh holds mychannel, and the client must have joined exactly one channel,
            // named #mychannel.
            Assert.Equal("#mychannel", f.C<TwitchIrcClient>("twitchClient").Channels.Single().Name);
            using (var viewer = new Viewer("viewer1", "#mychannel"))
            {
                viewer.Send("PRIVMSG #mychannel :hello friend");
                Assert.True(FormFixture.WaitFor(() => f.Log().Any(l => l.Contains("こんにちは友達"))));
                Assert.Equal(1, f.RoomRow("viewer1")["Count"]);

                f.Ui(() => f.C<TextBox>("InputText1").Text = "ありがとう");
                f.Click("GoSendTextOriginal", f.C<Button>("GoSendTextOriginal"));
                // The form's post has to reach the viewer with a prefix from the streamer nick.
                Assert.Contains(":streamer!", viewer.WaitFor("PRIVMSG #mychannel :ありがとう"));
            }
            f.Click("IRCLogout");
            Assert.True(FormFixture.WaitFor(() => !f.C<bool>("twitchConnected")));
        }

        [Fact]
        public void RoomData_IsLoadedFromTheFileLogoutSaved()
        {
            f.Ui(() =>
            {
                // This uses platform index 2 with mixerJoinCh set to roomtest; no login happens,
                // and the message is fed in directly.
                f.C<ComboBox>("selectPlatform").SelectedIndex = 2;
                f.C<TextBox>("mixerJoinCh").Text = "roomtest";
            });
            f.ShowLog();
            f.Form.Procedure_ComeMessage("hello", "regular", false);
            f.Click("IRCLogout");
            // Logout writes Roomroomtest.dat to the TwiChaDash folder under the Personal special
            // folder. ListClear then empties the list, so only btLoadRoomData can bring regular
            // back with a Count of 1.
            Assert.True(File.Exists(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "TwiChaDash", "Roomroomtest.dat")));
            f.Click("ListClear");
            Assert.Null(f.RoomRow("regular"));

            f.Click("btLoadRoomData");
            Assert.Equal(1, f.RoomRow("regular")["Count"]);
        }

        [Fact]
        public void SeveralPlatforms_LogsInToEachOneCheckedAndPostsToEach()
        {
            f.Ui(() =>
            {
                f.C<ComboBox>("selectPlatform").SelectedIndex = 3;
                var multi = f.C<CheckedListBox>("selectPlatformMulti");
                // Items 0 and 2 are checked and item 1 unchecked, so Twitch and Mixer must connect
                // while YouTube stays off.
                multi.SetItemChecked(0, true);
                multi.SetItemChecked(1, false);
                multi.SetItemChecked(2, true);
                f.C<TextBox>("twitchUser").Text = "multiuser";
                f.C<TextBox>("MixerUserName").Text = "multiuser";
                f.C<TextBox>("MixerAccessKey").Text = "token";
            });
            f.Click("IRCLogin");
            Assert.True(FormFixture.WaitFor(() => f.C<bool>("twitchConnected") && f.C<bool>("MixerConnected") && f.C<TwitchIrcClient>("twitchClient").Channels.Count == 1));
            Assert.False(f.C<bool>("YoutubeConnected"));
            using (var viewer = new Viewer("viewer2", "#mychannel"))
            {
                f.Ui(() => f.C<TextBox>("InputText2").Text = "see you");
                // The text put in InputText2 and sent with GoSendText must reach both the IRC
                // channel and the Mixer channel's posts.
                f.Click("GoSendText", f.C<Button>("GoSendText"));
                Assert.Contains(":multiuser!", viewer.WaitFor("PRIVMSG #mychannel :see you"));
                Assert.True(FormFixture.WaitFor(() => FormFixture.StandInCall(HttpMethod.Get, "mixer/posts?channel=multiuser").Contains("see you")));
            }
            // Puts selectPlatform back to index 0, because this class has no Dispose to do it.
            f.Ui(() => f.C<ComboBox>("selectPlatform").SelectedIndex = 0);
        }
    }
}
