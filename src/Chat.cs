/*
 * Turns incoming chat and translation results into UI updates, handles Twitch IRC connection
 * events, and sends the user's text out to every connected platform. AddItem is the single entry
 * point for results: every branch goes through Invoke, so all work on the grid, the Room table and
 * the input boxes runs on the UI thread. Chat rows are kept in two parallel stores, the ChatLog
 * grid and ChatDataList, trimmed together under DBLock. Translation requests and sending are
 * coupled through waitTrans, which AddItem and the send paths set once a translation is placed or
 * a send finishes. Logout saves the room data to a per-channel file whose name RoomDataPath builds
 * from the channel text boxes, and Setting_Save persists control state into the application
 * settings.
 */
using Google.Apis.Auth.OAuth2;
using Google.Apis.Services;
using Google.Apis.Util.Store;
using Google.Apis.YouTube.v3;
using IrcDotNet;
using IronPython.Hosting;
using MixerLib;
using MixerLib.Events;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Linq;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Policy;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using TwiChaDash.Properties;
using File = System.IO.File;

namespace TwiChaDash
{
  public partial class JoinerMain : Form
  {
    /// <summary>
    /// Dispatches on ItemID: 0 logs a received chat line and records the sender's language, 1
    /// places a translation in InputText1, and 2 places one in InputText2. Any other ItemID does
    /// nothing. Each Invoke blocks the calling thread until the UI thread has run the delegate.
    /// </summary>
    private void AddItem(string _SourceName, string _Text, string _OrgText, int ItemID, string Nick, string Lang)
    {
      // Received-message path: format a header, append original and/or translated text, add the
      // row, then update the Room table and restart the RoomListUpdate timer.
      if (ItemID == 0)
      {
        // チャットLogに表示
        Invoke(new Action<string, string, string>(delegate (string SourceName, string Text, string OrgText)
               {
                 // Nothing is logged while the logout button is disabled, which the handlers below
                 // arrange whenever no session is active.
                 if (IRCLogout.Enabled == false)
           {
             return;
           }
           string log_data = "";
                 string line1pre = "";
                 var now = DateTime.Now;
                 // Header prefix rules, traced: with both ID and name shown and SourceName equal
                 // to Nick, "[Nick] " appears once instead of "[Nick(Nick)] ". With ID hidden,
                 // only the nick is shown whatever mnu_ShowName says. With only the name hidden,
                 // only the ID is shown. Otherwise it is "[Nick(ID)] ".
                 if (SourceName == Nick && Settings.Default.mnu_ShowID && Settings.Default.mnu_ShowName)
           {
             line1pre = $"[{Nick}] ";
           }
           else if (Settings.Default.mnu_ShowID == false)
           {
             line1pre = $"[{Nick}] ";
           }
           else if (Settings.Default.mnu_ShowName == false)
           {
             line1pre = $"[{SourceName}] ";
           }
           else
           {
             line1pre = $"[{Nick}({SourceName})] ";
           }
           // Uses the current culture's short time pattern, so the time shows without seconds.
           string line1Time = $"({now.ToShortTimeString()})";
                 if (Settings.Default.mnu_ShowTime == false)
           {
             line1Time = "";
           }
           string line1Lang = $"/{Lang}";
                 if (Settings.Default.mnu_ShowLang == false)
           {
             line1Lang = "";
           }
           log_data = $"{line1pre}{line1Time}{line1Lang}\r\n";
                 if (log_data is "\r\n")
           {
             log_data = "";
           }
           // flag records whether any body text was appended; if it stays false, no row is added
           // to the log.
           bool flag = false;
                 // Whitespace-stripped copies are used only to compare original against
                 // translation and are stored with the row; for example "Hello world" and "
                 // Helloworld " compare equal.
                 var org2 = OrgText.Trim().Replace(" ","");
                 var trans = Text.Trim().Replace(" ","");
                 if (Settings.Default.DisplayedOriginalText)
           {
             // When IgnoreShow_CompareAB is on, the original is left out if it matches the
             // translation after stripping spaces, so an untranslated line is not shown twice.
             if (Settings.Default.IgnoreShow_CompareAB == false || org2 != trans)
             {
               flag = true;
               log_data += OrgText;
             }
           }
           if (Settings.Default.DisplayedTranslatedText)
           {
             // The line break is added only when the original text was appended first.
             if (flag)
             {
               log_data += "\r\n";
             }
             flag = true;
             log_data += Text;
           }
           if (flag)
           {
             try
             {
               // The write lock guards ChatDataList and the grid together; DBLock allows
               // recursion, and the finally block releases it even if adding the row throws.
               DBLock.EnterWriteLock();

               // At MaxViewLine rows, the oldest entry is removed from both the grid and the list
               // so the two stay index-aligned.
               if (ChatDataList.Count >= Settings.Default.MaxViewLine)
               {
                 lock (ChatLog)
                 {
                   ChatLog.Rows.RemoveAt(0);
                   // Removing row 0 shifts every remaining row's index parity, so isInvert flips
                   // the even/odd colour rule below; existing rows then keep their colours.
                   isInvert = !isInvert;
                 }
                 ChatDataList.RemoveAt(0);
               }
               var cs = new DataGridViewRow();
               log_data = log_data.Replace("\r\n","\n");
               log_data = log_data.Replace("\u0001","");
               log_data = log_data.Trim();
               cs.CreateCells(ChatLog);
               cs.SetValues(log_data);
               // The grid row's Tag and the ChatDataList entry are separate ItemList instances
               // built from the same values.
               cs.Tag = new ItemList(SourceName, Lang, log_data, org2, trans, now);
               // The new row's index is Rows.Count before the add. Without inversion, index 0 gets
               // BackColor_Even and index 1 gets BackColor_Odd. After one trim the old row 1 (Odd)
               // becomes row 0, and the inverted rule also gives index 0 Odd, so the pattern
               // continues.
               if (isInvert)
               {
                 cs.Cells[0].Style.BackColor = (ChatLog.Rows.Count % 2) == 1 ? Settings.Default.BackColor_Even : Settings.Default.BackColor_Odd;
               }
               else
               {
                 cs.Cells[0].Style.BackColor = (ChatLog.Rows.Count % 2) != 1 ? Settings.Default.BackColor_Even : Settings.Default.BackColor_Odd;
               }
               ChatLog.Rows.Add(cs);
               ChatDataList.Add(new ItemList(SourceName, Lang, log_data, org2, trans, now));

               // Auto-scroll brings the new row into view unless the user has a row selected while
               // grid and list are in step, so a reader's position is kept.
               if (ChatAutoScroll.Checked && ChatLog.Rows.Count > 0)
               {
                 if (ChatLog.SelectedRows.Count > 0 && ChatDataList.Count == ChatLog.Rows.Count)
                 {
                   ;
                 }
                 else
                 {
                   ChatLog.FirstDisplayedCell = cs.Cells[0];
                 }
               }
             }
             finally
             {
               DBLock.ExitWriteLock();
             }
           }

               }
         ), new object[]
        {
          _SourceName,
          _Text,
          _OrgText
        });
           // Records the sender's language on the first Room row whose ID equals the source name;
           // no matching row means no change. Errors are swallowed and the lock is always
           // released.
           Invoke(new Action(() =>
         {
           try
           {
                 DBLock.EnterWriteLock();
                 DataRow[] dataRowArray = dataSet1.Tables["Room"].AsEnumerable().Where(row => row.Field<string>("ID") == _SourceName).ToArray();
             if (dataRowArray.Length > 0)
             {
               lock (dataRowArray[0])
               {
                 try
                 {
                   // EndEdit and AcceptChanges run in finally so the row leaves edit mode and is
                   // committed even if the assignment fails.
                   dataRowArray[0].BeginEdit();
                   dataRowArray[0]["Language"] = Lang;
                 }
                 catch (Exception ex)
                 {
                 }
                 finally
                 {
                   try
                   {
                     dataRowArray[0].EndEdit();
                     dataRowArray[0].AcceptChanges();
                   }
                   catch
                   {
                   }
                 }
               }
             }
           }
           catch (Exception ex)
           {
           }
           finally
           {
             DBLock.ExitWriteLock();
           }
         }
         ));
        // Runs after every ItemID 0 call, including ones where no row was logged.
        Invoke(new Action(() => RoomListUpdate.Enabled = true));
      }
      else if (ItemID == 1)
      {
        // Textへ代入
        Invoke(new Action<string>(delegate (string Text)
               {
                 // Clears any selection in the filled box and sets waitTrans, which releases a
                 // send that is waiting in GoSendText_Click.
                 InputText1.Text = Text;
                 InputText1.Focus();
                 InputText1.SelectionLength = 0;
                 waitTrans.Set();
               }), _Text);
      }
      else if (ItemID == 2)
      {
        Invoke(new Action<string>(delegate (string Text)
               {
                 InputText2.Text = Text;
                 InputText2.Focus();
                 InputText2.SelectionLength = 0;
                 waitTrans.Set();
               }), _Text);
      }
    }

    /// <summary>
    /// Join and leave events are only written to the console; they never reach the chat log.
    /// </summary>
    private void IrcClient_Channel_UserLeft(object sender,IrcChannelUserEventArgs e)
    {
      var irc = (IrcChannel)sender;
      Console.WriteLine("[{0}] User {1} left the channel.",irc.Name,e.ChannelUser.User.NickName);
    }

    private void IrcClient_Channel_UserJoined(object sender,IrcChannelUserEventArgs e)
    {
      var irc = (IrcChannel)sender;
      Console.WriteLine("[{0}] User {1} joined the channel.",irc.Name,e.ChannelUser.User.NickName);
    }

    /// <summary>
    /// Private messages and notices to the local user go to the console only; channel chat is
    /// handled by IrcClient_Channel_MessageReceived.
    /// </summary>
    private void IrcClient_LocalUser_MessageReceived(object sender,IrcMessageEventArgs e)
    {
      if (e.Source is IrcUser)
      {
        Console.WriteLine("({0}): {1}.",e.Source.Name,e.Text);
      }
      else
      {
        Console.WriteLine("({0}) Message: {1}.",e.Source.Name,e.Text);
      }
    }

    private void IrcClient_LocalUser_NoticeReceived(object sender,IrcMessageEventArgs e)
    {
      Console.WriteLine("Notice: {0}.",e.Text);
    }

    /// <summary>
    /// The connection event may arrive off the UI thread, so the button changes go through Invoke.
    /// </summary>
    private void IrcClient_Disconnected(object sender,EventArgs e)
    {
      twitchConnected = false;
      Invoke(new Action(() =>
            {
              IRCLogin.Enabled = true;
        IRCLogout.Enabled = false;
            }));
    }

    private void IrcClient_Connected(object sender,EventArgs e)
    {
      twitchConnected = true;
      Invoke(new Action(() =>
            {
              IRCLogin.Enabled = false;
        IRCLogout.Enabled = true;
            }));
    }

    /// <summary>
    /// Teardown order: PART the channel while still connected, then disconnect and dispose the IRC
    /// client, then detach the Mixer handler before disposing it so no further messages arrive.
    /// Each step swallows its own errors so later steps still run. YouTube is not stopped here, but
    /// liveChatId is emptied.
    /// </summary>
    private void IRCLogout_Click(object sender,EventArgs e)
    {
      try
      {
        if (twitchConnected)
        {
          try
          {
            // Sent as raw text, with the channel name taken from the Twitch channel box.
            twitchClient.SendRawMessage("/PART #" + twitchJoinCh.Text);
          }
          catch (Exception ex) { }
        }
        if (twitchClient != null)
          try
          {
            twitchClient?.Disconnect();
            twitchClient?.Dispose();
          }
          catch (Exception ex) { }
        twitchClient = null;
        if (mixer != null)
        {
          try
          {
            mixer.ChatMessage -= Mixer_ChatMessage;
            mixer.Dispose();
            mixer = null;
          }
          catch (Exception ex) { }
        }

        // Uses Invoke because the YouTube error path in IRCLogin_Click calls this method with null
        // arguments.
        Invoke(new Action(() =>
            {
              IRCLogin.Enabled = true;
              IRCLogout.Enabled = false;
              StatusText.Text = Resources.MSG_DISCONNECT;
            }));
        // Saving relies on the channel text boxes still holding the session's channel, since
        // RoomDataPath builds the file name from them.
        SaveRoomData();
        liveChatId = "";
        Text = "TwiChaDash";
      }
      catch (Exception ex) { }
    }

    /// <summary>
    /// Writes the Room data set with its schema so a later load can rebuild the tables, and
    /// re-enables channel and platform selection. The analyze panel is disabled even when the write
    /// fails; the failure appears in the status bar. The method touches controls directly, so it
    /// must run on the UI thread.
    /// </summary>
    private void SaveRoomData()
    {
      btRoomDataSave.Enabled = false;
      btLoadRoomData.Enabled = true;

      twitchJoinCh.Enabled = true;

      selectPlatform.Enabled = true;
      try
      {
        var fn = RoomDataPath();
        dataSet1.WriteXml(fn,XmlWriteMode.WriteSchema);
      }
      catch (Exception ex)
      {
        StatusText.Text = Resources.MSG_ROOMDATA_SAVEERR + ":" + ex.Message;
      }
      AnanlyzePanel.Enabled = false;
    }

    /// <summary>
    /// 選択中の配信サイトのチャンネル名による部屋データのファイル
    /// </summary>
    private string RoomDataPath()
    {
      // Twitch's channel box is the default; the later checks override it according to the saved
      // platform setting, not the combo box. Example: YouTube mode with channel "abc" gives
      // Data_Path\Roomabc.dat, and an empty box gives Data_Path\Room.dat.
      string auth = "";
      auth = twitchJoinCh.Text;
      if (Settings.Default.selectPlatform == (int)CommunicationMode.Twitch)
      {
        auth = twitchJoinCh.Text;
      }
      if (Settings.Default.selectPlatform == (int)CommunicationMode.Youtube)
      {
        auth = youtubeJoinCh.Text;
      }
      if (Settings.Default.selectPlatform == (int)CommunicationMode.Mixer)
      {
        auth = mixerJoinCh.Text;
      }
      if (Settings.Default.selectPlatform == (int)CommunicationMode.Multi)
      {
        auth = muitiChName.Text;
      }

      return Path.Combine(Data_Path,"Room" + auth + ".dat");
    }

    /// <summary>
    /// Opens the page in the default browser; a failure to launch is ignored.
    /// </summary>
    private void getTwitchPass_Click(object sender,EventArgs e)
    {
      try
      {
        Process.Start(@"https://www.twitchapps.com/tmi/");
      }
      catch (Exception ex) { }
    }

    /// <summary>
    /// Loads settings, then builds the language lists. Both combo boxes and all five LangKeyList
    /// collections are appended in the same loop, so combo index i selects entry i of every key
    /// list; the translate buttons depend on that alignment. isLoaded is set even if the language
    /// file fails to load.
    /// </summary>
    private void JoinerMain_Shown(object sender,EventArgs e)
    {
      Setting_Load();
      string langfile_name = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "languagelist.json");
      try
      {
        // Collects neutral culture names (those without a hyphen, such as "en") into oldLangList
        // without duplicates.
        var cinfs = CultureInfo.GetCultures(CultureTypes.AllCultures);
        var AddList = new List<string>();
        foreach (CultureInfo ci in cinfs)
        {
          if (!AddList.Contains(ci.Name))
          {
            if (ci.Name.IndexOf("-") < 0)
            {
              AddList.Add(ci.Name);
              oldLangList.Add(ci.Name);
            }
          }
        }

        // The language list is read as UTF-8 from languagelist.json next to the executable; a
        // missing file jumps to the outer catch and leaves the lists empty.
        var sr2 = new StreamReader(langfile_name,Encoding.UTF8);
        string org = sr2.ReadToEnd();
        sr2.Close();
        var jl = new Minovel_CommonLib.JsonListConverter();
        jl.Text = org.Replace("\r\n","");
        jl.DivideTransact_Message();
        int len = jl.Item.Count;
        for (int i = 0;i < len;i++)
        {
          var jlr = (JObject)jl.Item[i];
          // The No field is a string, so the X4 part has no effect and only the width of 4
          // applies: "1A" becomes "  1A:Name".
          LangList1.Items.Add(String.Format("{0,4:X4}:{1}",(string)jlr["No"],(string)jlr["Name"]));
          LangList2.Items.Add(String.Format("{0,4:X4}:{1}",(string)jlr["No"],(string)jlr["Name"]));
          LangKeyList_ms.Add((string)jlr["microsoft"]);
          LangKeyList_go.Add((string)jlr["google"]);
          LangKeyList_DL.Add((string)jlr["deepl"]);
          LangKeyList_AWS.Add((string)jlr["aws"]);
          LangKeyList_Watson.Add((string)jlr["watson"]);
        }
        // Setting an out-of-range saved index throws, and the catch falls back to fixed positions;
        // a saved -1 does not throw, so it is handled by the checks inside.
        try
        {
          LangList1.SelectedIndex = Settings.Default.LangList1;
          LangList2.SelectedIndex = Settings.Default.LangList2;
          if (LangList1.SelectedIndex < 0)
          {
            LangList1.SelectedIndex = 43;
          }
          if (LangList2.SelectedIndex < 0)
          {
            LangList2.SelectedIndex = 16;
          }
        }
        catch (Exception ex)
        {
          LangList1.SelectedIndex = 43;
          LangList2.SelectedIndex = 16;
        }
      }
      catch (Exception ex)
      {
      }

      isLoaded = true;

      Refresh();
    }

    /// <summary>
    /// 翻訳
    /// </summary>
    private void GoTranslation_Click(object sender,EventArgs e)
    {
      // Language codes come from the Google list by default; engine index 2 uses the ms list, 3
      // the DL list and 4 the Watson list, and any other index keeps the Google codes.
      string lang1 = LangKeyList_go[LangList1.SelectedIndex];
      string lang2 = LangKeyList_go[LangList2.SelectedIndex];
      if (Settings.Default.cb_SelectEngine == 2)
      {
        lang1 = LangKeyList_ms[LangList1.SelectedIndex];
        lang2 = LangKeyList_ms[LangList2.SelectedIndex];
      }
      if (Settings.Default.cb_SelectEngine == 3)
      {
        lang1 = LangKeyList_DL[LangList1.SelectedIndex];
        lang2 = LangKeyList_DL[LangList2.SelectedIndex];
      }
      if (Settings.Default.cb_SelectEngine == 4)
      {
        lang1 = LangKeyList_Watson[LangList1.SelectedIndex];
        lang2 = LangKeyList_Watson[LangList2.SelectedIndex];
      }
      // InputText2 is emptied first so the result delivered by AddItem with ItemID 2 is the only
      // content, and a send waiting on that box can tell when it has arrived.
      InputText2.Text = "";
      string TransText = InputText1.Text;
      AddTransItem("",TransText,2,lang1,lang2);
    }

    /// <summary>
    /// 発言
    /// </summary>
    public async void GoSendText_Click(object sender,EventArgs e)
    {
      // When there is source text but no translation, this requests one and blocks on waitTrans
      // until AddItem's ItemID 2 path or a finished send sets it.
      if (string.IsNullOrEmpty(InputText2.Text))
      {
        if (string.IsNullOrEmpty(InputText1.Text) == false)
        {
          GoTranslation_Click(sender,e);
          waitTrans.Wait();
        }
      }
      if (string.IsNullOrEmpty(InputText2.Text))
      {
        return;
      }

      if (DebugTestMode.Checked)
      {
        // テストモード
        return;
      }

      // 各サイトの送信で入力欄が消されるので、先に送る文を取っておく
      var sendText = InputText2.Text;
      // Each connected platform is handled in turn. The message is first echoed through
      // Procedure_ComeMessage, with the last argument true when the call came from code rather
      // than a click (sender null). The send then runs on the UI thread through Invoke inside
      // Task.Run.
      if (twitchConnected)
      {
        Procedure_ComeMessage(sendText,twitchUser.Text,sender == null);
        await Task.Run(() => Invoke(new Action(() =>
        {
          // Each non-blank line is sent as its own message with trailing whitespace removed:
          // "a\r\n\r\nb  " sends "a" and "b".
          var bufs = sendText.Replace("\r\n","\n").Split('\n');
          for (int i = 0;i < bufs.Length;i++)
          {
            try
            {
              if (bufs[i].TrimEnd().Length > 0)
              {
                twitchClient.LocalUser.SendMessage(twitchClient.Channels[0].Name,bufs[i].TrimEnd());
              }
            }
            catch { }
          }
          // 終了処理
          InputText1.Clear();
          InputText2.Clear();
          InputText1.Focus();
          // OldLangSelect of -1 means there is nothing to restore; otherwise LangList2 gets its
          // earlier selection back and the marker is reset.
          if (OldLangSelect >= 0)
          {
            LangList2.SelectedIndex = OldLangSelect;
            OldLangSelect = -1;
          }

          waitTrans.Set();
        }
        )));
      }
      if (YoutubeConnected)
      {
        // Input mode 0 returns here, which also skips the Mixer block below.
        if (SelectInputMode.SelectedIndex == 0)
        {
          // 読み上げのみモード
          return;
        }
        // youtube
        Procedure_ComeMessage(sendText,Settings.Default.YoutubeUserName,sender == null);
        await Task.Run(() => Invoke(new Action(() =>
        {
          var bufs = sendText.Replace("\r\n","\n").Split('\n');
          for (int i = 0;i < bufs.Length;i++)
          {
            try
            {
              if (bufs[i].TrimEnd().Length > 0)
              {
                // Each line becomes a textMessageEvent on the current liveChatId. ExecuteAsync is
                // not awaited, so a failing request is not caught by the surrounding try.
                var msg = new Google.Apis.YouTube.v3.Data.LiveChatMessage();
                var snp = new Google.Apis.YouTube.v3.Data.LiveChatMessageSnippet();
                var det = new Google.Apis.YouTube.v3.Data.LiveChatTextMessageDetails();
                det.MessageText = bufs[i].TrimEnd();
                snp.TextMessageDetails = det;
                snp.LiveChatId = liveChatId;
                snp.Type = "textMessageEvent";
                msg.Snippet = snp;
                var reqs = youtubeService.LiveChatMessages.Insert(msg,"snippet");
                reqs.ExecuteAsync();
              }
            }
            catch { }
          }
          // 終了処理
          InputText1.Clear();
          InputText2.Clear();
          InputText1.Focus();
          if (OldLangSelect >= 0)
          {
            LangList2.SelectedIndex = OldLangSelect;
            OldLangSelect = -1;
          }

          waitTrans.Set();
        }
        )));
      }
      if (MixerConnected)
      {
        // mixer
        Procedure_ComeMessage(sendText,Settings.Default.MixerUserName,sender == null);
        await Task.Run(() => Invoke(new Action(() =>
        {
          var bufs = sendText.Replace("\r\n","\n").Split('\n');
          for (int i = 0;i < bufs.Length;i++)
          {
            try
            {
              if (bufs[i].TrimEnd().Length > 0)
              {
                // SendMessageAsync is not awaited, so failures that happen after the call returns
                // are not caught here.
                mixer.SendMessageAsync($"{bufs[i].TrimEnd()}");
              }
            }
            catch { }
          }
          // 終了処理
          InputText1.Clear();
          InputText2.Clear();
          InputText1.Focus();
          if (OldLangSelect >= 0)
          {
            LangList2.SelectedIndex = OldLangSelect;
            OldLangSelect = -1;
          }

          waitTrans.Set();
        }
        )));
      }
    }

    /// <summary>
    /// 逆翻訳
    /// </summary>
    private void GoReverseTrans_Click(object sender,EventArgs e)
    {
      // Same engine-based code choice as GoTranslation_Click, but InputText2 is the source and the
      // result goes to InputText1 through ItemID 1, with the language pair swapped.
      string lang1 = LangKeyList_go[LangList1.SelectedIndex];
      string lang2 = LangKeyList_go[LangList2.SelectedIndex];
      if (Settings.Default.cb_SelectEngine == 2)
      {
        lang1 = LangKeyList_ms[LangList1.SelectedIndex];
        lang2 = LangKeyList_ms[LangList2.SelectedIndex];
      }
      if (Settings.Default.cb_SelectEngine == 3)
      {
        lang1 = LangKeyList_DL[LangList1.SelectedIndex];
        lang2 = LangKeyList_DL[LangList2.SelectedIndex];
      }
      if (Settings.Default.cb_SelectEngine == 4)
      {
        lang1 = LangKeyList_Watson[LangList1.SelectedIndex];
        lang2 = LangKeyList_Watson[LangList2.SelectedIndex];
      }
      InputText1.Text = "";
      string TransText = InputText2.Text;
      AddTransItem("",TransText,1,lang2,lang1);
    }

    /// <summary>
    /// Copies control state into Settings.Default, then saves it, then writes the user table to
    /// User.dat. Each stage has its own try, so a failure while copying values still lets the save
    /// and the file write run.
    /// </summary>
    public void Setting_Save()
    {
      try
      {
        Settings.Default.twitchServer = twitchServer.Text;
        Settings.Default.twitchPort = twitchPort.Value;
        // The password and keys are stored through YukarinetteEnc rather than as typed; the Twitch
        // password and Mixer key use a different second argument from the API keys.
        Settings.Default.twitchPassword = YukarinetteEnc(twitchPassword.Text,"KanakO");
        Settings.Default.twitchUser = twitchUser.Text;

        Settings.Default.isUpgraded = true;
        Settings.Default.DisplayedTranslatedText = DisplayedTranslatedText.Checked;

        Settings.Default.twitchJoinCh = twitchJoinCh.Text;
        Settings.Default.youtubeJoinCh = youtubeJoinCh.Text;
        Settings.Default.mixerJoinCh = mixerJoinCh.Text;
        Settings.Default.muitiChName = muitiChName.Text;
        Settings.Default.LangList1 = LangList1.SelectedIndex;
        Settings.Default.LangList2 = LangList2.SelectedIndex;
        Settings.Default.cb_SelectEngine = cb_SelectEngine.SelectedIndex;

        Settings.Default.DisplayedOriginalText = DisplayedOriginalText.Checked;
        Settings.Default.ChangeAPIKey_Google = YukarinetteEnc(ChangeAPIKey_Google.Text,"Kanako");
        Settings.Default.ChangeAPIKey_MS = YukarinetteEnc(ChangeAPIKey_MS.Text,"Kanako");
        Settings.Default.ChangeAPIKey_DeepL = YukarinetteEnc(ChangeAPIKey_DeepL.Text,"Kanako");
        Settings.Default.ChangeAPIKey_GoogleYoutube = YukarinetteEnc(ChangeAPIKey_GoogleYoutube.Text,"Kanako");
        Settings.Default.ChangeAPIKey_Watson = YukarinetteEnc(ChangeAPIKey_Watson.Text,"Kanako");
        Settings.Default.ChangeAPIInst_Watson = ChangeAPIInst_Watson.Text;
        Settings.Default.MixerAccessKey = YukarinetteEnc(MixerAccessKey.Text,"KanakO");

        Settings.Default.YoutubeUserName = YoutubeUserName.Text;
        Settings.Default.MixerUserName = MixerUserName.Text;

        Settings.Default.SendBoyomichan = SendBoyomichan.Checked;
        Settings.Default.BouyomiPort = BouyomiPort.Value;
        Settings.Default.SendBoyomichan_Before = SendBoyomichan_Before.Checked;
        Settings.Default.SendBoyomichan_After = SendBoyomichan_After.Checked;
        Settings.Default.BouyomiVoice_Before = BouyomiVoice_Before.Value;
        Settings.Default.BouyomiVoice_After = BouyomiVoice_After.Value;

        Settings.Default.DisplayedOriginalText = DisplayedOriginalText.Checked;
        Settings.Default.DisplayedTranslatedText = DisplayedTranslatedText.Checked;
        Settings.Default.IgnoreShow_Command = IgnoreShow_Command.Checked;
        Settings.Default.IgnoreShow_CompareAB = IgnoreShow_CompareAB.Checked;
        Settings.Default.IgnoredUser = IgnoredUser.Text;
        Settings.Default.IgnoreShow_Tag = IgnoreShow_Tag.Checked;

        Settings.Default.SpeakUserName = SpeakUserName.Checked;

        Settings.Default.Title_Original = Title_Original.Text;
        Settings.Default.Title_Trans = Title_Trans.Text;
        Settings.Default.CustomDicFromFile = CustomDicFromFile.Text;

        Settings.Default.tsID = tsID.Checked;
        Settings.Default.tsLastDate = tsLastDate.Checked;
        Settings.Default.tsFirstTalk = tsFirstTalk.Checked;
        Settings.Default.tsCount = tsCount.Checked;
        Settings.Default.tsLang = tsLang.Checked;
        Settings.Default.tsNickname1 = tsNickname1.Checked;
        Settings.Default.tsNickname2 = tsNickname2.Checked;
        Settings.Default.tsCalc = tsCalc.Checked;

        Settings.Default.BouyoumiMethod = BouyoumiMethod.SelectedIndex;

        Settings.Default.AllViewMode = mnu_AllViewMode.Checked;
        Settings.Default.ReplaceMention = ReplaceMention.Checked;

        Settings.Default.selectPlatform = selectPlatform.SelectedIndex;

        Settings.Default.SelectInputMode = SelectInputMode.SelectedIndex;
        Settings.Default.SelectAzureRegion = SelectAzureRegion.Text;
        Settings.Default.MaxViewLine = (int)MaxViewLine.Value;
        Settings.Default.NoTranslate_withHiragana = NoTranslate_withHiragana.Checked;
        Settings.Default.NoTranslate_withLang = NoTranslate_withLang.Checked;

        Settings.Default.UserMemoTextBackColor = UserMemoText.BackColor;
        Settings.Default.UserMemoTextForeColor = UserMemoText.ForeColor;
        Settings.Default.UserMemoTextFont = UserMemoText.Font;

        Settings.Default.ChatDataBackColor = ChatData.BackColor;
        Settings.Default.ChatDataForeColor = ChatData.ForeColor;
        Settings.Default.ChatDataFont = ChatData.Font;

        Settings.Default.ChatLogFont = ChatLog.Font;
        Settings.Default.InputText1Font = InputText1.Font;
        Settings.Default.InputText2Font = InputText2.Font;

        Settings.Default.ChatDataFont = ChatData.DefaultCellStyle.Font;

        Settings.Default.UserMemoTextFont = UserMemoText.Font;

        Settings.Default.AnanlyzePanelWidth = AnanlyzePanel.Width;

        // データ列の並び順を保存
        try
        {
          // Column layout is stored as JSON keyed by header text: a column "ID" shown at position
          // 2 yields ID_pos=2 and ID_en=true.
          var js = new Minovel_CommonLib.JsonConverter();
          for (int i = 0;i < ChatData.ColumnCount;i++)
          {
            js.Item[ChatData.Columns[i].HeaderText + "_pos"] = ChatData.Columns[i].DisplayIndex;
            js.Item[ChatData.Columns[i].HeaderText + "_en"] = ChatData.Columns[i].Visible;
          }
          Settings.Default.ChatDataIndex = js.Text;
        }
        catch { }

        //ウィンドウの最大化対策
        if (WindowState == FormWindowState.Normal)
          Settings.Default.Bounds = Bounds;
        else
          Settings.Default.Bounds = RestoreBounds;

        Settings.Default.WindowState = WindowState;

        // Packs the multi-platform checkboxes into a bitmask with item 0 in bit 0, by walking from
        // the last item down: with three items where 0 and 2 are checked, the steps give 1, then
        // 2, then 5 (binary 101).
        uint chk = 0;
        for (int i = selectPlatformMulti.Items.Count - 1;i >= 0;--i)
          chk = (chk << 1) | ((selectPlatformMulti.GetItemCheckState(i) == CheckState.Checked) ? 1U : 0U);
        Settings.Default.MultiPFCheckState = chk;
      }
      catch (Exception ex)
      {
      }
      try
      {
        Settings.Default.Save();
      }
      catch (Exception ex) { }

      // The user table is written with its schema even when saving the settings failed.
      try
      {
        string fn = Path.Combine(Data_Path,"User.dat");
        dataSet2.WriteXml(fn,XmlWriteMode.WriteSchema);
      }
      catch (Exception ex) { }
    }
  }
}
