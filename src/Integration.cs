/*
 * Event handlers for the main chat form. Most of them write a control's value into the application
 * settings and save at once; many skip that write while isLoaded is false, so values applied
 * during startup are not stored back. A loopback HTTP listener serves a small page and lets it
 * post text or read the chat list, and all control work is passed through Invoke. The rest looks
 * up a live chat ID for a YouTube video, loads a user Python script that is given the input boxes,
 * picks a translation engine with a fallback, and custom-paints chat log cells.
 */
using Google.Apis.YouTube.v3;
using IronPython.Hosting;
using Minovel_CommonLib;
using Microsoft.Scripting.Hosting;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Net;
using System.Windows.Forms;

namespace TwiChaDash
{
    public partial class JoinerMain : Form
    {
        /// <summary>
        /// One handler serves both the foreground and the background menu item, and which one was
        /// clicked is found by comparing sender. Each of the four text areas is checked for Focused
        /// in turn, so the dialog opens once for each focused control. Normally that is at most
        /// one.
        /// </summary>
        private void mnu_ForeColor_Text_Click(object sender, EventArgs e)
        {
            if (sender == mnu_ForeColor_Text)
            {
                if (InputText1.Focused)
                {
                    // The dialog is seeded with the stored color, so pressing Cancel leaves both
                    // the control and the setting as they were.
                    colorDialog1.Color = Properties.Settings.Default.ForeColor_Text1;
                    if (colorDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        InputText1.ForeColor = colorDialog1.Color;
                        Properties.Settings.Default.ForeColor_Text1 = colorDialog1.Color;
                    }
                }
                if (InputText2.Focused)
                {
                    colorDialog1.Color = Properties.Settings.Default.ForeColor_Text2;
                    if (colorDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        InputText2.ForeColor = colorDialog1.Color;
                        Properties.Settings.Default.ForeColor_Text2 = colorDialog1.Color;
                    }
                }
                if (ChatData.Focused)
                {
                    colorDialog1.Color = Properties.Settings.Default.ChatDataForeColor;
                    if (colorDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        ChatData.ForeColor = colorDialog1.Color;
                        Properties.Settings.Default.ChatDataForeColor = colorDialog1.Color;
                    }
                }
                if (UserMemoText.Focused)
                {
                    colorDialog1.Color = Properties.Settings.Default.UserMemoTextForeColor;
                    if (colorDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        UserMemoText.ForeColor = colorDialog1.Color;
                        Properties.Settings.Default.UserMemoTextForeColor = colorDialog1.Color;
                    }
                }

            }
            // This is the background-color branch. It has the same structure as the foreground
            // branch above but uses the BackColor settings.
            if (sender == mnu_BackColor_text)
            {
                if (InputText1.Focused)
                {
                    colorDialog1.Color = Properties.Settings.Default.BackColor_Text1;
                    if (colorDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        InputText1.BackColor = colorDialog1.Color;
                        Properties.Settings.Default.BackColor_Text1 = colorDialog1.Color;
                    }
                }
                if (InputText2.Focused)
                {
                    colorDialog1.Color = Properties.Settings.Default.BackColor_Text2;
                    if(colorDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        InputText2.BackColor = colorDialog1.Color;
                        Properties.Settings.Default.BackColor_Text2 = colorDialog1.Color;
                    }
                }
                if (ChatData.Focused)
                {
                    colorDialog1.Color = Properties.Settings.Default.ChatDataBackColor;
                    if (colorDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        ChatData.BackColor = colorDialog1.Color;
                        Properties.Settings.Default.ChatDataBackColor = colorDialog1.Color;
                    }
                }
                if (UserMemoText.Focused)
                {
                    colorDialog1.Color = Properties.Settings.Default.UserMemoTextBackColor;
                    if (colorDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        UserMemoText.BackColor = colorDialog1.Color;
                        Properties.Settings.Default.UserMemoTextBackColor = colorDialog1.Color;
                    }
                }
            }
            // Save runs after either branch, even when the dialog was cancelled. In that case it
            // rewrites unchanged values.
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Both input boxes share this handler. The context menu is attached only while a box has
        /// focus, and the Leave handler below detaches it again, so only the focused box offers the
        /// menu.
        /// </summary>
        private void InputText1_Enter(object sender, EventArgs e)
        {
            if (sender == InputText1)
            {
                InputText1.ContextMenuStrip = InputFrameMenu;
            }
            if (sender == InputText2)
            {
                InputText2.ContextMenuStrip = InputFrameMenu;
            }

        }

        private void InputText1_Leave(object sender, EventArgs e)
        {
            if (sender == InputText1)
            {
                InputText1.ContextMenuStrip = null;
            }
            if (sender == InputText2)
            {
                InputText2.ContextMenuStrip = null;
            }

        }

        //  正規表現チェック
        private void RegExCheck_Click(object sender, EventArgs e)
        {
            // Activate follows Show so that a window which is already open is also brought to the
            // front.
            frm_Reg.Show();
            frm_Reg.Activate();
        }

        /// <summary>
        /// The listener is rebuilt on every change. Any running instance is stopped first, which
        /// frees the port when the box is unchecked or the port number changes.
        /// </summary>
        private void HttpInterface_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (WebServer_Inner != null)
                {
                    WebServer_Inner.Stop();
                    WebServer_Inner = null;
                }

                if (HttpInterface.Checked)
                {
                    // The listener binds to the loopback address only, using the port from the
                    // numeric control, so only local clients can reach it.
                    WebServer_Inner = HttpServer.HttpListener.Create(IPAddress.Loopback, (int)HttpInterfacePort.Value);
                    WebServer_Inner.RequestReceived += OnRequest;
                    WebServer_Inner.Start(5);
                }
            }
            catch (Exception ex)
            {
                // 開始できなければ使わない設定に戻す
                HttpInterface.Checked = false;
                // Setting Checked to false above raises this handler again. That nested call stops
                // any listener object that was left over and stores the unchecked state.
                StatusText.Text = Properties.Resources.MSG_HTTP_ERROR + ":" + ex.Message;
            }
            // Before isLoaded is set, the listener is still started or stopped, but nothing is
            // written to settings.
            if (!isLoaded)
            {
                return;
            }
            Properties.Settings.Default.HttpInterface = HttpInterface.Checked;
            Properties.Settings.Default.HttpInterfacePort = HttpInterfacePort.Value;
            Properties.Settings.Default.Save();

        }
        /// <summary>
        /// Routes one request by its path. A path ending in "/" gets the home page with
        /// WebServer_Token filled in. "post1" sends the text as it is, "post2" translates it and
        /// then sends, and "get" returns the chat list as JSON. Both post routes need a matching
        /// token query parameter. Any exception, including the token rejection, ends in the catch
        /// block writing a plain error body.
        /// </summary>
        public void OnRequest(object sender, HttpServer.RequestEventArgs e)
        {
            var req = e.Request;
            var res = e.Response;

            var path = req.Uri.AbsolutePath;

            try
            {
                if (path.Substring(path.Length - 1) == "/")
                {
                    res.ContentType.Value = "text/html; charset=utf-8";
                    var writer = new System.IO.StreamWriter(res.Body) { AutoFlush = true };
                    // The page is served with the token inserted, so only a client that loaded
                    // this page can build a valid post URL.
                    writer.Write(Properties.Resources.HTML_SENDHOME.Replace("{token}", WebServer_Token));
                    writer.Flush();
                }
                // Every "/", "../" and "..\" is removed. For example, "/post1" becomes "post1",
                // while "/x/get" becomes "xget" and matches no route.
                path = System.Text.RegularExpressions.Regex.Replace(path, @"(/|\.\./|\.\.\\)", "");
                // 投稿は合言葉を知っているこのページからだけ (ほかのページからの GET では送らない)
                if ((path == "post1" || path == "post2") && System.Web.HttpUtility.ParseQueryString(req.Uri.Query)["token"] != WebServer_Token)
                {
                    // The catch block below turns this into the "500 - Internal Error." body.
                    throw new UnauthorizedAccessException();
                }
                // The text is put in InputText1 and sent by the same handler the send button uses.
                // "ok" is written inside the invoked delegate, so the reply is written only after
                // that send returns. A missing text parameter gives null.
                if (path == "post1")
                {
                    res.ContentType.Value = "text/html; charset=utf-8";
                    var writer = new System.IO.StreamWriter(res.Body) { AutoFlush = true };
                    var Query = System.Web.HttpUtility.ParseQueryString(req.Uri.Query.ToString());
                    this.Invoke(new Action(() =>
                    {
                        InputText1.Text = Query["text"];
                        GoSendTextOriginal_Click(null, e);
                        writer.Write("ok");
                        writer.Flush();

                    }));
                }

                if (path == "post2")
                {
                    res.ContentType.Value = "text/html; charset=utf-8";
                    var writer = new System.IO.StreamWriter(res.Body) { AutoFlush = true };
                    var Query = System.Web.HttpUtility.ParseQueryString(req.Uri.Query.ToString());
                    // The event is reset before translation starts so that an earlier signal
                    // cannot end the wait early. Wait returns when waitTrans is set or after 15000
                    // ms, and in both cases the send step then runs.
                    waitTrans.Reset();
                    // Invoke blocks until the delegate has run on the UI thread, so the
                    // translation handler has returned before the wait begins.
                    this.Invoke(new Action(() => {
                        InputText1.Text = Query["text"];
                        GoTranslation_Click(null, e);

                    }));
                    waitTrans.Wait(15000);
                    // The event is reset again so that the next post2 request starts from an
                    // unsignalled state.
                    waitTrans.Reset();
                    this.Invoke(new Action(() => {
                        GoSendText_Click(null, e);

                    }));

                    writer.Write("ok");
                    writer.Flush();
                }

                // Builds one dictionary for each chat entry and serialises the list with
                // JsonListConverter. Clients must read the keys exactly as written, including
                // "Languagee".
                if (path == "get")
                {
                    res.ContentType.Value = "application/json; charset=utf-8";
                    var writer = new System.IO.StreamWriter(res.Body) { AutoFlush = true };

                    Minovel_CommonLib.JsonListConverter sendText = new Minovel_CommonLib.JsonListConverter();

                    foreach (var items in ChatDataList)
                    {
                        Dictionary<string, object> tmp = new Dictionary<string, object>();

                        // IndexOf does a linear search for each entry, so No is the position of
                        // the first entry that matches.
                        tmp["No"] = ChatDataList.IndexOf(items);
                        tmp["ID"] = items.ID;
                        tmp["Languagee"] = items.Language;
                        tmp["Text"] = items.DisplayText;
                        tmp["OriginalText"] = items.OriginalText;
                        tmp["TranslatedText"] = items.TranslatedText;
                        // Date is sent as a Unix timestamp, not as a formatted date string.
                        tmp["Date"] = Minovel_Components.ConvertToUnixTimestamp(items.Date);

                        sendText.Item.Add(tmp);
                    }

                    writer.Write(sendText.Text);
                    writer.Flush();
                }




            }
            catch (Exception)
            {
                // Only a body text is written here; the ContentType set earlier by a route is left
                // as it is.
                var writer = new System.IO.StreamWriter(res.Body) { AutoFlush = true };
                writer.Write("500 - Internal Error.");
                writer.Flush();
            }

        }

        private void ReplaceMention_CheckedChanged(object sender, EventArgs e)
        {
            if (!isLoaded)
            {
                return;
            }
            // This stores the setting only after loading, like the other checkbox handlers.
            Properties.Settings.Default.ReplaceMention = ReplaceMention.Checked;
            Properties.Settings.Default.Save();
        }


        private void twitchUser_TextChanged(object sender, EventArgs e)
        {
            // Trim strips spaces, LF and CR at both ends only. For example, " name\r\n" becomes
            // "name", while tabs and inner spaces stay.
            twitchUser.Text = twitchUser.Text.Trim(new Char[] { ' ', '\n', '\r' });
        }

        private void twitchServer_TextChanged(object sender, EventArgs e)
        {
            twitchServer.Text = twitchServer.Text.Trim(new Char[] { ' ', '\n', '\r' });
        }

        /// <summary>
        /// Asks the YouTube Data API for the liveStreamingDetails part of one video and returns the
        /// ActiveLiveChatId of the first item. It returns null when there are no items or when any
        /// exception occurs. The API leaves that ID empty when the video is not live.
        /// </summary>
        public string GetliveChatID(string videoId, YouTubeService youtubeService)
        {
            try
            {
                var videosListRequest = youtubeService.Videos.List("LiveStreamingDetails");

                // The Referrer header is set on the service's shared HttpClient, so it also
                // applies to later requests made through this service instance. Its value is built
                // from Version.Text.
                youtubeService.HttpClient.DefaultRequestHeaders.Referrer = new Uri("https://" + Version.Text + ".referrer.example");
                videosListRequest.Id = videoId;


                var videoListResponse = videosListRequest.Execute();

                // The loop returns on its first pass, so it acts as "first item or nothing".
                foreach (var video in videoListResponse.Items)
                {
                    // liveChatIdを返す
                    return video.LiveStreamingDetails.ActiveLiveChatId;
                }
            }
            catch (Exception e)
            {
                // A quota message logs out, but only while the YouTube platform is selected, and
                // it also shows a status message. Both steps go through Invoke because they touch
                // controls.
                if (e.Message.IndexOf("quota") > 0)
                {
                    this.Invoke(new Action(() =>
                    {
                        if (Properties.Settings.Default.selectPlatform == (int)CommunicationMode.Youtube)
                        {
                            IRCLogout_Click(null, null);
                        }
                        StatusText.Text = Properties.Resources.MSG_YOUTUBE_QUOTA;
                    }));
                }

            }
            return null;

        }

        private void selectPlatform_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The PFSetting page follows the selected platform even during loading. Only the
            // saving step is skipped until isLoaded is set.
            PFSetting.SelectedIndex = selectPlatform.SelectedIndex;
            if (!isLoaded)
            {
                return;
            }
            Properties.Settings.Default.selectPlatform = selectPlatform.SelectedIndex;
            Properties.Settings.Default.Save();
        }


        private void SelectInputMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The API key button is enabled for every input mode except index 0.
            ChangeAPIKey_GoogleYoutube.Enabled = (SelectInputMode.SelectedIndex != 0);

            if (!isLoaded)
            {
                return;
            }
            Properties.Settings.Default.SelectInputMode = SelectInputMode.SelectedIndex;
            Properties.Settings.Default.Save();
        }

        private void MaxViewLine_ValueChanged(object sender, EventArgs e)
        {
            if (!isLoaded)
            {
                return;
            }
            // The decimal value from the control is stored as an int.
            Properties.Settings.Default.MaxViewLine = (int)MaxViewLine.Value;
            Properties.Settings.Default.Save();
        }

        //ユーザー呟くアプリを有効化
        private void enableCustomeApp_CheckedChanged(object sender, EventArgs e)
        {
            // The script gets the four input boxes themselves, not their text, as OriginalText,
            // TranslatedText, SendOriginalText and SendTranslatedText. Variables placed in the
            // runtime's built-in module can be resolved by name from the executed file. The scope
            // that ExecuteFile returns is kept in PythonFunction.
            if (enableCustomeApp.Checked)
            {
                try
                {
                    ScriptScope scope = Python.GetBuiltinModule(pythonRuntime);
                    scope.SetVariable("OriginalText", InputText1);
                    scope.SetVariable("TranslatedText", InputText2);
                    scope.SetVariable("SendOriginalText", InputText1s);
                    scope.SetVariable("SendTranslatedText", InputText2s);

                    PythonFunction = pythonRuntime.ExecuteFile(enableCustomeAppPath.Text);
                    // The path box is locked while a script is loaded, so the stored path matches
                    // the running script.
                    enableCustomeAppPath.Enabled = false;
                    StatusText.Text = Properties.Resources.MSG_PY_LOADOK;
                }
                catch (Exception ex)
                {
                    enableCustomeAppPath.Enabled = true;
                    // Unchecking raises this handler again through the else branch, which clears
                    // PythonFunction before the failure message is shown.
                    enableCustomeApp.Checked = false;
                    StatusText.Text = Properties.Resources.MSG_PY_LOADERR + ":" + ex.Message;
                }

            }
            else
            {
                PythonFunction = null;

            }
            if (!isLoaded)
            {
                return;
            }
            // The path is stored together with the checkbox state, so both are restored as a pair.
            Properties.Settings.Default.enableCustomeApp = enableCustomeApp.Checked;
            Properties.Settings.Default.enableCustomeAppPath = enableCustomeAppPath.Text;
            Properties.Settings.Default.Save();
        }

        private void UserAppSelect_Click(object sender, EventArgs e)
        {
            // Choosing a file only fills in the path. The script runs when the checkbox is next
            // checked.
            if (openFileDialogPy.ShowDialog() == DialogResult.OK)
            {
                enableCustomeAppPath.Text = openFileDialogPy.FileName;
            }
        }

        private void GetMixerKey_Click(object sender, EventArgs e)
        {
            try
            {
                // Process.Start with a URL opens the default browser. Any failure to start it is
                // ignored.
                Process.Start("https://mixer.com/oauth/authorize?response_type=token&redirect_uri=https:%2F%2Fdev.mixer.com%2Foauthreturn.html&scope=chat:connect%20chat:chat%20chat:bypass_slowchat&client_id=YOUR_MIXER_CLIENT_ID");
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Reduces a pasted redirect URL to just its access token. For example, a fragment of
        /// "access_token=abc&amp;token_type=bearer" leads to a Substring starting 13 characters
        /// after the match, which gives "abc&amp;token_type=bearer", and cutting at "&amp;" leaves
        /// "abc". Any other text containing "http" is cleared, and a plain token is left as it is.
        /// </summary>
        private void MixerAccessKey_TextChanged(object sender, EventArgs e)
        {
            try
            {
                if (MixerAccessKey.Text.ToLower().IndexOf("http") >= 0 && MixerAccessKey.Text.ToLower().IndexOf("dev.mixer.com") >= 0)
                {
                    string accessToken = MixerAccessKey.Text;
                    accessToken = (accessToken.IndexOf("access_token=") >= 0) ? accessToken.Substring(accessToken.IndexOf("access_token=") + 13) : "";
                    if (accessToken.IndexOf("&") > 0)
                    {
                        accessToken = (accessToken.IndexOf("&") > 0) ? accessToken.Substring(0, accessToken.IndexOf("&")) : "";
                    }
                    // Assigning Text raises this handler again, but the token no longer contains
                    // "http", so that nested pass changes nothing.
                    MixerAccessKey.Text = accessToken;
                }
                else if (MixerAccessKey.Text.ToLower().IndexOf("http") >= 0)
                {
                    MixerAccessKey.Text = "";
                }
            }
            catch (Exception)
            {
                MixerAccessKey.Text = "";
            }

        }

        /// <summary>
        /// The text "go" works as a trigger. A loaded Python script holds this box as
        /// SendOriginalText and can write "go" into it to request a send. The box is cleared first,
        /// so the next "go" fires again. The cleared text raises this handler once more, but it
        /// does not match.
        /// </summary>
        private void InputText1s_TextChanged(object sender, EventArgs e)
        {
            if (InputText1s.Text == "go")
            {
                InputText1s.Text = "";
                if (!DebugTestMode.Checked)
                {
                    GoSendTextOriginal_Click(null, null);
                }
            }
        }

        private void InputText2s_TextChanged(object sender, EventArgs e)
        {
            // This is the same trigger for translated text, held by the script as
            // SendTranslatedText. It calls the translated-text send handler.
            if (InputText2s.Text == "go")
            {
                InputText2s.Text = "";
                if (!DebugTestMode.Checked)
                {
                    GoSendText_Click(null, null);
                }
            }
        }

        /// <summary>
        /// 2か国語の場合は優先するエンジンをセット
        /// </summary>
        public (string, int) SelectEngine(int SelectID1, int SelectID2)
        {
            // Maps the two language indexes through the key list for the selected engine, where
            // "*" marks a pair the engine cannot handle. Engines 0 and 1 both use LangKeyList_go,
            // and engine 5 always gives "*". If either side is "*", the second engine is tried.
            // For example, if the primary engine is 2 and LangKeyList_ms[SelectID2] is "*", with
            // cb_SelectEngine2 set to 3, the method returns (LangKeyList_DL[SelectID1], 3). An
            // index outside a list throws.
            int SelectEngineID = Properties.Settings.Default.cb_SelectEngine;
            string LangID1 = "*";
            string LangID2 = "*";

            //  エンジン１による翻訳チェック
            if (Properties.Settings.Default.cb_SelectEngine == 0)
            {
                LangID1 = LangKeyList_go[SelectID1];
                LangID2 = LangKeyList_go[SelectID2];
            }
            if (Properties.Settings.Default.cb_SelectEngine == 1)
            {
                LangID1 = LangKeyList_go[SelectID1];
                LangID2 = LangKeyList_go[SelectID2];
            }
            if (Properties.Settings.Default.cb_SelectEngine == 2)
            {
                LangID1 = LangKeyList_ms[SelectID1];
                LangID2 = LangKeyList_ms[SelectID2];
            }
            if (Properties.Settings.Default.cb_SelectEngine == 3)
            {
                LangID1 = LangKeyList_DL[SelectID1];
                LangID2 = LangKeyList_DL[SelectID2];
            }
            if (Properties.Settings.Default.cb_SelectEngine == 4)
            {
                LangID1 = LangKeyList_Watson[SelectID1];
                LangID2 = LangKeyList_Watson[SelectID2];
            }

            if (Properties.Settings.Default.cb_SelectEngine == 5)
            {
                LangID1 = "*";
                LangID2 = "*";
            }

            //　不可の場合はエンジン２を確認
            if (LangID1 == "*" || LangID2 == "*")
            {
                // When the primary engine is 5, no fallback is tried, and ("*", 5) is returned.
                if (Properties.Settings.Default.cb_SelectEngine != 5)
                {
                    // The returned engine ID becomes the fallback even if that engine also yields
                    // "*". Callers must still check the language key.
                    SelectEngineID = Properties.Settings.Default.cb_SelectEngine2;
                    if (Properties.Settings.Default.cb_SelectEngine2 == 0)
                    {
                        LangID1 = LangKeyList_go[SelectID1];
                        LangID2 = LangKeyList_go[SelectID2];
                    }
                    if (Properties.Settings.Default.cb_SelectEngine2 == 1)
                    {
                        LangID1 = LangKeyList_go[SelectID1];
                        LangID2 = LangKeyList_go[SelectID2];
                    }
                    if (Properties.Settings.Default.cb_SelectEngine2 == 2)
                    {
                        LangID1 = LangKeyList_ms[SelectID1];
                        LangID2 = LangKeyList_ms[SelectID2];
                    }
                    if (Properties.Settings.Default.cb_SelectEngine2 == 3)
                    {
                        LangID1 = LangKeyList_DL[SelectID1];
                        LangID2 = LangKeyList_DL[SelectID2];
                    }
                    if (Properties.Settings.Default.cb_SelectEngine2 == 4)
                    {
                        LangID1 = LangKeyList_Watson[SelectID1];
                        LangID2 = LangKeyList_Watson[SelectID2];
                    }
                    if (Properties.Settings.Default.cb_SelectEngine2 == 5)
                    {
                        LangID1 = "*";
                        LangID2 = "*";
                    }
                }
            }

            // Only the first language key is returned; LangID2 is used only in the "*" check.
            return (LangID1, SelectEngineID);
        }




        //  http://console.developers.google.com/apis/api/youtube.googleapis.com/credentials?hl=ja

        private void GetYoutubeKey_Click(object sender, EventArgs e)
        {
            try
            {
                // Opens the API credentials page in the default browser. Any failure is ignored.
                Process.Start("https://console.developers.google.com/apis/api/youtube.googleapis.com/credentials?hl=ja");
            }
            catch (Exception) { }
        }

        private void NoTranslate_withHiragana_CheckedChanged(object sender, EventArgs e)
        {
            // Both checkbox states are written together, and they are saved even before isLoaded
            // is set.
            Properties.Settings.Default.NoTranslate_withHiragana = NoTranslate_withHiragana.Checked;
            Properties.Settings.Default.NoTranslate_withLang = NoTranslate_withLang.Checked;
            Properties.Settings.Default.Save();
        }

        private void LangList1_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (!isLoaded)
            {
                return;
            }
            // Both list indexes are set but not saved here. They reach disk only when a later
            // Save() call runs.
            Properties.Settings.Default.LangList1 = LangList1.SelectedIndex;
            Properties.Settings.Default.LangList2 = LangList2.SelectedIndex;
        }




        //　複数行のログを表示
        private void ChatLog_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            // The first pass paints the background as a left-to-right gradient from the cell
            // color, or the selection color when the cell is selected, to white. It then paints
            // the remaining parts over it. Handled stops the grid from painting the default
            // background.
            if ((e.ColumnIndex >= 0 && e.RowIndex >= 0) &&
                (e.PaintParts & DataGridViewPaintParts.Background) == DataGridViewPaintParts.Background)
            {
                Color color1;
                Color color2;

                if ((e.PaintParts & DataGridViewPaintParts.SelectionBackground) == DataGridViewPaintParts.SelectionBackground && (e.State & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected)
                {
                    //選択時
                    color1 = e.CellStyle.SelectionBackColor;
                    color2 = Color.White;
                }
                else
                {
                    //通常時
                    color1 = e.CellStyle.BackColor;
                    color2 = Color.White;
                }
                using (System.Drawing.Drawing2D.LinearGradientBrush gbrush = new System.Drawing.Drawing2D.LinearGradientBrush(e.CellBounds, color1, color2, System.Drawing.Drawing2D.LinearGradientMode.Horizontal))
                {
                    e.Graphics.FillRectangle(gbrush, e.CellBounds);
                }
                //背景が描画された
                DataGridViewPaintParts parts = e.PaintParts & ~(DataGridViewPaintParts.Background);
                e.Paint(e.ClipBounds, parts);

                //描画が完了したことを知らせる
                e.Handled = true;
            }


            // The second pass paints the text with WordBreak so that multi-line values wrap. All
            // other parts are painted first with the cell style.
            if (e.ColumnIndex >= 0 && e.RowIndex >= 0 &&
                (e.PaintParts & DataGridViewPaintParts.ContentForeground) == DataGridViewPaintParts.ContentForeground)
            {
                //複数行で表示する場合WordBreak が必要
                TextFormatFlags flags = TextFormatFlags.WordBreak;
                //セルのデフォルトのスタイルを使って、前景以外の部分を描画する
                DataGridViewPaintParts parts = e.PaintParts & ~DataGridViewPaintParts.ContentForeground;
                e.Paint(e.ClipBounds, parts);
                //もし改行コードが存在したら違う文字色にする
                string cellValue = e.Value.ToString().Trim();
                bool normalColor = false;
                if ((e.PaintParts & DataGridViewPaintParts.SelectionBackground) == DataGridViewPaintParts.SelectionBackground && (e.State & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected)
                {
                    //選択時
                    normalColor = true;
                }

                // With three or more lines, the whole text is drawn in TransColor_ChatLog, and
                // then everything except the last line is drawn over it in the normal color. For
                // "a\nb\nc", the overdraw is "a\nb\n", so only "c" keeps the translation color.
                // Array.Clear nulls the last element, which Join treats as empty. This keeps the
                // trailing newline, so the lines line up with the first draw.
                if (cellValue.Split('\n').Length >= 3)
                {
                    //最後の改行を除去
                    TextRenderer.DrawText(e.Graphics, cellValue, e.CellStyle.Font, e.CellBounds, Properties.Settings.Default.TransColor_ChatLog, flags);
                    var tmp = cellValue.Split('\n');
                    Array.Clear(tmp, (tmp.Length - 1), 1);
                    var cellValue2 = String.Join("\n", tmp);
                    // normalColor is true when the cell is selected, and then the selection fore
                    // color is used.
                    TextRenderer.DrawText(e.Graphics, cellValue2, e.CellStyle.Font, e.CellBounds, (normalColor) ? e.CellStyle.SelectionForeColor : e.CellStyle.ForeColor, flags);
                }
                else
                {
                    TextRenderer.DrawText(e.Graphics, cellValue, e.CellStyle.Font, e.CellBounds, (normalColor) ? e.CellStyle.SelectionForeColor : e.CellStyle.ForeColor, flags);
                }


                //描画が完了したことを知らせる
                e.Handled = true;
            }
        }

        private void ChatLog_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                // Escape removes every selection in the log grid.
                ChatLog.ClearSelection();
            }
        }

        private void ChatLog_MouseDown(object sender, MouseEventArgs e)
        {
            // Making the clicked control active means its Focused check in the color menu handler
            // is true. That lets the handler find the control.
            ActiveControl = ChatLog;
        }

        private void InputText1_MouseDown(object sender, MouseEventArgs e)
        {
            ActiveControl = InputText1;
        }

        private void InputText2_MouseDown(object sender, MouseEventArgs e)
        {
            ActiveControl = InputText2;
        }

        private void ChatData_MouseDown(object sender, MouseEventArgs e)
        {
            ActiveControl = ChatData;
        }

        private void UserMemoText_MouseDown(object sender, MouseEventArgs e)
        {
            ActiveControl = UserMemoText;
        }

        /// <summary>
        /// Dispose the form
        /// </summary>
        /// <param name="disposing">True if disposing</param>
        protected override void Dispose(bool disposing)
        {
            // The designer container is disposed only on an explicit dispose. Base disposal then
            // releases the form itself.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
