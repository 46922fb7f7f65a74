/*
 * Checks settings persistence, the viewer list, the log and the display options of the chat form
 * without any platform connection. Messages are fed straight into Procedure_ComeMessage. Private
 * handlers such as Setting_Save, Setting_Load and the grid click events are invoked by name
 * through the fixture's Call. Results are read back through the fixture's RoomRow and Log helpers
 * and the named controls. The constructor resets the shared fixture and calls ShowLog before each
 * test.
 */
using System;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using TwiChaDash.Properties;
using Xunit;

namespace TwiChaDash.Tests
{
    [Collection("form")]
    public class SettingsAndListTests
    {
        private readonly FormFixture f;

        public SettingsAndListTests(FormFixture f)
        {
            this.f = f;
            f.Reset();
            f.ShowLog();
        }

        /// <summary>
        /// The two-argument overload sets a TextBox by name, and the one-argument overload reads it
        /// back.
        /// </summary>
        private void Text(string name, string value) => f.Ui(() => f.C<TextBox>(name).Text = value);

        private string Text(string name) => f.Ui(() => f.C<TextBox>(name).Text);

        [Fact]
        public void Settings_ComeBackAfterSaveAndLoad()
        {
            Text("twitchPassword", "oauth:secret");
            Text("MixerAccessKey", "mixer-token");
            Text("ChangeAPIKey_DeepL", "deepl-key");
            Text("IgnoreShow_CommandList", "?x");
            Text("AutoCalcExpText", @"\d");
            f.Ui(() =>
            {
                f.C<CheckBox>("AutoCalc").Checked = true;
                // 18183 differs from the 8080 set before loading, so the port assert proves the
                // saved value was read back.
                f.C<NumericUpDown>("HttpInterfacePort").Value = 18183;
            });
            f.Call("Setting_Save");

            // 再起動: 既定の値の画面に読み込む
            typeof(JoinerMain).GetField("isLoaded", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(f.Form, false);
            // Each saved box is blanked and AutoCalc unchecked, so the asserts after Setting_Load
            // can only pass if the values come from the saved settings.
            foreach (var name in new[] { "twitchPassword", "MixerAccessKey", "ChangeAPIKey_DeepL", "IgnoreShow_CommandList", "AutoCalcExpText" })
            {
                Text(name, "");
            }
            f.Ui(() =>
            {
                f.C<CheckBox>("AutoCalc").Checked = false;
                f.C<NumericUpDown>("HttpInterfacePort").Value = 8080;
            });
            f.Call("Setting_Load");
            Assert.Equal("oauth:secret", Text("twitchPassword"));
            Assert.Equal("mixer-token", Text("MixerAccessKey"));
            Assert.Equal("deepl-key", Text("ChangeAPIKey_DeepL"));
            Assert.Equal("?x", Text("IgnoreShow_CommandList"));
            Assert.Equal(@"\d", Text("AutoCalcExpText"));
            Assert.True(f.Ui(() => f.C<CheckBox>("AutoCalc").Checked));
            Assert.Equal(18183, f.Ui(() => f.C<NumericUpDown>("HttpInterfacePort").Value));
        }

        [Fact]
        public void ViewerList_AddResetClearAndColumns()
        {
            // The click is queued with BeginInvoke instead of being waited on, and the test then
            // polls OpenForms until the InputDialog appears.
            f.Form.BeginInvoke(new Action(() => f.Click("AddRoomItem")));
            Machan.InputDialog dialog = null;
            Assert.True(FormFixture.WaitFor(() => (dialog = f.Ui(() => Application.OpenForms.OfType<Machan.InputDialog>().FirstOrDefault())) != null));
            f.Ui(() =>
            {
                // Single requires the dialog to hold exactly one TextBox, and clicking its
                // AcceptButton has to add a row with the typed ID.
                dialog.Controls.OfType<TextBox>().Single().Text = "added";
                ((Button)dialog.AcceptButton).PerformClick();
            });
            Assert.True(FormFixture.WaitFor(() => f.RoomRow("added") != null));
            f.Form.Procedure_ComeMessage("hi", "a", false);
            f.Form.Procedure_ComeMessage("hi", "b", false);
            // Messages from a and b add their own rows and leave the manually added viewer at a
            // Count of 0.
            Assert.Equal(0, f.RoomRow("added")["Count"]);

            // ResetCounter must set a's Count back to 0, and FirstCheckClear must empty its
            // FirstCheck cell.
            f.Click("ResetCounter");
            Assert.Equal(0, f.RoomRow("a")["Count"]);
            f.Click("FirstCheckClear");
            Assert.Equal("", f.RoomRow("a")["FirstCheck"]);

            f.Click("ListClear");
            Assert.Equal(0, f.Ui(() => f.Room.Rows.Count));

            // The first click on tsCount hides the Count column, and the second click restores it
            // so later tests see it.
            f.Ui(() => f.C<ToolStripMenuItem>("tsCount").PerformClick());
            Assert.False(f.Ui(() => f.C<DataGridView>("ChatData").Columns["Count"].Visible));
            f.Ui(() => f.C<ToolStripMenuItem>("tsCount").PerformClick());
        }

        [Fact]
        public void DelRoomItem_RemovesExactlyTheSelectedViewers()
        {
            foreach (var id in new[] { "back", "ytback", "v1", "v2", "v3", "v4" })
            {
                f.Form.Procedure_ComeMessage("hi", id, false);
            }
            f.Ui(() =>
            {
                // v2 をクリックして v3 を Shift+クリックしたときのように、現在のセルは v3 に
                var grid = f.C<DataGridView>("ChatData");
                // Rows follow arrival order, so row 4 is v3 and row 3 is v2; the expected list
                // after DelRoomItem drops only those two.
                grid.CurrentCell = grid.Rows[4].Cells["ID"];
                grid.Rows[3].Selected = true;
            });
            f.Click("DelRoomItem");
            Assert.Equal(new[] { "back", "ytback", "v1", "v4" }, f.Ui(() => f.Room.AsEnumerable().Select(r => r.Field<string>("ID")).ToArray()));
        }

        [Fact]
        public void UserMemo_IsKeptInUserDat()
        {
            f.Click("btLoadRoomData");
            f.Form.Procedure_ComeMessage("hi", "memo_user", false);
            // A click on cell (0, 0) selects the only viewer row and must enable the memo box.
            f.Ui(() => f.Call("ChatData_CellClick", f.C<DataGridView>("ChatData"), new DataGridViewCellEventArgs(0, 0)));
            Assert.True(f.Ui(() => f.C<TextBox>("UserMemoText").Enabled));
            Text("UserMemoText", "likes cats");
            // Leaving the memo box stores the text, which Setting_Save keeps; dataSet2 is then
            // cleared so the memo can only come back through Setting_Load.
            f.Call("UserMessage_Leave", null, EventArgs.Empty);
            f.Call("Setting_Save");
            f.Ui(() => f.C<DataSet>("dataSet2").Clear());

            f.Call("Setting_Load");
            f.Ui(() => f.Call("ChatData_CellClick", f.C<DataGridView>("ChatData"), new DataGridViewCellEventArgs(0, 0)));
            Assert.Equal("likes cats", Text("UserMemoText"));
        }

        [Fact]
        public void Tally_IsClearedAndTheRegexCheckerComesBack()
        {
            f.Ui(() => f.C<CheckBox>("AutoCalc").Checked = true);
            // With AutoCalc on, a message from voter is tallied, and AutoCalcDel must leave the
            // calc cell empty.
            f.Form.Procedure_ComeMessage("A", "voter", false);
            f.Click("AutoCalcDel");
            Assert.Equal("", f.RoomRow("voter")["calc"]);

            // The checker is fetched once, and after Close it is neither visible nor disposed, so
            // the second RegExCheck click shows that same instance.
            var checker = f.C<Form>("frm_Reg");
            f.Click("RegExCheck");
            Assert.True(f.Ui(() => checker.Visible));
            f.Ui(() => checker.Close());
            Assert.False(f.Ui(() => checker.Visible || checker.IsDisposed));
            f.Click("RegExCheck");
            Assert.True(f.Ui(() => checker.Visible));
            f.Ui(() => checker.Hide());
        }

        [Fact]
        public void LogHeader_FollowsTheDisplayOptions()
        {
            f.Form.Procedure_ComeMessage("hi", "fan", false);
            // With Nickname1 set, the header shows the nickname with the ID in brackets, followed
            // by a part in parentheses ending with /en before the first line break.
            f.Ui(() => f.RoomRow("fan")["Nickname1"] = "Fanny");
            f.Form.Procedure_ComeMessage("hello", "fan", false);
            Assert.StartsWith("[Fanny(fan)] (", f.Log().Last());
            Assert.Contains(")/en\n", f.Log().Last());

            f.Ui(() =>
            {
                // Each PerformClick toggles an option, and after these four clicks the line keeps
                // only the nickname and the Japanese text.
                f.C<ToolStripMenuItem>("mnu_ShowID").PerformClick();
                f.C<ToolStripMenuItem>("mnu_ShowTime").PerformClick();
                f.C<ToolStripMenuItem>("mnu_ShowLang").PerformClick();
                f.C<ToolStripMenuItem>("DisplayedOriginalText").PerformClick();
            });
            f.Form.Procedure_ComeMessage("hello", "fan", false);
            Assert.Equal("[Fanny] \nこんにちは", f.Log().Last());

            f.Ui(() =>
            {
                // Turning ShowID back on and ShowName off puts the bare ID in the header, and
                // DisplayedOriginalText brings the hello line back above the Japanese text.
                f.C<ToolStripMenuItem>("mnu_ShowID").PerformClick();
                f.C<ToolStripMenuItem>("mnu_ShowName").PerformClick();
                f.C<ToolStripMenuItem>("DisplayedOriginalText").PerformClick();
                f.C<CheckBox>("IgnoreShow_CompareAB").Checked = true;
            });
            f.Form.Procedure_ComeMessage("hello", "fan", false);
            Assert.StartsWith("[fan] \nhello\n", f.Log().Last());
            // With IgnoreShow_CompareAB checked, a message already in Japanese appears only once
            // after the header.
            f.Form.Procedure_ComeMessage("ありがとう", "fan", false);
            Assert.Equal("[fan] \nありがとう", f.Log().Last());
        }

        [Fact]
        public void MaxViewLine_DropsTheOldestLine()
        {
            // With MaxViewLine at 3, the fourth message pushes out the first, so the log starts at
            // dog and ChatDataList also holds three entries.
            f.Ui(() => f.C<NumericUpDown>("MaxViewLine").Value = 3);
            foreach (var word in new[] { "cat", "dog", "game", "music" })
            {
                f.Form.Procedure_ComeMessage(word, "fan", false);
            }
            var log = f.Log();
            Assert.Equal(3, log.Count);
            Assert.Contains("\ndog\n", log[0]);
            Assert.Equal(3, f.C<System.Collections.IList>("ChatDataList").Count);

            f.Click("ClearLog");
            Assert.Empty(f.Log());
        }

        [Fact]
        public void ClickOnALine_AnswersItsUserAndDoubleClickSwitchesTheLanguage()
        {
            // Clicking this Korean message's line puts an @-reply to its sender in InputText1 and
            // moves LangList2 to index 16.
            f.Form.Procedure_ComeMessage("안녕", "korean_fan", false);
            f.Ui(() =>
            {
                var log = f.C<DataGridView>("ChatLog");
                log.Rows[0].Selected = true;
                f.Call("ChatLog_Click", log, EventArgs.Empty);
            });
            Assert.Equal("@korean_fan ", Text("InputText1"));
            Assert.Equal(16, f.Ui(() => f.C<ComboBox>("LangList2").SelectedIndex));

            // A double-click on the same line moves LangList2 from index 16 to index 32.
            f.Ui(() => f.Call("ChatLog_CellDoubleClick", f.C<DataGridView>("ChatLog"), new DataGridViewCellEventArgs(0, 0)));
            Assert.Equal(32, f.Ui(() => f.C<ComboBox>("LangList2").SelectedIndex));

            foreach (var i in new[] { 1, 2 })
            {
                // Two Escape key-ups must leave both input boxes empty and LangList2 back at index
                // 16.
                f.Call("InputText1_KeyUp", null, new KeyEventArgs(Keys.Escape));
            }
            Assert.Equal("", Text("InputText1") + Text("InputText2"));
            Assert.Equal(16, f.Ui(() => f.C<ComboBox>("LangList2").SelectedIndex));
        }

        [Fact]
        public void AllViewMode_HidesEverythingButTheLog()
        {
            // Turning AllViewMode on hides both panels and stores the mode in Settings.Default;
            // the second click turns it off and shows OriginalTextPanel again.
            f.Ui(() => f.C<ToolStripMenuItem>("mnu_AllViewMode").PerformClick());
            Assert.False(f.Ui(() => f.C<Panel>("AnanlyzePanel").Visible || f.C<Panel>("OriginalTextPanel").Visible));
            Assert.True(Settings.Default.AllViewMode);
            f.Ui(() => f.C<ToolStripMenuItem>("mnu_AllViewMode").PerformClick());
            Assert.True(f.Ui(() => f.C<Panel>("OriginalTextPanel").Visible));
        }
    }
}
