/*
 * Handles the main form's room list, user memos, chat log and input boxes. Handlers edit the Room
 * table of dataSet1 and the User table of dataSet2, then enable the RoomListUpdate timer. Its next
 * tick repaints ChatData and rebuilds the chart from the Room table's calc values. Memo text goes
 * from a ChatData click into UserMemoText, with the user ID held in its Tag, and back into the
 * User table when the box loses focus. Send, Escape and double-click handlers share OldLangSelect,
 * which holds LangList2's earlier index until a send or a double Escape restores it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Net.Http;
using Google.Apis.YouTube.v3;
using Google.Apis.Services;
using IronPython.Hosting;
using IrcDotNet;
using Newtonsoft.Json;
using HttpServer;
using HttpServer.Messages;
using MixerLib;
using System.Threading.Tasks;
using System.Linq; 
using System.IO;
using System.Drawing.Drawing2D;
using Machan;
using System.Windows.Forms.DataVisualization.Charting;

namespace TwiChaDash
{
    public partial class JoinerMain : Form
    {
        #region チャットリスト設定
        /// <summary>
        /// Loads the memo for the clicked ChatData row into UserMemoText. The user ID comes from
        /// the row's first cell and is kept in UserMemoText.Tag, so UserMessage_Leave knows which
        /// User row to write back. Clicking a header, where RowIndex is -1, clears and disables the
        /// memo box. Any exception ends the handler with nothing shown.
        /// </summary>
        private void ChatData_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                if (e.RowIndex >= 0)
                {
                    var ID = ChatData.Rows[e.RowIndex].Cells[0].Value.ToString();
                    // Scans the User table for an exact ID match; the array's length tells whether
                    // a memo row exists.
                    var row = dataSet2.Tables["User"].AsEnumerable().Where(r => r.Field<string>("ID") == ID).ToArray();
                    // With no memo yet, a User row with an empty message is created at once. After
                    // the first click each user has one row, so later clicks take the else branch.
                    if (row.Length == 0)
                    {
                        try
                        {
                            var addrow = dataSet2.Tables["User"].NewRow();
                            addrow["ID"] = ID;
                            addrow["Message"] = "";
                            // The add is done under a lock on the table object, so other code that
                            // locks the same table does not add rows at the same time.
                            lock (dataSet2.Tables["User"])
                            {
                                dataSet2.Tables["User"].Rows.Add(addrow);
                            }
                            UserMemoText.Tag = ID;
                            UserMemoText.Text = "";
                            UserMemoText.Enabled = true;
                        }
                        catch (Exception) { }

                    }
                    else
                    {
                        try
                        {
                            UserMemoText.Tag = ID;
                            UserMemoText.Text = (string)row[0]["Message"];
                            UserMemoText.Enabled = true;
                        }
                        catch (Exception) { }
                    }

                }
                else
                {
                    UserMemoText.Text = "";
                    UserMemoText.Enabled = false;
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion

        /// <summary>
        /// Writes the memo text back to the User row named by UserMemoText.Tag, adding the row if
        /// it is missing. It then clears the Tag and text and disables the box, so another ChatData
        /// click is needed before the memo can be edited again. An empty or null Tag skips the
        /// write but still resets the box.
        /// </summary>
        private void UserMessage_Leave(object sender, EventArgs e)
        {
            var ID = (string)UserMemoText.Tag;
            try
            {
                if (string.IsNullOrEmpty(ID) == false)
                {
                    var row = dataSet2.Tables["User"].AsEnumerable().Where(r => r.Field<string>("ID") == ID).ToArray();
                    if (row.Length == 0)
                    {
                        try
                        {
                            var addrow = dataSet2.Tables["User"].NewRow();
                            addrow["ID"] = ID;
                            addrow["Message"] = UserMemoText.Text;
                            lock (dataSet2.Tables["User"])
                            {
                                dataSet2.Tables["User"].Rows.Add(addrow);
                            }
                        }
                        catch (Exception) { }
                    }
                    else
                    {
                        // Edits in place under a lock on the row. EndEdit and AcceptChanges run in
                        // finally, so the edit is closed even when the assignment fails, and the
                        // row state goes back to Unchanged.
                        lock (row[0])
                        {
                            try
                            {
                                row[0].BeginEdit();
                                row[0]["Message"] = UserMemoText.Text;
                            }
                            catch (Exception) { }
                            finally
                            {
                                try
                                {
                                    row[0].EndEdit();
                                    row[0].AcceptChanges();
                                }
                                catch { }
                            }
                        }

                    }
                }
                // The reset runs after either branch. A second Leave with no click in between
                // finds an empty Tag and writes nothing.
                UserMemoText.Tag = "";
                UserMemoText.Text = "";
                UserMemoText.Enabled = false;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sets Count to 0 on every Room row whose count is above zero, using the same lock,
        /// BeginEdit, EndEdit and AcceptChanges steps as the memo edit. Rows already at zero are
        /// not touched. The RoomListUpdate timer is then enabled; its tick repaints the grid and
        /// chart once and turns the timer off again.
        /// </summary>
        private void ResetCounter_Click(object sender, EventArgs e)
        {
            try
            {
                var row = dataSet1.Tables["Room"].AsEnumerable().Where(r => r.Field<int>("Count") > 0).ToArray();
                if (row.Length > 0)
                {
                    for (int i = 0; i < row.Length; i++)
                    {
                        lock (row[i])
                        {
                            try
                            {
                                row[i].BeginEdit();
                                row[i]["Count"] = 0;
                            }
                            catch (Exception) { }
                            finally
                            {
                                try
                                {
                                    row[i].EndEdit();
                                    row[i].AcceptChanges();
                                }
                                catch { }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            // Invoke runs the delegate on the form's UI thread. From a click handler that is the
            // current thread, so it runs at once.
            this.Invoke(new Action(() =>
            {
                RoomListUpdate.Enabled = true;
            }));
        }

        /// <summary>
        /// Blanks FirstCheck on each Room row where it is not empty. This removes the first-talk
        /// marker that AddRoomItem_Click sets, and the refresh timer is then enabled as in
        /// ResetCounter_Click.
        /// </summary>
        private void FirstCheckClear_Click(object sender, EventArgs e)
        {
            try
            {
                var row = dataSet1.Tables["Room"].AsEnumerable().Where(r => string.IsNullOrEmpty(r.Field<string>("FirstCheck")) == false).ToArray();
                if (row.Length > 0)
                {
                    for (int i = 0; i < row.Length; i++)
                    {
                        lock (row[i])
                        {
                            try
                            {
                                row[i].BeginEdit();
                                row[i]["FirstCheck"] = "";
                            }
                            catch (Exception) { }
                            finally
                            {
                                try
                                {
                                    row[i].EndEdit();
                                    row[i].AcceptChanges();
                                }
                                catch { }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            this.Invoke(new Action(() =>
            {
                RoomListUpdate.Enabled = true;
            }));
        }


        /// <summary>
        /// One-shot refresh: the timer disables itself before repainting. Several edits that each
        /// enable it lead to one redraw on the next tick, not a repeating loop.
        /// </summary>
        private void RoomListUpdate_Tick(object sender, EventArgs e)
        {
            this.Invoke(new Action(() =>
            {
                RoomListUpdate.Enabled = false;
                ChatData.Invalidate();
                ChartUpdate();
            }));
        }

        /// <summary>
        /// Rebuilds chart1 from scratch. Series and areas are cleared and one area is added. Each
        /// distinct non-empty calc value in the Room table becomes its own stacked-bar series, with
        /// one point holding the number of rooms that have that value. Example: calc values "A",
        /// "A", "B" and empty give series A with 2 and series B with 1. The X axis is hidden, and
        /// an exception leaves the chart as far as it got.
        /// </summary>
        private void ChartUpdate()
        {
            chart1.Series.Clear();
            chart1.ChartAreas.Clear();
            try
            {

                var area = new System.Windows.Forms.DataVisualization.Charting.ChartArea("Area1");
                chart1.ChartAreas.Add(area);

                // DBNull turns into an empty string through ToString, so rooms with no calc value
                // are dropped by the Where below along with empty ones.
                foreach (var item in dataSet1.Tables["Room"].AsEnumerable().Select(Row => Row["calc"].ToString()).ToArray()
                        .Where(x => !string.IsNullOrEmpty(x))
                        .GroupBy(x => x)
                        .Select(x => new { Subj = x.Key, Count = x.Count() }))
                {
                    var series_name = item.Subj;

                    
                    // 系列的名称
                    chart1.Series.Add(series_name);
                    // The series name is the calc value itself. Distinct values map one to one to
                    // series, and Series[name] finds the series just added.
                    chart1.Series[series_name].ChartType = SeriesChartType.StackedBar;
                    

                    // 系列点的值
                    

                    chart1.Series[series_name].Points.AddY(item.Count);
                    chart1.Series[series_name].IsValueShownAsLabel = true;
                    
                }

                // 不顯示X軸
                chart1.ChartAreas[0].AxisX.Enabled = AxisEnabled.False;
            }
            catch (Exception) { }
        }

        #region コントロール類
        /// <summary>
        /// SelectAll is posted with BeginInvoke so it runs after the focus change has finished.
        /// Selecting during Enter itself can be undone by the mouse click that gave the focus. The
        /// sender is cast to TextBox.
        /// </summary>
        private void twitchJoinCh_Enter(object sender, EventArgs e)
        {
            try
            {
                this.BeginInvoke(new Action(() =>
                {
                    ((TextBox)sender).SelectAll();                
                }));
            }
            catch (Exception) { }
        }

        
        /// <summary>
        /// While isLoaded is false the handler returns without saving, so values put into controls
        /// before loading finishes are not written back. After that the whole text is stored and
        /// saved on every change.
        /// </summary>
        private void IgnoreShow_CommandList_TextChanged(object sender, EventArgs e)
        {
            if(isLoaded == false)
            {
                return;
            }
            Properties.Settings.Default.IgnoreShow_CommandList = IgnoreShow_CommandList.Text;
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Same isLoaded guard; the check state is saved as AutoCalc.
        /// </summary>
        private void AutoCalc_CheckedChanged(object sender, EventArgs e)
        {
            if (isLoaded == false)
            {
                return;
            }
            Properties.Settings.Default.AutoCalc = AutoCalc.Checked;
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Empties the Calc value of every Room row that has one, then enables the refresh timer.
        /// The chart groups rooms by this value, so it is rebuilt without them. Example: if three
        /// rooms had "A" and all are cleared, series A no longer appears.
        /// </summary>
        private void AutoCalcDel_Click(object sender, EventArgs e)
        {
            try
            {
                var row = dataSet1.Tables["Room"].AsEnumerable().Where(r => string.IsNullOrEmpty(r.Field<string>("Calc")) == false).ToArray();
                if (row.Length > 0)
                {
                    for (int i = 0; i < row.Length; i++)
                    {
                        lock (row[i])
                        {
                            try
                            {
                                row[i].BeginEdit();
                                row[i]["Calc"] = "";
                            }
                            catch (Exception) { }
                            finally
                            {
                                try
                                {
                                    row[i].EndEdit();
                                    row[i].AcceptChanges();
                                }
                                catch { }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            this.Invoke(new Action(() =>
            {
                RoomListUpdate.Enabled = true;
            }));
        }

        /// <summary>
        /// Stores both the check state and the current AutoCalcExpText text, so the expression text
        /// is saved whenever this checkbox changes.
        /// </summary>
        private void AutoCalcExp_CheckedChanged(object sender, EventArgs e)
        {
            if (isLoaded == false)
            {
                return;
            }
            Properties.Settings.Default.AutoCalcExp = AutoCalcExp.Checked;
            Properties.Settings.Default.AutoCalcExpText = AutoCalcExpText.Text;
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Timer tick that blinks IRCLogin while the button is enabled. Each tick swaps its back
        /// color between the system control color and cyan. It also clears the three connection
        /// flags and enables the connection setting controls, so they stay usable until something
        /// disables the button. Once IRCLogin is disabled, the button is painted yellow and nothing
        /// else changes.
        /// </summary>
        private void StartFlash_Tick(object sender, EventArgs e)
        {
            if (IRCLogin.Enabled == true)
            {
                IRCLogin.BackColor = IRCLogin.BackColor == SystemColors.Control ? Color.Cyan : SystemColors.Control;
                YoutubeConnected = false;
                MixerConnected = false;
                twitchConnected = false;
                twitch_chat.Enabled = true;
                YoutubeLiveSetting.Enabled = true;
                mixerSetting.Enabled = true;
                multiSetting.Enabled = true;

                return;
            }

            IRCLogin.BackColor = Color.Yellow;

        }

        /// <summary>
        /// Sets each ChatData column's visibility from its toolbar check. All checks are read on
        /// every call, so one handler can serve every toolbar item. Columns are looked up by name.
        /// </summary>
        private void RoomListColsUpdate(object sender, EventArgs e)
        {
            ChatData.Columns["ID"].Visible = tsID.Checked;
            ChatData.Columns["LastDate"].Visible = tsLastDate.Checked;
            ChatData.Columns["FirstCheck"].Visible = tsFirstTalk.Checked;
            ChatData.Columns["Count"].Visible = tsCount.Checked;
            ChatData.Columns["Language"].Visible = tsLang.Checked;
            ChatData.Columns["Nickname1"].Visible = tsNickname1.Checked;
            ChatData.Columns["Nickname2"].Visible = tsNickname2.Checked;
            ChatData.Columns["calc"].Visible = tsCalc.Checked;
        }

        /// <summary>
        /// Enter in the first box is consumed, so it adds no line break. Shift+Enter sends the text
        /// as typed; plain Enter starts a translation.
        /// </summary>
        private void InputText1_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)Keys.Return)
            {
                e.Handled = true;
                if ((Control.ModifierKeys & Keys.Shift) == Keys.Shift)
                {
                    GoSendTextOriginal_Click(sender, e);
                }
                else
                {
                    GoTranslation_Click(sender, e);
                }
            }
        }

        /// <summary>
        /// Same Enter handling for the second box: Shift+Enter sends, and plain Enter runs the
        /// reverse translation.
        /// </summary>
        private void InputText2_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)Keys.Return)
            {
                e.Handled = true;
                if ((Control.ModifierKeys & Keys.Shift) == Keys.Shift)
                {
                    GoSendText_Click(sender, e);
                }
                else
                {
                    GoReverseTrans_Click(sender, e);
                }
            }
        }

        /// <summary>
        /// Sends InputText1 to each connected service in turn: Twitch, then YouTube, then Mixer.
        /// For each one the text first goes to Procedure_ComeMessage with that account's name. It
        /// is then split into lines, trailing whitespace is trimmed and blank lines are skipped,
        /// and each remaining line goes out as its own message. Example: "hi\r\n\r\nbye " sends
        /// "hi" and "bye". Afterwards the boxes are cleared and LangList2 is restored from
        /// OldLangSelect if one was saved. Empty text or debug test mode sends nothing.
        /// </summary>
        public async void GoSendTextOriginal_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(InputText1.Text) == true) { return; }

            if (DebugTestMode.Checked) { return; }

            // 各サイトの送信で入力欄が消されるので、先に送る文を取っておく
            var sendText = InputText1.Text;

            if (twitchConnected == true)
            {
                // The last argument is true only when the method was called with a null sender.
                Procedure_ComeMessage(sendText, twitchUser.Text, sender == null);

                // Task.Run only moves to the thread pool to call Invoke, so the sending body runs
                // on the UI thread. Awaiting it means this service is finished before the next
                // branch starts.
                await Task.Run(() =>
                {
                    this.Invoke(new Action(() =>
                    {
                        var sendstrs = sendText.Replace("\r\n", "\n").Split('\n');
                        for (int i = 0; i < sendstrs.Length; i++)
                        {
                            try
                            {
                                if (sendstrs[i].TrimEnd().Length > 0)
                                {
                                    // Twitch messages go to the first joined channel. If one line
                                    // fails, the error is ignored and the next line is still sent.
                                    twitchClient.LocalUser.SendMessage(twitchClient.Channels[0].Name, sendstrs[i].TrimEnd());
                                }
                            }
                            catch { }
                        }
                        InputText1.Clear();
                        InputText2.Clear();
                        InputText1.Focus();
                        if (OldLangSelect >= 0)
                        {
                            LangList2.SelectedIndex = OldLangSelect;
                            OldLangSelect = -1;
                        }
                    }));
                });
            }

            if (YoutubeConnected == true)
            {
                // With input mode index 0 this returns from the whole method, so neither YouTube
                // nor the Mixer branch below sends anything.
                if (SelectInputMode.SelectedIndex == 0) { return; }

                Procedure_ComeMessage(sendText, Properties.Settings.Default.YoutubeUserName, sender == null);

                await Task.Run(() =>
                {
                    this.Invoke(new Action(() =>
                    {

                        var sendstrs = sendText.Replace("\r\n", "\n").Split('\n');
                        for (int i = 0; i < sendstrs.Length; i++)
                        {
                            try
                            {
                                if (sendstrs[i].TrimEnd().Length > 0)
                                {
                                    var message = new Google.Apis.YouTube.v3.Data.LiveChatMessageSnippet();
                                    var chatMessage = new Google.Apis.YouTube.v3.Data.LiveChatMessage();
                                    var tmd = new Google.Apis.YouTube.v3.Data.LiveChatTextMessageDetails();
                                    tmd.MessageText = sendstrs[i].TrimEnd();
                                    message.TextMessageDetails = tmd;
                                    message.LiveChatId = liveChatId;
                                    message.Type = "textMessageEvent";
                                    chatMessage.Snippet = message;
                                    // Each line becomes a textMessageEvent snippet for liveChatId,
                                    // inserted with the snippet part. The request task is not
                                    // awaited, so the next line starts without waiting for this
                                    // one to finish.
                                    youtubeService.LiveChatMessages.Insert(chatMessage, "snippet").ExecuteAsync();
                                }
                            }
                            catch { }
                        }
                        InputText1.Clear();
                        InputText2.Clear();
                        InputText1.Focus();
                        if (OldLangSelect >= 0)
                        {
                            LangList2.SelectedIndex = OldLangSelect;
                            OldLangSelect = -1;
                        }
                    }));
                });
            }

            if (MixerConnected == true)
            {
                Procedure_ComeMessage(sendText, Properties.Settings.Default.MixerUserName, sender == null);

                await Task.Run(() =>
                {
                    this.Invoke(new Action(() =>
                    {

                        var sendstrs = sendText.Replace("\r\n", "\n").Split('\n');
                        for (int i = 0; i < sendstrs.Length; i++)
                        {
                            try
                            {
                                if (sendstrs[i].TrimEnd().Length > 0)
                                {
                                    mixer.SendMessageAsync(sendstrs[i].TrimEnd());
                                }
                            }
                            catch { }
                        }
                        InputText1.Clear();
                        InputText2.Clear();
                        InputText1.Focus();
                        if (OldLangSelect >= 0)
                        {
                            LangList2.SelectedIndex = OldLangSelect;
                            OldLangSelect = -1;
                        }
                        // Only the Mixer branch signals waitTrans, after its boxes are cleared.
                        waitTrans.Set();
                    }));
                });
            }

        }
        #endregion

        #region 部屋リスト削除

        /// <summary>
        /// Removes every Room row whose ID matches a selected ChatData row, then enables the
        /// refresh timer. Each ID's rows are found by a scan and removed from the table, with
        /// BeginEdit before and EndEdit and AcceptChanges after, as in the other edits. Nothing
        /// happens when no row is selected.
        /// </summary>
        private void DelRoomItem_Click(object sender, EventArgs e)
        {
            if (ChatData.SelectedRows.Count > 0)
            {
                try
                {
                    // 削除で選択行がずれるので、先に選択された ID を取っておく
                    var ids = ChatData.SelectedRows.Cast<DataGridViewRow>().Select(r => r.Cells["ID"].Value.ToString()).ToArray();
                    for (int i = ids.Length-1; i >= 0; i--)
                    {
                        // Every row with this ID is removed, so duplicate IDs all go in one pass.
                        var row = dataSet1.Tables["Room"].AsEnumerable().Where(r => r.Field<string>("ID") == ids[i]).ToArray();
                        if (row.Length > 0)
                        {
                            for(int j=0;j < row.Length; j++)
                            {
                                try
                                {
                                    row[j].BeginEdit();
                                    dataSet1.Tables["Room"].Rows.Remove(row[j]);
                                }
                                catch (Exception) { }
                                finally
                                {
                                    try
                                    {
                                        row[j].EndEdit();
                                        row[j].AcceptChanges();
                                    }
                                    catch { }
                                }
                            }
                        }
                    }
                }
                catch (Exception) { }
                this.Invoke(new Action(() =>
                {
                    RoomListUpdate.Enabled = true;
                }));
            }
        }

        /// <summary>
        /// Asks for a user ID in InputDialog. A Room row is added only when the dialog returned OK
        /// and no Room row has that ID yet. The new row gets the current time, a count of 0, both
        /// nicknames set to the ID and the FirstCheck marker, and is added under a lock on the
        /// table. Cancel or a duplicate ID adds nothing and shows no message.
        /// </summary>
        private void AddRoomItem_Click(object sender, EventArgs e)
        {
            using (var df = new InputDialog())
            {
                df.Text = Properties.Resources.MSG_ADD_USERID;
                var NewID = df.ShowViewS("");
                if ((df.DialogRet == DialogResult.OK) && (dataSet1.Tables["Room"].AsEnumerable().Where(row => row.Field<string>("ID") == NewID).ToArray().Length==0))
                {
                    try
                    {
                        var row = dataSet1.Tables["Room"].NewRow();
                        row["ID"] = NewID;
                        row["LastDate"] = DateTime.Now;
                        row["Count"] = 0;
                        row["NickName1"] = NewID;
                        row["NickName2"] = NewID;
                        row["FirstCheck"] = "●";
                        lock (dataSet1.Tables["Room"])
                        {
                            dataSet1.Tables["Room"].Rows.Add(row);
                        }

                    }
                    catch (Exception) { }
                }
            }
        }
        #endregion

        #region 部屋リスト読み込み保存

        /// <summary>
        /// Replaces the Room data with the XML file from RoomDataPath. Before the read, the
        /// join-channel box and the load button are disabled and the save button is enabled.
        /// AnanlyzePanel is enabled afterwards even when the read fails, because errors are caught
        /// and dropped.
        /// </summary>
        private void btLoadRoomData_Click(object sender, EventArgs e)
        {
            twitchJoinCh.Enabled = false;
            btLoadRoomData.Enabled = false;
            btRoomDataSave.Enabled = true;
            try
            {
                // Clearing first means the file's rows replace the current ones instead of being
                // added to them.
                dataSet1.Clear();
                String file_path = RoomDataPath();
                try
                {
                    // BeginLoadData turns off notifications, index upkeep and constraint checks
                    // for the bulk read. EndLoadData in finally turns them back on even if ReadXml
                    // throws.
                    foreach (DataTable tbl in dataSet1.Tables)
                    {
                        tbl.BeginLoadData();
                    }
                    
                    dataSet1.ReadXml(file_path, XmlReadMode.Auto);
                }
                finally
                {
                    foreach (DataTable tbl in dataSet1.Tables)
                    {
                        tbl.EndLoadData();
                    }
                }
            }
            catch (Exception) { }
            AnanlyzePanel.Enabled = true;
        }

        private void btRoomDataSave_Click(object sender, EventArgs e)
        {
            // Saving is done entirely by SaveRoomData.
            SaveRoomData();
        }


        #endregion

        /// <summary>
        /// Escape works in two steps. The first press clears InputText1 and sets isESC_pushed1. A
        /// second press in a row clears both boxes and restores LangList2 from OldLangSelect if one
        /// was saved. Any other key released in between clears the flag, so Escape, a letter,
        /// Escape counts as two first presses.
        /// </summary>
        private void InputText1_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                if (isESC_pushed1)
                {
                    InputText1.Text = "";
                    InputText2.Text = "";
                    isESC_pushed1 = false;
                    if (OldLangSelect >= 0)
                    {
                        LangList2.SelectedIndex = OldLangSelect;
                        OldLangSelect = -1;
                    }

                }
                else
                {
                    InputText1.Text = "";
                    isESC_pushed1 = true;
                }
            }
            else
            {
                isESC_pushed1 = false;
            }
        }

        /// <summary>
        /// Works like InputText1_KeyUp for the second box, with its own flag isESC_pushed2. The
        /// first Escape clears only InputText2.
        /// </summary>
        private void InputText2_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                if (isESC_pushed2)
                {
                    InputText1.Text = "";
                    InputText2.Text = "";
                    isESC_pushed2 = false;
                    if (OldLangSelect >= 0)
                    {
                        LangList2.SelectedIndex = OldLangSelect;
                        OldLangSelect = -1;
                    }

                }
                else
                {
                    InputText2.Text = "";
                    isESC_pushed2 = true;
                }
            }
            else
            {
                isESC_pushed2 = false;
            }
        }

        private void ChatLog_Click(object sender, EventArgs e)
        {
            if (ChatLog.SelectedRows.Count > 0)
            {
                if (ChatDataList.Count == ChatLog.Rows.Count)
                {
                    var row = ChatDataList[ChatLog.SelectedRows[0].Index];
                    if (row != null)
                    {
                        InputText1.Text = "@"+row.ID+" ";
                        InputText2.Text = "@" + row.ID + " ";
                    }
                }
            }
        }

        #region 色えらび

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
        }
        /// <summary>
        /// The background is never painted: this override neither paints nor calls the base method.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
        }

        /// <summary>
        /// Saves the AllViewMode menu check and switches the layout. When checked, tabs move to the
        /// bottom, the analysis panel, both text panels and their splitters are hidden, and
        /// SidePanel docks at the bottom, 48 pixels high. When unchecked, tabs go back to the top,
        /// those panels are shown again, and SidePanel docks on the left, 48 pixels wide.
        /// </summary>
        private void mnu_AllViewMode_Click(object sender, EventArgs e)
        {
            Properties.Settings.Default.AllViewMode = mnu_AllViewMode.Checked;
            Properties.Settings.Default.Save();

            if (mnu_AllViewMode.Checked)
            {
                MainTab.Alignment = TabAlignment.Bottom;
                AnanlyzePanel.Visible = false;
                ActivePanelSplit.Visible = false;
                SidePanel.Dock = DockStyle.Bottom;
                SidePanel.Height = 48;
                TransTextPanel.Visible = false;
                TransSplit.Visible = false;
                OriginalTextPanel.Visible = false;
                OriginalSplit.Visible = false;
            }
            else
            {
                MainTab.Alignment = TabAlignment.Top;
                AnanlyzePanel.Visible = true;
                ActivePanelSplit.Visible = true;
                SidePanel.Dock = DockStyle.Left;
                SidePanel.Width = 48;
                OriginalSplit.Visible = true;
                OriginalTextPanel.Visible = true;
                TransSplit.Visible = true;
                TransTextPanel.Visible = true;

            }


        }

        /// <summary>
        /// Shared handler for four color menu items, chosen by comparing sender. Each opens
        /// colorDialog1 on the stored color and stores the choice on OK. Only the two back colors
        /// set ChgSet, which recolors the first cell of every existing ChatLog row. The fore color
        /// is applied to ChatLog at once, and the translation color is only stored. Settings are
        /// saved even when the dialog was canceled.
        /// </summary>
        private void mnu_BackColor_odd_Click(object sender, EventArgs e)
        {

            bool ChgSet = false;
            if (sender == mnu_BackColor_odd)
            {
                colorDialog1.Color = Properties.Settings.Default.BackColor_Odd;
                if (colorDialog1.ShowDialog() == DialogResult.OK)
                {
                    Properties.Settings.Default.BackColor_Odd = colorDialog1.Color;
                    ChgSet = true;
                }
            }
            if (sender == mnu_BackColor_even)
            {
                colorDialog1.Color = Properties.Settings.Default.BackColor_Even;
                if (colorDialog1.ShowDialog() == DialogResult.OK)
                {
                    Properties.Settings.Default.BackColor_Even = colorDialog1.Color;
                    ChgSet = true;
                }
            }
            if (sender == mnu_ForeColor)
            {
                colorDialog1.Color = Properties.Settings.Default.ForeColor_ChatLog;
                if (colorDialog1.ShowDialog() == DialogResult.OK)
                {
                    Properties.Settings.Default.ForeColor_ChatLog = colorDialog1.Color;
                    ChatLog.ForeColor = colorDialog1.Color;
                }
            }
            if (sender == mnu_TransColor)
            {
                colorDialog1.Color = Properties.Settings.Default.TransColor_ChatLog;
                if (colorDialog1.ShowDialog() == DialogResult.OK)
                {
                    Properties.Settings.Default.TransColor_ChatLog = colorDialog1.Color;
                }
            }

            if (ChgSet)
            {
                for (int i = 0; i < ChatLog.Rows.Count; i++)
                {
                    // Row colors alternate by index, starting with even: row 0 gets
                    // BackColor_Even, row 1 BackColor_Odd, row 2 BackColor_Even.
                    ChatLog.Rows[i].Cells[0].Style.BackColor = i % 2 == 0 ? Properties.Settings.Default.BackColor_Even : Properties.Settings.Default.BackColor_Odd;
                }
            }
            Properties.Settings.Default.Save();
        }
        #endregion

        private void ChatLog_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (ChatLog.SelectedRows.Count > 0)
            {
                if (ChatDataList.Count == ChatLog.Rows.Count)
                {
                    var row = ChatDataList[ChatLog.SelectedRows[0].Index];
                    if (row != null)
                    {
                        InputText1.Text = "@" + row.ID + " ";
                        InputText2.Text = "@" + row.ID + " ";

                        var lkey = row.Language;
                        var lrecode1 = LangKeyList_go.IndexOf(lkey);
                        var lrecode2 = LangKeyList_ms.IndexOf(lkey);
                        var lrecode3 = LangKeyList_DL.IndexOf(lkey);
                        var lrecode4 = LangKeyList_Watson.IndexOf(lkey);
                        if (lrecode1 >= 0 && (LangList1.SelectedIndex != lrecode1))
                        {
                            if (OldLangSelect < 0) { OldLangSelect = LangList2.SelectedIndex; }
                            LangList2.SelectedIndex = lrecode1;
                            return;
                        }
                        else if (lrecode2 >= 0 && (LangList1.SelectedIndex != lrecode2))
                        {
                            if (OldLangSelect < 0) { OldLangSelect = LangList2.SelectedIndex; }
                            LangList2.SelectedIndex = lrecode2;
                            return;
                        }
                        else if (lrecode3 >= 0 && (LangList1.SelectedIndex != lrecode3))
                        {
                            if (OldLangSelect < 0) { OldLangSelect = LangList2.SelectedIndex; }
                            LangList2.SelectedIndex = lrecode3;
                            return;
                        }         
                        else if (lrecode4 >= 0 && (LangList1.SelectedIndex != lrecode4))
                        {
                            if (OldLangSelect < 0) { OldLangSelect = LangList2.SelectedIndex; }
                            LangList2.SelectedIndex = lrecode4;
                            return;
                        }
                    }
                    //選択状態は解除しておく
                    ChatLog.ClearSelection();
                }
            }
        }
    }
}
