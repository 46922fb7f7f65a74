/*
 * Restores and saves the user's settings for the main form through the application Settings store,
 * and handles the related events. Setting_Load copies each stored value onto its control, reads
 * User.dat into dataSet2, and sets isLoaded last. Until then, the change handlers here return
 * early, so the assignments made during loading are not written back. After that, each handler
 * copies the changed control's value into Settings and usually calls Save. API keys and some
 * credentials are kept as digit strings made by YukarinetteEnc and turned back into text by
 * YukarinetteDist. SendVoice sends message text to a local listener, either over raw TCP or over
 * HTTP.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Drawing;


using IronPython.Hosting;
using Microsoft.Scripting.Hosting;
using Minovel_CommonLib;

namespace TwiChaDash
{
    public partial class JoinerMain : Form
    {
        /// <summary>
        /// Fills every control from Settings and then loads the user table. The settings block is
        /// wrapped in one try, so an exception stops the remaining assignments in that block.
        /// User.dat is still read afterwards, and isLoaded is still set at the end.
        /// </summary>
        public void Setting_Load()
        {

            // isUpgraded is false in a newly created settings store. Upgrade pulls values from the
            // store of a previous application version. Setting the flag and saving stops this from
            // repeating on later starts. If Upgrade fails, the flag stays false, so it is tried
            // again on the next start.
            if (TwiChaDash.Properties.Settings.Default.isUpgraded == false)
            {

                try
                {
                    TwiChaDash.Properties.Settings.Default.Upgrade();
                    TwiChaDash.Properties.Settings.Default.isUpgraded = true;
                    TwiChaDash.Properties.Settings.Default.Save();
                }
                catch
                {
                    // ignore
                }
            }

            try
            {
                twitchServer.Text = TwiChaDash.Properties.Settings.Default.twitchServer;
                twitchPort.Value = TwiChaDash.Properties.Settings.Default.twitchPort;
                // The stored value is a string of three-digit groups. A group that is not a number
                // from 0 to 255 makes byte.Parse throw, and that skips every assignment below in
                // this block.
                twitchPassword.Text = YukarinetteDist(TwiChaDash.Properties.Settings.Default.twitchPassword, "KanakO");
                twitchUser.Text = TwiChaDash.Properties.Settings.Default.twitchUser;
                DisplayedTranslatedText.Checked = TwiChaDash.Properties.Settings.Default.DisplayedTranslatedText;
                twitchJoinCh.Text = TwiChaDash.Properties.Settings.Default.twitchJoinCh;
                youtubeJoinCh.Text = TwiChaDash.Properties.Settings.Default.youtubeJoinCh;
                mixerJoinCh.Text = TwiChaDash.Properties.Settings.Default.mixerJoinCh;
                muitiChName.Text = TwiChaDash.Properties.Settings.Default.muitiChName;
                ChatLog.Font = TwiChaDash.Properties.Settings.Default.ChatLogFont;
                InputText1.Font = TwiChaDash.Properties.Settings.Default.InputText1Font;
                InputText2.Font = TwiChaDash.Properties.Settings.Default.InputText2Font;
                // Setting SelectedIndex raises the change events while isLoaded is still false.
                // Handlers such as cb_SelectEngine_SelectedIndexChanged then update enabled states
                // but skip saving.
                cb_SelectEngine.SelectedIndex = TwiChaDash.Properties.Settings.Default.cb_SelectEngine;
                DisplayedOriginalText.Checked = TwiChaDash.Properties.Settings.Default.DisplayedOriginalText;
                // API keys are decoded with the key string passed here. It has to match the key
                // that was used when the value was encoded.
                ChangeAPIKey_Google.Text = YukarinetteDist(TwiChaDash.Properties.Settings.Default.ChangeAPIKey_Google, "Kanako");
                ChangeAPIKey_MS.Text = YukarinetteDist(TwiChaDash.Properties.Settings.Default.ChangeAPIKey_MS, "Kanako");
                ChangeAPIKey_DeepL.Text = YukarinetteDist(TwiChaDash.Properties.Settings.Default.ChangeAPIKey_DeepL, "Kanako");
                ChangeAPIKey_GoogleYoutube.Text = YukarinetteDist(TwiChaDash.Properties.Settings.Default.ChangeAPIKey_GoogleYoutube, "Kanako");
                MixerAccessKey.Text = YukarinetteDist(TwiChaDash.Properties.Settings.Default.MixerAccessKey, "KanakO");

                ChangeAPIKey_Watson.Text = YukarinetteDist(TwiChaDash.Properties.Settings.Default.ChangeAPIKey_Watson, "Kanako");
                ChangeAPIInst_Watson.Text = TwiChaDash.Properties.Settings.Default.ChangeAPIInst_Watson;

                YoutubeUserName.Text = TwiChaDash.Properties.Settings.Default.YoutubeUserName;
                MixerUserName.Text = TwiChaDash.Properties.Settings.Default.MixerUserName;

                SendBoyomichan_Before.Checked = TwiChaDash.Properties.Settings.Default.SendBoyomichan_Before;
                SendBoyomichan_After.Checked = TwiChaDash.Properties.Settings.Default.SendBoyomichan_After;

                BouyomiVoice_Before.Value = TwiChaDash.Properties.Settings.Default.BouyomiVoice_Before;
                BouyomiVoice_After.Value = TwiChaDash.Properties.Settings.Default.BouyomiVoice_After;

                DisplayedOriginalText.Checked = TwiChaDash.Properties.Settings.Default.DisplayedOriginalText;
                DisplayedTranslatedText.Checked = TwiChaDash.Properties.Settings.Default.DisplayedTranslatedText;
                IgnoreShow_Command.Checked = TwiChaDash.Properties.Settings.Default.IgnoreShow_Command;
                IgnoreShow_CompareAB.Checked = TwiChaDash.Properties.Settings.Default.IgnoreShow_CompareAB;
                IgnoredUser.Text = TwiChaDash.Properties.Settings.Default.IgnoredUser;

                IgnoreShow_Tag.Checked = TwiChaDash.Properties.Settings.Default.IgnoreShow_Tag;
                SpeakUserName.Checked = TwiChaDash.Properties.Settings.Default.SpeakUserName;

                Title_Original.Text = TwiChaDash.Properties.Settings.Default.Title_Original;
                Title_Trans.Text = TwiChaDash.Properties.Settings.Default.Title_Trans;

                CustomDicFromFile.Text = TwiChaDash.Properties.Settings.Default.CustomDicFromFile;

                tsID.Checked = TwiChaDash.Properties.Settings.Default.tsID;
                tsLastDate.Checked = TwiChaDash.Properties.Settings.Default.tsLastDate;
                tsFirstTalk.Checked = TwiChaDash.Properties.Settings.Default.tsFirstTalk;
                tsCount.Checked = TwiChaDash.Properties.Settings.Default.tsCount;
                tsLang.Checked = TwiChaDash.Properties.Settings.Default.tsLang;
                tsNickname1.Checked = TwiChaDash.Properties.Settings.Default.tsNickname1;
                tsNickname2.Checked = TwiChaDash.Properties.Settings.Default.tsNickname2;
                tsCalc.Checked = TwiChaDash.Properties.Settings.Default.tsCalc;
                // The method index is restored before BouyomiPort. The port-resetting branch in
                // SendBoyomichan_CheckedChanged is skipped during loading, so the saved port at
                // the later line is what remains.
                BouyoumiMethod.SelectedIndex = TwiChaDash.Properties.Settings.Default.BouyoumiMethod;
                mnu_AllViewMode.Checked = TwiChaDash.Properties.Settings.Default.AllViewMode;
                ChatLog.ForeColor = TwiChaDash.Properties.Settings.Default.ForeColor_ChatLog;
                ReplaceMention.Checked = TwiChaDash.Properties.Settings.Default.ReplaceMention;
                SendBoyomichan.Checked = TwiChaDash.Properties.Settings.Default.SendBoyomichan;
                BouyomiPort.Value = TwiChaDash.Properties.Settings.Default.BouyomiPort;
                SelectAzureRegion.Text = TwiChaDash.Properties.Settings.Default.SelectAzureRegion;
                MaxViewLine.Value = TwiChaDash.Properties.Settings.Default.MaxViewLine;
                NoTranslate_withHiragana.Checked = TwiChaDash.Properties.Settings.Default.NoTranslate_withHiragana;
                NoTranslate_withLang.Checked = TwiChaDash.Properties.Settings.Default.NoTranslate_withLang;
                UserMemoText.BackColor = TwiChaDash.Properties.Settings.Default.UserMemoTextBackColor;
                UserMemoText.ForeColor = TwiChaDash.Properties.Settings.Default.UserMemoTextForeColor;
                UserMemoText.Font = TwiChaDash.Properties.Settings.Default.UserMemoTextFont;
                ChatData.BackColor = TwiChaDash.Properties.Settings.Default.ChatDataBackColor;
                ChatData.ForeColor = TwiChaDash.Properties.Settings.Default.ChatDataForeColor;
                ChatData.Font = TwiChaDash.Properties.Settings.Default.ChatDataFont;
                mnu_ShowName.Checked = TwiChaDash.Properties.Settings.Default.mnu_ShowName;
                mnu_ShowTime.Checked = TwiChaDash.Properties.Settings.Default.mnu_ShowTime;
                mnu_ShowLang.Checked = TwiChaDash.Properties.Settings.Default.mnu_ShowLang;
                mnu_ShowID.Checked = TwiChaDash.Properties.Settings.Default.mnu_ShowID;
                selectPlatform.SelectedIndex = TwiChaDash.Properties.Settings.Default.selectPlatform;
                SelectInputMode.SelectedIndex = TwiChaDash.Properties.Settings.Default.SelectInputMode;

                ChatLog.Font = TwiChaDash.Properties.Settings.Default.ChatLogFont;
                // The grid draws its cells with DefaultCellStyle, so the font is set there as well
                // as on the control.
                ChatLog.DefaultCellStyle.Font = TwiChaDash.Properties.Settings.Default.ChatLogFont;

                InputText1.Font = TwiChaDash.Properties.Settings.Default.InputText1Font;
                InputText2.Font = TwiChaDash.Properties.Settings.Default.InputText2Font;

                ChatData.DefaultCellStyle.Font = Properties.Settings.Default.ChatDataFont;
                UserMemoText.Font = Properties.Settings.Default.UserMemoTextFont;

                // The saved width may be larger than the current window. JoinerMain_Resize shrinks
                // it to fit when the form is resized.
                AnanlyzePanel.Width = Properties.Settings.Default.AnanlyzePanelWidth;
                IgnoreShow_CommandList.Text = Properties.Settings.Default.IgnoreShow_CommandList;
                AutoCalc.Checked = Properties.Settings.Default.AutoCalc;
                AutoCalcExpText.Text = Properties.Settings.Default.AutoCalcExpText;
                AutoCalcExp.Checked = Properties.Settings.Default.AutoCalcExp;
                InputText1.ForeColor = Properties.Settings.Default.ForeColor_Text1;
                InputText2.ForeColor = Properties.Settings.Default.ForeColor_Text2;
                InputText1.BackColor = Properties.Settings.Default.BackColor_Text1;
                InputText2.BackColor = Properties.Settings.Default.BackColor_Text2;
                HttpInterfacePort.Value = Properties.Settings.Default.HttpInterfacePort;
                HttpInterface.Checked = Properties.Settings.Default.HttpInterface;
                enableCustomeAppPath.Text = Properties.Settings.Default.enableCustomeAppPath;
                enableCustomeApp.Checked = Properties.Settings.Default.enableCustomeApp;
                try
                {
                    // ChatDataIndex is a JSON object keyed by column header text. The key with
                    // suffix _pos holds the display index, and the key with suffix _en holds
                    // visibility. For example, {"Name_pos":2,"Name_en":false} moves a column
                    // headed Name to display position 2 and hides it. Columns with no _pos entry
                    // keep their designer order.
                    string org = Properties.Settings.Default.ChatDataIndex;
                    var jsConv = new JsonConverter();
                    jsConv.Text = org;
                    var items = jsConv.Item;
                    for (int j = 0; j < ChatData.ColumnCount; j++)
                    {
                        if (jsConv.ContainsKey(ChatData.Columns[j].HeaderText + "_pos"))
                        {
                            // The cast unboxes the value as a long before narrowing it. This only
                            // works if the converter stores JSON numbers as long values.
                            int col = (int)(long)items[ChatData.Columns[j].HeaderText + "_pos"];
                            // If either assignment fails, for example because the display index is
                            // out of range or the _en value is missing or not a bool, only this
                            // column is skipped.
                            try
                            {
                                ChatData.Columns[j].DisplayIndex = col;
                                ChatData.Columns[j].Visible = (bool)items[ChatData.Columns[j].HeaderText + "_en"];
                            }
                            catch
                            {
                                // ignore
                            }
                        }
                    }

                }
                catch { }

                // The saved bounds are used only if they overlap the working area of some screen.
                // A window saved on a monitor that is no longer connected keeps its default
                // position. WindowState is restored either way.
                if (isVisibleScreen(Properties.Settings.Default.Bounds))
                    this.Bounds = Properties.Settings.Default.Bounds;
                WindowState = Properties.Settings.Default.WindowState;

                // MultiPFCheckState is a bit mask in which bit i means item i is checked. For
                // example, 5 (binary 101) checks items 0 and 2 and clears the others. A uint shift
                // uses only the low five bits of i, so an item at index 32 would read bit 0 again.
                uint val = Properties.Settings.Default.MultiPFCheckState;
                for (int i = 0; i < selectPlatformMulti.Items.Count; i++)
                {
                    uint compStr = (uint)1 << i;
                    selectPlatformMulti.SetItemChecked(i, (val & compStr) != 0);
                }
            }
            catch (Exception ex) { }
            // User.dat

            try
            {
                // The set is cleared first, so a missing or unreadable file leaves it empty rather
                // than holding old rows. The catch below swallows that failure.
                dataSet2.Clear();
                string fp = System.IO.Path.Combine(Data_Path, "User.dat");
                try
                {
                    // BeginLoadData turns off notifications, index upkeep and constraints while
                    // rows are read. The finally block always calls EndLoadData, so the tables are
                    // not left in load mode when ReadXml throws.
                    foreach (System.Data.DataTable item in dataSet2.Tables)
                        item.BeginLoadData();
                    // With XmlReadMode.Auto, the schema is taken from the file, or inferred from
                    // the data if the file holds none.
                    dataSet2.ReadXml(fp, System.Data.XmlReadMode.Auto);
                }
                finally
                {
                    foreach (System.Data.DataTable item in dataSet2.Tables)
                        item.EndLoadData();
                }
            }
            catch (System.Exception) { }

            // Set only after every control is filled. From here on, the change handlers persist
            // what the user edits.
            isLoaded = true;
        }
        /// <summary>
        /// Returns the current check state of a multi-platform item. An index outside the item list
        /// makes the CheckedListBox throw.
        /// </summary>
        private bool PFSelected(int index)
        {
            return selectPlatformMulti.GetItemChecked(index);
        }

        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Hands the address to Process.Start so the page opens outside the application.
            System.Diagnostics.Process.Start("https://www.tools.example/twichadash/");
        }

        private void linkLabel2_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            System.Diagnostics.Process.Start("https://twitter.com/example_author");
        }


        /* ///////////////////////////// */
        // フォント設定ダイアログ

        private void SelectFont_Click(object sender, EventArgs e)
        {
            // Picks which control's font to edit from whichever of five controls has focus. If
            // none of them is active, mode stays 0. The dialog then opens with its previous font,
            // and no control is changed.
            int mode = 0;
            if (this.ActiveControl == ChatLog)
            {
                mode = 1;
            }
            if (this.ActiveControl == InputText1)
            {
                mode = 2;
            }
            if (this.ActiveControl == InputText2)
            {
                mode = 3;
            }
            if (this.ActiveControl == ChatData)
            {
                mode = 4;
            }
            if (this.ActiveControl == UserMemoText)
            {
                mode = 5;
            }

            if (mode == 1) fontDialog1.Font = ChatLog.Font;
            if (mode == 2) fontDialog1.Font = InputText1.Font;
            if (mode == 3) fontDialog1.Font = InputText2.Font;
            if (mode == 4) fontDialog1.Font = ChatData.DefaultCellStyle.Font;
            if (mode == 5) fontDialog1.Font = UserMemoText.Font;

            // On OK, the chosen font goes only to the control selected by mode. The chat grids get
            // it on both DefaultCellStyle and the control itself.
            if (fontDialog1.ShowDialog() == DialogResult.OK)
            {
                if (mode == 1)
                {
                    ChatLog.DefaultCellStyle.Font = fontDialog1.Font;
                    ChatLog.Font = fontDialog1.Font;
                }
                if (mode == 2)
                {
                    InputText1.Font = fontDialog1.Font;
                }
                if (mode == 3)
                {
                    InputText2.Font = fontDialog1.Font;
                }
                if (mode == 4)
                {
                    ChatData.DefaultCellStyle.Font = fontDialog1.Font;
                    ChatData.Font = fontDialog1.Font;
                }
                if (mode == 5)
                {
                    UserMemoText.Font = fontDialog1.Font;
                }

                // All five fonts are copied back each time, whether they changed or not. Nothing
                // here calls Save, so they are written when a later Save runs, such as the one in
                // Setting_Save on closing.
                TwiChaDash.Properties.Settings.Default.ChatLogFont = ChatLog.Font;
                TwiChaDash.Properties.Settings.Default.InputText1Font = InputText1.Font;
                TwiChaDash.Properties.Settings.Default.InputText2Font = InputText2.Font;
                TwiChaDash.Properties.Settings.Default.ChatDataFont = ChatData.DefaultCellStyle.Font;
                TwiChaDash.Properties.Settings.Default.UserMemoTextFont = UserMemoText.Font;
            }
        }



        /* ///////////////////////////// */

        private void JoinerMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            // チャンネル情報を終了処理に移動
            if (AnanlyzePanel.Enabled)
            {
                // Room data is stored only while AnanlyzePanel is enabled. The order is room data
                // first, then settings, and only then logout from any connected platform.
                SaveRoomData();
            }

            Setting_Save();
            if (twitchConnected || YoutubeConnected || MixerConnected)
            {
                IRCLogout_Click(sender, e);
            }
        }

        /* ///////////////////////////// */

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal string YukarinetteEnc(string byt, string key)
        {
            // Each character becomes one ASCII byte, and characters outside ASCII become '?'. Each
            // byte is XORed with the key byte at keyPos minus one. keyPos runs from 1 up to the
            // key length and then wraps back to 1, so the key repeats. With a six-byte key, an
            // eight-byte input uses key bytes 0 to 5 and then 0 and 1.
            byte[] byt2 = Encoding.ASCII.GetBytes(byt);
            byte[] key2 = Encoding.ASCII.GetBytes(key);

            int keyPos = 0;
            string s = "";
            for (int i = 0; i < byt2.Length; i++)
            {
                if (keyPos < key2.Length)
                {
                    keyPos++;
                }
                else
                {
                    keyPos = 1;
                }
                byt2[i] = (byte)(byt2[i] ^ key2[keyPos - 1]);

                // Each result byte is written as exactly three decimal digits, so the output is
                // three times the input length. For example, a byte that XORs to 97 adds "097".
                s = s + string.Format("{0:000}", byt2[i]);
            }
            return s;
        }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal string YukarinetteDist(string byt, string key)
        {
            byte[] key2 = Encoding.ASCII.GetBytes(key);

            // Reverses YukarinetteEnc. It splits the text into three-character groups, and any
            // leftover characters at the end are ignored. It parses each group as a byte and XORs
            // it with the same repeating key. Since XOR undoes itself, decoding the output of
            // YukarinetteEnc with the same key gives back the original ASCII text.
            byte[] byt2 = new byte[byt.Length / 3];
            for (int i = 0; i < byt.Length / 3; i++)
            {
                byt2[i] = byte.Parse(byt.Substring(i * 3, 3));
            }

            int keyPos = 0;
            for (int i = 0; i < byt2.Length; i++)
            {
                if (keyPos < key2.Length)
                {
                    keyPos++;
                }
                else
                {
                    keyPos = 1;
                }
                byt2[i] = (byte)(byt2[i] ^ key2[keyPos - 1]);
            }

            // Byteにしていた場合は文字列に
            string s = System.Text.Encoding.ASCII.GetString(byt2);
            // A byte of 128 or more, which comes from a mismatched key, decodes to '?' rather than
            // failing.
            return s;
        }
        /* ///////////////////////////// */


        private void ChangeAPIKey_Google_TextChanged(object sender, EventArgs e)
        {
            // One handler is shared by several text boxes, and sender decides which setting to
            // update. The API keys are stored encoded, while the region, the Watson instance and
            // the user names are stored as plain text. Save runs on every text change.
            if (!isLoaded) return;

            if (sender == ChangeAPIKey_Google)
            {
                TwiChaDash.Properties.Settings.Default.ChangeAPIKey_Google = YukarinetteEnc(ChangeAPIKey_Google.Text, "Kanako");
            }
            if (sender == ChangeAPIKey_MS)
            {
                TwiChaDash.Properties.Settings.Default.ChangeAPIKey_MS = YukarinetteEnc(ChangeAPIKey_MS.Text, "Kanako");
            }
            if (sender == ChangeAPIKey_DeepL)
            {
                TwiChaDash.Properties.Settings.Default.ChangeAPIKey_DeepL = YukarinetteEnc(ChangeAPIKey_DeepL.Text, "Kanako");
            }
            if (sender == ChangeAPIKey_GoogleYoutube)
            {
                TwiChaDash.Properties.Settings.Default.ChangeAPIKey_GoogleYoutube = YukarinetteEnc(ChangeAPIKey_GoogleYoutube.Text, "Kanako");
            }
            if (sender == SelectAzureRegion)
            {
                TwiChaDash.Properties.Settings.Default.SelectAzureRegion = SelectAzureRegion.Text;
            }
            if (sender == ChangeAPIKey_Watson)
            {
                TwiChaDash.Properties.Settings.Default.ChangeAPIKey_Watson = YukarinetteEnc(ChangeAPIKey_Watson.Text, "Kanako");
            }
            if (sender == ChangeAPIInst_Watson)
            {
                TwiChaDash.Properties.Settings.Default.ChangeAPIInst_Watson = ChangeAPIInst_Watson.Text;
            }
            if (sender == YoutubeUserName)
            {
                TwiChaDash.Properties.Settings.Default.YoutubeUserName = YoutubeUserName.Text;
            }
            if (sender == MixerUserName)
            {
                TwiChaDash.Properties.Settings.Default.MixerUserName = MixerUserName.Text;
            }

            TwiChaDash.Properties.Settings.Default.Save();
        }

        private void cb_SelectEngine_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Each key box is enabled when either engine selector picks its engine: index 1 for
            // Google, 2 for MS together with the Azure region, 3 for DeepL, and 4 for Watson with
            // its instance. This runs before the isLoaded check, so the enabled state is also
            // correct during loading.
            ChangeAPIKey_Google.Enabled = (cb_SelectEngine.SelectedIndex == 1 || cb_SelectEngine2.SelectedIndex == 1);
            ChangeAPIKey_MS.Enabled = (cb_SelectEngine.SelectedIndex == 2 || cb_SelectEngine2.SelectedIndex == 2);
            SelectAzureRegion.Enabled = (cb_SelectEngine.SelectedIndex == 2 || cb_SelectEngine2.SelectedIndex == 2);
            ChangeAPIKey_DeepL.Enabled = (cb_SelectEngine.SelectedIndex == 3 || cb_SelectEngine2.SelectedIndex == 3);
            ChangeAPIKey_Watson.Enabled = (cb_SelectEngine.SelectedIndex == 4 || cb_SelectEngine2.SelectedIndex == 4);
            ChangeAPIInst_Watson.Enabled = (cb_SelectEngine.SelectedIndex == 4 || cb_SelectEngine2.SelectedIndex == 4);
            if (!isLoaded) return;

            // Both selectors are saved together, whichever one raised the event.
            TwiChaDash.Properties.Settings.Default.cb_SelectEngine = cb_SelectEngine.SelectedIndex;
            TwiChaDash.Properties.Settings.Default.cb_SelectEngine2 = cb_SelectEngine2.SelectedIndex;
            TwiChaDash.Properties.Settings.Default.Save();
        }

        private void DisplayedOriginalText_CheckedChanged(object sender, EventArgs e)
        {
            // One handler is shared by check boxes, menu items, and the dictionary-path and
            // ignored-user text boxes. Only the setting that matches sender is updated before
            // Save.
            if (!isLoaded) return;

            if (sender == DisplayedOriginalText)
                TwiChaDash.Properties.Settings.Default.DisplayedOriginalText = DisplayedOriginalText.Checked;
            if (sender == DisplayedTranslatedText)
                TwiChaDash.Properties.Settings.Default.DisplayedTranslatedText = DisplayedTranslatedText.Checked;
            if (sender == mnu_ShowID)
                TwiChaDash.Properties.Settings.Default.mnu_ShowID = mnu_ShowID.Checked;
            if (sender == mnu_ShowName)
                TwiChaDash.Properties.Settings.Default.mnu_ShowName = mnu_ShowName.Checked;
            if (sender == mnu_ShowTime)
                TwiChaDash.Properties.Settings.Default.mnu_ShowTime = mnu_ShowTime.Checked;
            if (sender == mnu_ShowLang)
                TwiChaDash.Properties.Settings.Default.mnu_ShowLang = mnu_ShowLang.Checked;

            if (sender == IgnoreShow_Command)
                TwiChaDash.Properties.Settings.Default.IgnoreShow_Command = IgnoreShow_Command.Checked;
            if (sender == IgnoreShow_CompareAB)
                TwiChaDash.Properties.Settings.Default.IgnoreShow_CompareAB = IgnoreShow_CompareAB.Checked;
            if (sender == CustomDicFromFile)
                TwiChaDash.Properties.Settings.Default.CustomDicFromFile = CustomDicFromFile.Text;
            if (sender == IgnoredUser)
                TwiChaDash.Properties.Settings.Default.IgnoredUser = IgnoredUser.Text;

            TwiChaDash.Properties.Settings.Default.Save();
        }

        private void twitchJoinCh_TextChanged(object sender, EventArgs e)
        {
            try
            {
                if (((TextBox)sender).Text.ToLower().IndexOf("http") >= 0 && ((TextBox)sender).Text.ToLower().IndexOf("twitch") >= 0)
                {
                    string t = ((TextBox)sender).Text.ToLower();
                    if (t.IndexOf("?") > 0)
                    {
                        t = t.Replace("https:", "");
                        t = t.Replace("http:", "");
                        t = t.Replace("//www.twitch.tv/", "");
                        t = t.Substring(0, t.IndexOf("?"));
                        ((TextBox)sender).Text = t.Trim();
                    }
                    else if (t.IndexOf("/") > 0)
                    {
                        t = t.Replace("https:", "");
                        t = t.Replace("http:", "");
                        t = t.Replace("//www.twitch.tv/", "");
                        ((TextBox)sender).Text = t.Trim();
                    }
                }
                if (((TextBox)sender).Text.ToLower().IndexOf("http") >= 0 && ((TextBox)sender).Text.ToLower().IndexOf("youtube") >= 0)
                {
                    string t = ((TextBox)sender).Text;
                    if (t.IndexOf("?") > 0 && t.IndexOf("v=") > 0)
                    {
                        // v= の後ろの次の & まで
                        t = t.Substring(t.IndexOf("v=") + 2);
                        if (t.IndexOf("&") > 0)
                        {
                            t = t.Substring(0, t.IndexOf("&"));
                        }
                        ((TextBox)sender).Text = t.Trim();
                    }
                }
                // For mixer.com addresses, the text after .com/ is kept, cut at '?' when one
                // follows.
                if (((TextBox)sender).Text.ToLower().IndexOf("http") >= 0 && ((TextBox)sender).Text.ToLower().IndexOf("mixer.com") >= 0)
                {
                    string t = ((TextBox)sender).Text;
                    t = t.Substring(t.IndexOf(".com/") + 5);
                    if (t.IndexOf("?") > 0) t = (t.IndexOf("?") > 0) ? t.Substring(0, t.IndexOf("?")) : "";
                    ((TextBox)sender).Text = t.Trim();
                }
            }
            catch { }
        }

        private void ClearLog_Click(object sender, EventArgs e)
        {
            // Clears both the visible log rows and the in-memory ChatDataList, so the two stay in
            // step.
            ChatLog.Rows.Clear();
            ChatDataList.Clear();
        }

        private void UserDicSelect_Click(object sender, EventArgs e)
        {
            if (openFileDialogDic.ShowDialog() == DialogResult.OK)
            {
                // The path is placed in the text box, and then the dictionary is read right away.
                CustomDicFromFile.Text = openFileDialogDic.FileName;
                LoadDic();
            }
        }
        private void LoadDic()
        {

            // The list is cleared before reading, so a missing or unreadable file leaves it empty.
            // The exception is swallowed.
            CustomDic.Clear();
            try
            {
                StreamReader dic = new StreamReader(CustomDicFromFile.Text, System.Text.Encoding.UTF8);
                // The file is split on '\n', and TrimEnd removes the '\r' from CRLF line ends
                // along with trailing spaces. Blank lines, including the one after a final
                // newline, are added as empty entries.
                string[] lines = dic.ReadToEnd().Split('\n');
                dic.Close();
                dic.Dispose();
                foreach (string dt in lines)
                {
                    CustomDic.Add(dt.TrimEnd());
                }
            }
            catch (Exception ex) { }
        }

        private void CustomDicFromFile_TextChanged(object sender, EventArgs e)
        {
            // The path is persisted through the shared handler, which skips saving before
            // isLoaded. LoadDic is not gated by isLoaded, so the dictionary is reloaded on every
            // text change, including the one made while loading.
            DisplayedOriginalText_CheckedChanged(sender, e);
            LoadDic();
        }

        public static bool isVisibleScreen(Rectangle rect)
        {
            foreach (Screen s in Screen.AllScreens)
            {
                // Any overlap with a working area counts, even a single pixel.
                if (s.WorkingArea.IntersectsWith(rect))
                {
                    return true;
                }
            }
            return false;
        }

        private void SendBoyomichan_CheckedChanged(object sender, EventArgs e)
        {
            if (!isLoaded) return;

            if (sender == BouyoumiMethod)
            {
                // Switching the method also resets the port to that method's value: 50001 for
                // index 0 and 50080 for index 1. Any custom port is overwritten, while other
                // indices keep the current port.
                Properties.Settings.Default.BouyoumiMethod = BouyoumiMethod.SelectedIndex;

                if (BouyoumiMethod.SelectedIndex == 0) BouyomiPort.Value = 50001;
                if (BouyoumiMethod.SelectedIndex == 1) BouyomiPort.Value = 50080;
                Properties.Settings.Default.BouyomiPort = BouyomiPort.Value;
            }
            if (sender == SendBoyomichan)
            {
                Properties.Settings.Default.SendBoyomichan = SendBoyomichan.Checked;
            }
            if (sender == BouyomiPort)
            {
                Properties.Settings.Default.BouyomiPort = BouyomiPort.Value;
            }
            if (sender == SendBoyomichan_Before)
            {
                Properties.Settings.Default.SendBoyomichan_Before = SendBoyomichan_Before.Checked;
            }
            if (sender == SendBoyomichan_After)
            {
                Properties.Settings.Default.SendBoyomichan_After = SendBoyomichan_After.Checked;
            }
            if (sender == BouyomiVoice_Before)
            {
                Properties.Settings.Default.BouyomiVoice_Before = BouyomiVoice_Before.Value;
            }
            if (sender == BouyomiVoice_After)
            {
                Properties.Settings.Default.BouyomiVoice_After = BouyomiVoice_After.Value;
            }

            Properties.Settings.Default.Save();

        }
        /// <summary>
        /// Speaks the original text and then the translated text, each only if its own check box is
        /// set. Entry 0 of each array belongs to the original and entry 1 to the translation. A
        /// missing nickname falls back to the sender name.
        /// </summary>
        private async void SendVoice(string SenderName, string OriginalText, string TransText, string Nick1, string Nick2)
        {
            if (Properties.Settings.Default.SendBoyomichan)
            {
                string name1 = string.IsNullOrEmpty(Nick1) ? SenderName : Nick1;
                string name2 = string.IsNullOrEmpty(Nick2) ? SenderName : Nick2;

                int[] VoiceID = { (int)Properties.Settings.Default.BouyomiVoice_Before, (int)Properties.Settings.Default.BouyomiVoice_After };
                string[] TextList = { OriginalText.Trim(), TransText.Trim() };
                Boolean[] goCheck = { Properties.Settings.Default.SendBoyomichan_Before, Properties.Settings.Default.SendBoyomichan_After };
                string[] tagMrMrs = { Properties.Settings.Default.Title_Original, Properties.Settings.Default.Title_Trans };
                string[] tagName = { name1, name2 };

                for (int i = 0; i < VoiceID.Length; i++)
                {

                    if (goCheck[i])
                    {
                        // コマンド
                        byte bCode = 0;

                        short iVoice = (short)VoiceID[i];
                        short iVolume = -1;
                        short iSpeed = -1;
                        short iTone = -1;
                        short iCommand = 1;

                        string SpeakHead = "";
                        if (Properties.Settings.Default.SpeakUserName)
                        {
                            try
                            {
                                // The title setting is a format string that receives the name. For
                                // example, "{0} says " with the name user1 gives "user1 says
                                // hello" for the text hello. A malformed template throws
                                // FormatException, which leaves the prefix empty.
                                SpeakHead = string.Format(tagMrMrs[i], tagName[i]);
                            }
                            catch (Exception ex) { }
                        }

                        string SendVoiceText = SpeakHead + TextList[i];

                        byte[] bMessage = System.Text.Encoding.UTF8.GetBytes(SendVoiceText);
                        int iLength = bMessage.Length;

                        // Nothing is sent when the prefix plus the trimmed text is empty.
                        if (iLength > 0)
                        {
                            if (Properties.Settings.Default.BouyoumiMethod == 0)
                            {
                                // The blocking connect and write run on a worker thread so the UI
                                // does not freeze. Awaiting it means the original is fully sent
                                // before the translation starts.
                                await Task.Run(() =>
                                {
                                    string host = "localhost";
                                    int port = (int)Properties.Settings.Default.BouyomiPort;

                                    // コネクト
                                    System.Net.Sockets.TcpClient tcpClient = null;
                                    try
                                    {
                                        // If the connection fails, the exception is swallowed, so
                                        // nothing is spoken and no error is shown.
                                        tcpClient = new System.Net.Sockets.TcpClient(host, port);
                                        // 送信
                                        if (tcpClient != null)
                                        {
                                            using (System.Net.Sockets.NetworkStream stream = tcpClient.GetStream())
                                            {
                                                using (BinaryWriter writer = new BinaryWriter(stream))
                                                {
                                                    // BinaryWriter writes little-endian values in this
                                                    // fixed order. First come five Int16 fields
                                                    // (command, speed, tone, volume, voice), then one
                                                    // byte, then the Int32 byte count, then the UTF-8
                                                    // text. The listener reads this exact layout, so the
                                                    // order must not change.
                                                    writer.Write(iCommand);
                                                    writer.Write(iSpeed);
                                                    writer.Write(iTone);
                                                    writer.Write(iVolume);
                                                    writer.Write(iVoice);
                                                    writer.Write(bCode);
                                                    writer.Write(iLength);
                                                    writer.Write(bMessage);
                                                    writer.Close();
                                                }
                                            }

                                            tcpClient.Close();
                                        }
                                    }
                                    catch (Exception ex) { }
                                }).ConfigureAwait(true);
                            }
                            if (Properties.Settings.Default.BouyoumiMethod == 1)
                            {
                                try
                                {
                                    var hostname = "http://localhost:" + Properties.Settings.Default.BouyomiPort.ToString();
                                    // UrlEncode turns spaces into '+', and these are then replaced
                                    // with %20.
                                    var hostParam = "/talk?text=" + System.Web.HttpUtility.UrlEncode(SendVoiceText).Replace("+", "%20") + "&voice=" + iVoice.ToString();
                                    using (HttpRequestMessage request = new HttpRequestMessage())
                                    {
                                        request.Headers.Host = "localhost";
                                        request.Method = HttpMethod.Get;
                                        request.RequestUri = new Uri(hostname + hostParam);
                                        // The response body is read and thrown away. Awaiting it
                                        // finishes this request before the next text is sent.
                                        _ = await (await netclient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(true)).Content.ReadAsStringAsync().ConfigureAwait(true);
                                    };

                                }
                                catch (Exception ex) { }
                            }
                        }
                    }
                }
            }
        }
        //---
        private void JoinerMain_Resize(object sender, System.EventArgs e)
        {
            // Keeps AnanlyzePanel no wider than the client area minus SidePanel. For example, with
            // a client width of 800 and a side width of 200, a panel 700 wide becomes 600. A
            // negative limit gives 0. The minimized state is skipped because its client size would
            // shrink the panel to nothing.
            int sizem = (ClientSize.Width - SidePanel.Width);
            if (WindowState != FormWindowState.Minimized && AnanlyzePanel.Width > sizem)
            {
                AnanlyzePanel.Width = sizem > 0 ? sizem : 0;
            }
        }
        private void JoinerMain_Resize(object sender, SplitterEventArgs e)
        {
            // Lets splitter events reuse the same clamping.
            JoinerMain_Resize(sender, EventArgs.Empty);
        }

        private void IgnoreShow_Tag_CheckedChanged(object sender, EventArgs e)
        {
            if (!isLoaded) return;
            // This updates the value without calling Save, so it is persisted by the next Save
            // elsewhere.
            TwiChaDash.Properties.Settings.Default.IgnoreShow_Tag = IgnoreShow_Tag.Checked;
        }

        private void SpeakUserName_CheckedChanged(object sender, EventArgs e)
        {
            if (!isLoaded) return;
            TwiChaDash.Properties.Settings.Default.SpeakUserName = SpeakUserName.Checked;
            // The two title templates are saved along with the check box, since SendVoice reads
            // them only when SpeakUserName is on.
            TwiChaDash.Properties.Settings.Default.Title_Original = Title_Original.Text;
            TwiChaDash.Properties.Settings.Default.Title_Trans = Title_Trans.Text;
            TwiChaDash.Properties.Settings.Default.Save();
        }

        private void JoinerMain_Load(object sender, EventArgs e)
        {

        }

        private void ListClear_Click(object sender, EventArgs e)
        {
            // Empties the first table of dataSet1 and re-enables RoomListUpdate.
            dataSet1.Tables[0].Clear();
            RoomListUpdate.Enabled = true;
        }
    }
}
