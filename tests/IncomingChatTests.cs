/*
 * Drives Procedure_ComeMessage directly, as if a chat message had arrived, and checks the chat log
 * rows and the Room viewer table that result. Each test starts from FormFixture.Reset and ShowLog,
 * then changes options through named controls on the UI thread; Check and Text set a check box or
 * a text box. Translations come from the local server at FormFixture.StandIn, so expected strings
 * such as こんにちは友達 match its replies.
 */
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Windows.Forms;
using TwiChaDash.Properties;
using Xunit;

namespace TwiChaDash.Tests
{
    [Collection("form")]
    public class IncomingChatTests
    {
        private readonly FormFixture f;

        public IncomingChatTests(FormFixture f)
        {
            this.f = f;
            f.Reset();
            f.ShowLog();
        }

        private void Check(string name, bool value) => f.Ui(() => f.C<CheckBox>(name).Checked = value);

        private void Text(string name, string value) => f.Ui(() => f.C<TextBox>(name).Text = value);

        [Fact]
        public void Message_IsShownTranslatedAndCountedInTheViewerList()
        {
            // The first message is expected to give one log row with both the original and the
            // translation, and a new Room row with Count 1 and FirstCheck "●". A second message
            // raises Count to 2.
            f.Form.Procedure_ComeMessage("hello friend", "viewer1", false);
            var line = f.Log().Single();
            Assert.Contains("hello friend", line);
            Assert.Contains("こんにちは友達", line);
            Assert.Equal(1, f.RoomRow("viewer1")["Count"]);
            Assert.Equal("●", f.RoomRow("viewer1")["FirstCheck"]);

            f.Form.Procedure_ComeMessage("good game", "viewer1", false);
            Assert.Equal(2, f.RoomRow("viewer1")["Count"]);
            Assert.Equal(2, f.Log().Count);
        }

        [Fact]
        public void Message_WaitsWhileAnotherThreadHoldsTheViewerList()
        {
            var held = new ManualResetEventSlim();
            var holder = new Thread(() =>
            {
                // Another thread takes the write lock on the viewer list and keeps it for 1.5 s.
                f.Form.DBLock.EnterWriteLock();
                held.Set();
                Thread.Sleep(1500);
                f.Form.DBLock.ExitWriteLock();
            });
            holder.Start();
            // Waiting here guarantees the lock is held before the message arrives, so the call
            // must block until the lock is released and still record exactly one row and Count 1.
            held.Wait();
            f.Form.Procedure_ComeMessage("hello", "viewer1", false);
            holder.Join();
            Assert.Single(f.Log());
            Assert.Equal(1, f.RoomRow("viewer1")["Count"]);
        }

        [Fact]
        public void IgnoredUsersAndCommands_AreSkipped()
        {
            // The list mixes CRLF and comma separators and differs in case from "BOT", yet BOT is
            // expected to be ignored.
            Text("IgnoredUser", "someone\r\nspam,Bot");
            Check("IgnoreShow_Command", true);
            Text("IgnoreShow_CommandList", "?vote");
            f.Form.Procedure_ComeMessage("hello", "BOT", false);
            // "!uptime" is expected to be skipped even though the command list holds only "?vote".
            f.Form.Procedure_ComeMessage("!uptime", "viewer", false);
            f.Form.Procedure_ComeMessage("?vote 1", "viewer", false);
            Assert.Empty(f.Log());
            // Ignored users are expected to get no Room row at all.
            Assert.Null(f.RoomRow("BOT"));

            f.Form.Procedure_ComeMessage("hello", "viewer", false);
            Assert.Single(f.Log());
            // 空行は誰も無視しない (チャンネル ID のない YouTube の自分の投稿)
            f.Form.Procedure_ComeMessage("thanks", "", true);
            Assert.Equal(2, f.Log().Count);
        }

        [Fact]
        public void Hiragana_IsNotTranslatedWhenAsked()
        {
            // Changes LangList1 from Reset's 43 to 16; ありがとう is then expected to be translated,
            // and to stay untranslated once NoTranslate_withHiragana is on.
            f.Ui(() => f.C<ComboBox>("LangList1").SelectedIndex = 16);
            f.Form.Procedure_ComeMessage("ありがとう", "viewer", false);
            Assert.Contains("thank you", f.Log().Last());

            Check("NoTranslate_withHiragana", true);
            f.Form.Procedure_ComeMessage("ありがとう", "viewer", false);
            Assert.DoesNotContain("thank you", f.Log().Last());
        }

        [Fact]
        public void TagsDictionaryAndMentions_AreReplacedBeforeTranslation()
        {
            // The first message creates cat_lover's Room row, so that Nickname1 can be set on it.
            f.Form.Procedure_ComeMessage("hi", "cat_lover", false);
            f.Ui(() => f.RoomRow("cat_lover")["Nickname1"] = "Tama");
            Check("IgnoreShow_Tag", true);
            Text("IgnoreShow_TagList", "#ad");
            Check("ReplaceMention", true);
            var dic = Path.GetTempFileName();
            // The dictionary file has one "from,to" line mapping gg to good game.
            File.WriteAllText(dic, "gg,good game\n");
            Text("CustomDicFromFile", dic);

            f.Form.Procedure_ComeMessage("@cat_lover gg #ad", "viewer", false);
            // The second line of the log cell should begin with the mention replaced by the
            // nickname and gg expanded, with #ad gone.
            Assert.StartsWith("Tama good game", f.Log().Last().Split('\n')[1]);
            // Clears the dictionary path so later tests do not use it.
            Text("CustomDicFromFile", "");
        }

        [Fact]
        public void AutoCalcWithPattern_TakesTheFirstMatchAndKeepsTheLastOne()
        {
            // Without a pattern, AutoCalc stores the whole message in calc.
            Check("AutoCalc", true);
            f.Form.Procedure_ComeMessage("I vote 3", "voter", false);
            Assert.Equal("I vote 3", f.RoomRow("voter")["calc"]);

            Text("AutoCalcExpText", @"\d+");
            Check("AutoCalcExp", true);
            f.Form.Procedure_ComeMessage("I vote 3", "voter", false);
            // With AutoCalcExp and the pattern \d+, only the first match "3" is stored. A later
            // message with no match leaves the earlier value in place.
            Assert.Equal("3", f.RoomRow("voter")["calc"]);
            f.Form.Procedure_ComeMessage("no number", "voter", false);
            Assert.Equal("3", f.RoomRow("voter")["calc"]);
        }

        [Fact]
        public void SelectEngine_FallsBackToTheSecondEngineWhereTheFirstLacksTheLanguage()
        {
            f.Ui(() =>
            {
                f.C<ComboBox>("cb_SelectEngine").SelectedIndex = 3;
                f.C<ComboBox>("cb_SelectEngine2").SelectedIndex = 0;
            });
            // Both calls use engine 3 first and engine 0 as fallback; the expected language codes
            // differ in letter case by engine ("JA" and "ja").
            Assert.Equal(("JA", 3), f.Form.SelectEngine(43, 16));
            Assert.Equal(("ja", 0), f.Form.SelectEngine(43, 13));
        }

        [Fact]
        public void CustomApp_InterceptsViewerMessagesButNotItsOwnPosts()
        {
            var script = Path.Combine(Path.GetTempPath(), "intercept.py");
            // The script appends the user name to each message and raises ValueError when the
            // message is "boom".
            File.WriteAllText(script, "def intercept(message, user_name):\n    if message == 'boom':\n        raise ValueError('boom')\n    return message + ' ' + user_name\n");
            Text("enableCustomeAppPath", script);
            Check("enableCustomeApp", true);
            // The load message is expected in the status bar as soon as the check box turns on.
            Assert.Equal(Resources.MSG_PY_LOADOK, f.Ui(() => f.C<ToolStripStatusLabel>("StatusText").Text));

            f.Form.Procedure_ComeMessage("hello", "friend", false);
            Assert.StartsWith("hello friend", f.Log().Last().Split('\n')[1]);
            f.Form.Procedure_ComeMessage("hello", "friend", true);
            // With the own-post flag true the script is not applied. Splitting at the first
            // newline only keeps the rest of the cell, which must start with the untouched
            // "hello".
            Assert.StartsWith("hello\n", f.Log().Last().Split(new[] { '\n' }, 2)[1]);
            f.Form.Procedure_ComeMessage("boom", "friend", false);
            // The script's exception is expected in PythonErrorLog instead of stopping message
            // handling.
            Assert.Contains("boom", f.Ui(() => f.C<TextBox>("PythonErrorLog").Text));
        }

        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        public void SendVoice_SendsTheNameAndTextToBoyomichan(int method)
        {
            f.Ui(() =>
            {
                f.C<ComboBox>("BouyoumiMethod").SelectedIndex = method;
                f.C<CheckBox>("SendBoyomichan").Checked = true;
                f.C<CheckBox>("SendBoyomichan_Before").Checked = true;
                f.C<CheckBox>("SendBoyomichan_After").Checked = false;
                f.C<CheckBox>("SpeakUserName").Checked = true;
                // {0} takes the user name, so the text heard should be "readerさん" followed by the
                // message.
                f.C<TextBox>("Title_Original").Text = "{0}さん";
            });
            var said = "hello " + method;
            f.Form.Procedure_ComeMessage(said, "reader", false);
            // The local server records what it received; polling for up to 10 s allows the send to
            // finish after Procedure_ComeMessage returns.
            Assert.True(FormFixture.WaitFor(() => FormFixture.StandInCall(HttpMethod.Get, "boyomi/heard").Contains("readerさん" + said)));
        }
    }
}
