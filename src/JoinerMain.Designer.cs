using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace TwiChaDash
{
    public partial class JoinerMain
    {
        /// <summary>子コントロールを置く (位置と幅と文字)</summary>
        private static T Put<T>(Control parent, T c, string text, int x, int y, int width) where T : Control
        {
            c.Text = text;
            c.Location = new Point(x, y);
            c.Width = width;
            parent.Controls.Add(c);
            return c;
        }

        private static T DockIn<T>(Control parent, T c, DockStyle dock, int size = 0) where T : Control
        {
            c.Dock = dock;
            if (dock == DockStyle.Left || dock == DockStyle.Right)
            {
                c.Width = size;
            }
            else if (size > 0)
            {
                c.Height = size;
            }
            parent.Controls.Add(c);
            return c;
        }

        private static NumericUpDown Range(NumericUpDown n, int min, int max)
        {
            n.Minimum = min;
            n.Maximum = max;
            return n;
        }

        private static ToolStripMenuItem CheckItem(ToolStripMenuItem item, string text)
        {
            item.Text = text;
            item.CheckOnClick = true;
            item.Checked = true;
            return item;
        }

        private void InitializeComponent()
        {
            components = new Container();
            toolTip1 = new ToolTip(components);
            fontDialog1 = new FontDialog();
            colorDialog1 = new ColorDialog();
            openFileDialogDic = new OpenFileDialog { Filter = "辞書 (*.txt;*.csv)|*.txt;*.csv|すべて|*.*" };
            openFileDialogPy = new OpenFileDialog { Filter = "Python (*.py)|*.py" };
            RoomListUpdate = new Timer(components) { Interval = 500 };
            StartFlash = new Timer(components) { Interval = 500, Enabled = true };
            RoomListUpdate.Tick += RoomListUpdate_Tick;
            StartFlash.Tick += StartFlash_Tick;

            // データセット
            dataSet1 = new DataSet("RoomData");
            dataTable1 = new DataTable("Room");
            dataColumn1 = new DataColumn("ID", typeof(string));
            dataColumn2 = new DataColumn("LastDate", typeof(DateTime));
            dataColumn3 = new DataColumn("FirstCheck", typeof(string));
            dataColumn4 = new DataColumn("Count", typeof(int));
            dataColumn5 = new DataColumn("Language", typeof(string));
            dataColumn6 = new DataColumn("Nickname1", typeof(string));
            dataColumn7 = new DataColumn("Nickname2", typeof(string));
            dataColumn8 = new DataColumn("calc", typeof(string));
            dataTable1.Columns.AddRange(new[] { dataColumn1, dataColumn2, dataColumn3, dataColumn4, dataColumn5, dataColumn6, dataColumn7, dataColumn8 });
            dataSet1.Tables.Add(dataTable1);
            dataSet2 = new DataSet("UserData");
            dataTable4 = new DataTable("User");
            dataColumn9 = new DataColumn("ID", typeof(string));
            dataColumn10 = new DataColumn("Message", typeof(string));
            dataTable4.Columns.AddRange(new[] { dataColumn9, dataColumn10 });
            dataSet2.Tables.Add(dataTable4);

            // メニュー
            ListMenu = new ContextMenuStrip(components);
            SelectFont = new ToolStripMenuItem("フォント");
            toolStripMenuItem1 = new ToolStripSeparator();
            mnu_AllViewMode = new ToolStripMenuItem("ログだけ表示") { CheckOnClick = true };
            toolStripMenuItem2 = new ToolStripSeparator();
            mnu_BackColor_odd = new ToolStripMenuItem("背景色 (奇数行)");
            mnu_BackColor_even = new ToolStripMenuItem("背景色 (偶数行)");
            mnu_ForeColor = new ToolStripMenuItem("文字色");
            mnu_TransColor = new ToolStripMenuItem("翻訳文の文字色");
            toolStripMenuItem3 = new ToolStripSeparator();
            mnu_ShowID = CheckItem(new ToolStripMenuItem(), "ID を表示");
            mnu_ShowName = CheckItem(new ToolStripMenuItem(), "名前を表示");
            mnu_ShowTime = CheckItem(new ToolStripMenuItem(), "時刻を表示");
            mnu_ShowLang = CheckItem(new ToolStripMenuItem(), "言語を表示");
            DisplayedOriginalText = CheckItem(new ToolStripMenuItem(), "原文を表示");
            DisplayedTranslatedText = CheckItem(new ToolStripMenuItem(), "翻訳文を表示");
            toolStripMenuItem4 = new ToolStripSeparator();
            mnu_ListFont = new ToolStripMenuItem("ログのフォント");
            ListMenu.Items.AddRange(new ToolStripItem[] { SelectFont, toolStripMenuItem1, mnu_AllViewMode, toolStripMenuItem2, mnu_BackColor_odd, mnu_BackColor_even, mnu_ForeColor, mnu_TransColor, toolStripMenuItem3, mnu_ShowID, mnu_ShowName, mnu_ShowTime, mnu_ShowLang, DisplayedOriginalText, DisplayedTranslatedText, toolStripMenuItem4, mnu_ListFont });
            ListItem = new ContextMenuStrip(components);
            tsID = CheckItem(new ToolStripMenuItem(), "ID");
            tsLastDate = CheckItem(new ToolStripMenuItem(), "最終発言");
            tsFirstTalk = CheckItem(new ToolStripMenuItem(), "初回");
            tsCount = CheckItem(new ToolStripMenuItem(), "回数");
            tsLang = CheckItem(new ToolStripMenuItem(), "言語");
            tsNickname1 = CheckItem(new ToolStripMenuItem(), "呼び名1");
            tsNickname2 = CheckItem(new ToolStripMenuItem(), "呼び名2");
            tsCalc = CheckItem(new ToolStripMenuItem(), "集計");
            ListItem.Items.AddRange(new ToolStripItem[] { tsID, tsLastDate, tsFirstTalk, tsCount, tsLang, tsNickname1, tsNickname2, tsCalc });
            InputFrameMenu = new ContextMenuStrip(components);
            mnu_Font_Text = new ToolStripMenuItem("フォント");
            mnu_ForeColor_Text = new ToolStripMenuItem("文字色");
            mnu_BackColor_text = new ToolStripMenuItem("背景色");
            InputFrameMenu.Items.AddRange(new ToolStripItem[] { mnu_Font_Text, mnu_ForeColor_Text, mnu_BackColor_text });

            // 全体
            statusStrip1 = new StatusStrip();
            StatusText = new ToolStripStatusLabel { Spring = true, TextAlign = ContentAlignment.MiddleLeft };
            Version = new ToolStripStatusLabel("1.0.0");
            statusStrip1.Items.AddRange(new ToolStripItem[] { StatusText, Version });
            MainTab = new TabControl { Dock = DockStyle.Fill };
            tp_Main = new TabPage("チャット");
            tp_Setting = new TabPage("接続");
            tp_Setting2 = new TabPage("表示");
            tp_TransEngine = new TabPage("翻訳エンジン");
            tp_Reader = new TabPage("読み上げ");
            tp_Comm = new TabPage("連携");
            tp_APP = new TabPage("カスタムアプリ");
            tp_Version = new TabPage("バージョン");
            MainTab.TabPages.AddRange(new[] { tp_Main, tp_Setting, tp_Setting2, tp_TransEngine, tp_Reader, tp_Comm, tp_APP, tp_Version });
            Controls.Add(MainTab);
            Controls.Add(statusStrip1);

            // チャット: ログと入力欄
            MainPanel = DockIn(tp_Main, new Panel(), DockStyle.Fill);
            ActivePanelSplit = DockIn(tp_Main, new Splitter(), DockStyle.Right, 4);
            AnanlyzePanel = DockIn(tp_Main, new Panel(), DockStyle.Right, 320);
            SidePanel = DockIn(tp_Main, new Panel(), DockStyle.Left, 48);
            ChatLog = DockIn(MainPanel, new DataGridView(), DockStyle.Fill);
            OriginalSplit = DockIn(MainPanel, new Splitter(), DockStyle.Bottom, 4);
            OriginalTextPanel = DockIn(MainPanel, new Panel(), DockStyle.Bottom, 64);
            TransSplit = DockIn(MainPanel, new Splitter(), DockStyle.Bottom, 4);
            TransTextPanel = DockIn(MainPanel, new Panel(), DockStyle.Bottom, 64);
            Log = new DataGridViewTextBoxColumn { Name = "Log", HeaderText = "ログ", AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill };
            ChatLog.DefaultCellStyle.WrapMode = DataGridViewTriState.True;
            ChatLog.Columns.Add(Log);
            ChatLog.AllowUserToAddRows = false;
            ChatLog.AllowUserToDeleteRows = false;
            ChatLog.ReadOnly = true;
            ChatLog.RowHeadersVisible = false;
            ChatLog.ColumnHeadersVisible = false;
            ChatLog.MultiSelect = false;
            ChatLog.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            ChatLog.ContextMenuStrip = ListMenu;
            // Mono は追加した行の高さを文字に合わせないので、ここで合わせる
            ChatLog.RowsAdded += (sender, e) => ChatLog.AutoResizeRow(e.RowIndex, DataGridViewAutoSizeRowMode.AllCells);

            InputText1 = DockIn(OriginalTextPanel, new TextBox { Multiline = true }, DockStyle.Fill);
            panel4 = DockIn(OriginalTextPanel, new Panel(), DockStyle.Right, 200);
            LangList1 = Put(panel4, new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList }, "", 2, 2, 196);
            GoTranslation = Put(panel4, new Button(), "翻訳", 2, 30, 96);
            GoSendTextOriginal = Put(panel4, new Button(), "原文を送信", 102, 30, 96);
            InputText1s = Put(panel4, new TextBox { Visible = false }, "", 2, 60, 10);
            InputText2 = DockIn(TransTextPanel, new TextBox { Multiline = true }, DockStyle.Fill);
            panel6 = DockIn(TransTextPanel, new Panel(), DockStyle.Right, 200);
            LangList2 = Put(panel6, new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList }, "", 2, 2, 196);
            GoReverseTrans = Put(panel6, new Button(), "逆翻訳", 2, 30, 96);
            GoSendText = Put(panel6, new Button(), "翻訳文を送信", 102, 30, 96);
            InputText2s = Put(panel6, new TextBox { Visible = false }, "", 2, 60, 10);

            flowLayoutPanel1 = DockIn(SidePanel, new FlowLayoutPanel(), DockStyle.Fill);
            IRCLogin = Put(flowLayoutPanel1, new Button { Height = 40 }, "接続", 0, 0, 42);
            IRCLogout = Put(flowLayoutPanel1, new Button { Height = 40, Enabled = false }, "切断", 0, 0, 42);
            ClearLog = Put(flowLayoutPanel1, new Button { Height = 40 }, "ログ消去", 0, 0, 42);
            ChatAutoScroll = Put(flowLayoutPanel1, new CheckBox { Checked = true, Height = 40 }, "自動スクロール", 0, 0, 42);
            DebugTestMode = Put(flowLayoutPanel1, new CheckBox { Height = 40 }, "送信しない", 0, 0, 42);

            // 分析: ユーザー一覧、集計、グラフ
            AnalyzeControl = DockIn(AnanlyzePanel, new TabControl(), DockStyle.Fill);
            tp_Memo = new TabPage("ユーザー");
            tp_Calc = new TabPage("集計");
            tp_Analyze = new TabPage("グラフ");
            AnalyzeControl.TabPages.AddRange(new[] { tp_Memo, tp_Calc, tp_Analyze });
            ChatData = DockIn(tp_Memo, new DataGridView(), DockStyle.Fill);
            splitter4 = DockIn(tp_Memo, new Splitter(), DockStyle.Bottom, 4);
            UserMemoText = DockIn(tp_Memo, new TextBox { Multiline = true, Enabled = false }, DockStyle.Bottom, 80);
            panel7 = DockIn(tp_Memo, new Panel(), DockStyle.Top, 60);
            AddRoomItem = Put(panel7, new Button(), "追加", 2, 2, 60);
            DelRoomItem = Put(panel7, new Button(), "削除", 64, 2, 60);
            ListClear = Put(panel7, new Button(), "全消去", 126, 2, 60);
            ResetCounter = Put(panel7, new Button(), "回数を0に", 188, 2, 80);
            FirstCheckClear = Put(panel7, new Button(), "初回印を消す", 2, 30, 90);
            btLoadRoomData = Put(panel7, new Button(), "読込", 94, 30, 60);
            btRoomDataSave = Put(panel7, new Button { Enabled = false }, "保存", 156, 30, 60);
            label10 = Put(panel7, new Label(), "右クリックで列", 220, 34, 90);
            ID = new DataGridViewTextBoxColumn { Name = "ID", DataPropertyName = "ID", HeaderText = "ID" };
            LastDate = new DataGridViewTextBoxColumn { Name = "LastDate", DataPropertyName = "LastDate", HeaderText = "最終発言" };
            FirstCheck = new DataGridViewTextBoxColumn { Name = "FirstCheck", DataPropertyName = "FirstCheck", HeaderText = "初回" };
            Count = new DataGridViewTextBoxColumn { Name = "Count", DataPropertyName = "Count", HeaderText = "回数" };
            Language = new DataGridViewTextBoxColumn { Name = "Language", DataPropertyName = "Language", HeaderText = "言語" };
            Nickname1 = new DataGridViewTextBoxColumn { Name = "Nickname1", DataPropertyName = "Nickname1", HeaderText = "呼び名1" };
            Nickname2 = new DataGridViewTextBoxColumn { Name = "Nickname2", DataPropertyName = "Nickname2", HeaderText = "呼び名2" };
            calc = new DataGridViewTextBoxColumn { Name = "calc", DataPropertyName = "calc", HeaderText = "集計" };
            ChatData.AutoGenerateColumns = false;
            ChatData.Columns.AddRange(new DataGridViewColumn[] { ID, LastDate, FirstCheck, Count, Language, Nickname1, Nickname2, calc });
            ChatData.AllowUserToAddRows = false;
            ChatData.RowHeadersVisible = false;
            ChatData.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            ChatData.DataSource = dataSet1;
            ChatData.DataMember = "Room";
            ChatData.ContextMenuStrip = ListItem;
            panel1 = DockIn(tp_Calc, new Panel(), DockStyle.Fill);
            AutoCalc = Put(panel1, new CheckBox(), "発言を集計する", 8, 8, 200);
            AutoCalcDel = Put(panel1, new Button(), "集計を消す", 210, 6, 90);
            groupBox8 = Put(panel1, new GroupBox { Height = 80 }, "正規表現で取り出す", 8, 36, 296);
            AutoCalcExp = Put(groupBox8, new CheckBox(), "使う", 8, 20, 80);
            RegExCheck = Put(groupBox8, new Button(), "確認", 200, 18, 80);
            AutoCalcExpText = Put(groupBox8, new TextBox(), "", 8, 48, 280);
            chart1 = DockIn(tp_Analyze, new System.Windows.Forms.DataVisualization.Charting.Chart(), DockStyle.Fill);

            // 接続
            groupBox9 = DockIn(tp_Setting, new GroupBox(), DockStyle.Top, 52);
            groupBox9.Text = "配信サイト";
            selectPlatform = Put(groupBox9, new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList }, "", 8, 20, 200);
            selectPlatform.Items.AddRange(new object[] { "Twitch", "YouTube Live", "Mixer", "複数" });
            PFSetting = new TabControl { Dock = DockStyle.Fill };
            tp_Twitch = new TabPage("Twitch");
            tp_Youtube = new TabPage("YouTube Live");
            tp_Mixer = new TabPage("Mixer");
            tp_MultiPF = new TabPage("複数");
            PFSetting.TabPages.AddRange(new[] { tp_Twitch, tp_Youtube, tp_Mixer, tp_MultiPF });
            tp_Setting.Controls.Add(PFSetting);
            PFSetting.BringToFront();

            twitch_chat = DockIn(tp_Twitch, new GroupBox(), DockStyle.Fill);
            twitch_chat.Text = "Twitch チャット";
            label2 = Put(twitch_chat, new Label(), "サーバー", 8, 24, 110);
            twitchServer = Put(twitch_chat, new TextBox(), "", 120, 20, 200);
            label161 = Put(twitch_chat, new Label(), "ポート", 8, 52, 110);
            twitchPort = Put(twitch_chat, Range(new NumericUpDown(), 0, 65535), "", 120, 48, 80);
            label162 = Put(twitch_chat, new Label(), "ユーザー", 8, 80, 110);
            twitchUser = Put(twitch_chat, new TextBox(), "", 120, 76, 200);
            label163 = Put(twitch_chat, new Label(), "パスワード", 8, 108, 110);
            twitchPassword = Put(twitch_chat, new TextBox { UseSystemPasswordChar = true }, "", 120, 104, 200);
            getTwitchPass = Put(twitch_chat, new Button(), "取得", 326, 102, 60);
            Put(twitch_chat, new Label(), "チャンネル", 8, 136, 110);
            twitchJoinCh = Put(twitch_chat, new TextBox(), "", 120, 132, 200);

            YoutubeLiveSetting = DockIn(tp_Youtube, new GroupBox(), DockStyle.Fill);
            YoutubeLiveSetting.Text = "YouTube Live チャット";
            label3 = Put(YoutubeLiveSetting, new Label(), "モード", 8, 24, 110);
            SelectInputMode = Put(YoutubeLiveSetting, new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList }, "", 120, 20, 200);
            SelectInputMode.Items.AddRange(new object[] { "読み取りのみ", "API キーで投稿" });
            label7 = Put(YoutubeLiveSetting, new Label(), "API キー", 8, 52, 110);
            ChangeAPIKey_GoogleYoutube = Put(YoutubeLiveSetting, new TextBox { UseSystemPasswordChar = true }, "", 120, 48, 200);
            GetYoutubeKey = Put(YoutubeLiveSetting, new Button(), "取得", 326, 46, 60);
            label21 = Put(YoutubeLiveSetting, new Label(), "チャンネル ID", 8, 80, 110);
            YoutubeUserName = Put(YoutubeLiveSetting, new TextBox(), "", 120, 76, 200);
            label25 = Put(YoutubeLiveSetting, new Label(), "動画 ID / URL", 8, 108, 110);
            youtubeJoinCh = Put(YoutubeLiveSetting, new TextBox(), "", 120, 104, 200);
            label24 = Put(YoutubeLiveSetting, new Label(), "動画 ID が空のときはチャンネルの配信を探します", 8, 136, 380);
            label26 = Put(YoutubeLiveSetting, new Label(), "", 8, 160, 10);

            mixerSetting = DockIn(tp_Mixer, new GroupBox(), DockStyle.Fill);
            mixerSetting.Text = "Mixer チャット";
            label22 = Put(mixerSetting, new Label(), "ユーザー名", 8, 24, 110);
            MixerUserName = Put(mixerSetting, new TextBox(), "", 120, 20, 200);
            label14 = Put(mixerSetting, new Label(), "アクセスキー", 8, 52, 110);
            MixerAccessKey = Put(mixerSetting, new TextBox { UseSystemPasswordChar = true }, "", 120, 48, 200);
            GetMixerKey = Put(mixerSetting, new Button(), "取得", 326, 46, 60);
            label29 = Put(mixerSetting, new Label(), "チャンネル", 8, 80, 110);
            mixerJoinCh = Put(mixerSetting, new TextBox(), "", 120, 76, 200);
            label15 = Put(mixerSetting, new Label(), "", 8, 108, 10);
            label16 = Put(mixerSetting, new Label(), "", 8, 124, 10);
            label30 = Put(mixerSetting, new Label(), "", 8, 140, 10);

            multiSetting = DockIn(tp_MultiPF, new GroupBox(), DockStyle.Fill);
            multiSetting.Text = "複数のサイトに接続";
            label23 = Put(multiSetting, new Label(), "接続するサイト", 8, 24, 110);
            selectPlatformMulti = Put(multiSetting, new CheckedListBox { Height = 60, CheckOnClick = true }, "", 120, 20, 200);
            selectPlatformMulti.Items.AddRange(new object[] { "Twitch", "YouTube Live", "Mixer" });
            label31 = Put(multiSetting, new Label(), "保存名", 8, 88, 110);
            muitiChName = Put(multiSetting, new TextBox(), "", 120, 84, 200);
            label32 = Put(multiSetting, new Label(), "各サイトの設定は各タブで", 8, 116, 300);

            // 表示
            groupBox3 = Put(tp_Setting2, new GroupBox { Height = 200 }, "表示しない発言", 8, 8, 300);
            IgnoreShow_CompareAB = Put(groupBox3, new CheckBox(), "原文と翻訳が同じなら原文を省く", 8, 20, 280);
            IgnoreShow_Command = Put(groupBox3, new CheckBox(), "コマンド (! と下の行で始まる)", 8, 44, 280);
            IgnoreShow_CommandList = Put(groupBox3, new TextBox { Multiline = true, Height = 50 }, "", 8, 68, 280);
            IgnoreShow_Tag = Put(groupBox3, new CheckBox(), "下の文字列を消す", 8, 122, 280);
            IgnoreShow_TagList = Put(groupBox3, new TextBox { Multiline = true, Height = 50 }, "", 8, 146, 280);
            IgnoredUserGroup = Put(tp_Setting2, new GroupBox { Height = 120 }, "無視するユーザー", 316, 8, 300);
            label5 = Put(IgnoredUserGroup, new Label(), "一行に一人 (カンマ区切りも可)", 8, 20, 280);
            IgnoredUser = Put(IgnoredUserGroup, new TextBox { Multiline = true, Height = 70 }, "", 8, 42, 280);
            groupBox4 = Put(tp_Setting2, new GroupBox { Height = 80 }, "ユーザー辞書", 316, 136, 300);
            label4 = Put(groupBox4, new Label(), "一行に「元,置換後」", 8, 20, 280);
            CustomDicFromFile = Put(groupBox4, new TextBox(), "", 8, 46, 220);
            UserDicSelect = Put(groupBox4, new Button(), "選択", 232, 44, 60);
            label112 = Put(groupBox4, new Label(), "", 8, 70, 10);
            groupBox2 = Put(tp_Setting2, new GroupBox { Height = 50 }, "メンション", 8, 216, 300);
            ReplaceMention = Put(groupBox2, new CheckBox(), "@ID を呼び名に置き換える", 8, 20, 280);
            groupBox12 = Put(tp_Setting2, new GroupBox { Height = 50 }, "ログ", 316, 224, 300);
            label13 = Put(groupBox12, new Label(), "最大行数", 8, 24, 100);
            MaxViewLine = Put(groupBox12, Range(new NumericUpDown(), 1, 10000), "", 110, 20, 80);

            // 翻訳エンジン
            tc_Trans = DockIn(tp_TransEngine, new TabControl(), DockStyle.Fill);
            tabPage1 = new TabPage("エンジン");
            tabPage2 = new TabPage("翻訳しない条件");
            tc_Trans.TabPages.AddRange(new[] { tabPage1, tabPage2 });
            var engines = new object[] { "Google", "Google (API キー)", "Microsoft", "DeepL", "IBM Watson", "翻訳しない" };
            groupBox13 = Put(tabPage1, new GroupBox { Height = 80 }, "翻訳エンジン", 8, 8, 400);
            label82 = Put(groupBox13, new Label(), "第一", 8, 24, 100);
            cb_SelectEngine = Put(groupBox13, new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList }, "", 110, 20, 200);
            cb_SelectEngine.Items.AddRange(engines);
            label18 = Put(groupBox13, new Label(), "第二 (言語がないとき)", 8, 52, 100);
            cb_SelectEngine2 = Put(groupBox13, new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList }, "", 110, 48, 200);
            cb_SelectEngine2.Items.AddRange(engines);
            groupBox1 = Put(tabPage1, new GroupBox { Height = 200 }, "API キー", 8, 96, 400);
            label137 = Put(groupBox1, new Label(), "Google", 8, 24, 100);
            ChangeAPIKey_Google = Put(groupBox1, new TextBox { UseSystemPasswordChar = true }, "", 110, 20, 280);
            label138 = Put(groupBox1, new Label(), "Microsoft", 8, 52, 100);
            ChangeAPIKey_MS = Put(groupBox1, new TextBox { UseSystemPasswordChar = true }, "", 110, 48, 280);
            label12 = Put(groupBox1, new Label(), "Azure リージョン", 8, 80, 100);
            SelectAzureRegion = Put(groupBox1, new TextBox(), "", 110, 76, 280);
            label133 = Put(groupBox1, new Label(), "DeepL", 8, 108, 100);
            ChangeAPIKey_DeepL = Put(groupBox1, new TextBox { UseSystemPasswordChar = true }, "", 110, 104, 280);
            label194 = Put(groupBox1, new Label(), "Watson", 8, 136, 100);
            ChangeAPIKey_Watson = Put(groupBox1, new TextBox { UseSystemPasswordChar = true }, "", 110, 132, 280);
            label19 = Put(groupBox1, new Label(), "Watson URL", 8, 164, 100);
            ChangeAPIInst_Watson = Put(groupBox1, new TextBox(), "", 110, 160, 280);
            label20 = Put(groupBox1, new Label(), "", 8, 186, 10);
            groupBox11 = Put(tabPage2, new GroupBox { Height = 80 }, "翻訳しない", 8, 8, 400);
            NoTranslate_withHiragana = Put(groupBox11, new CheckBox(), "ひらがなを含む発言", 8, 20, 380);
            NoTranslate_withLang = Put(groupBox11, new CheckBox(), "自分の言語の発言", 8, 46, 380);

            // 読み上げ
            VoiceControl = DockIn(tp_Reader, new TabControl(), DockStyle.Fill);
            tpBouyomi = new TabPage("棒読みちゃん");
            tpReading = new TabPage("読み方");
            VoiceControl.TabPages.AddRange(new[] { tpBouyomi, tpReading });
            gp_Bouyomi = Put(tpBouyomi, new GroupBox { Height = 240 }, "棒読みちゃん", 8, 8, 400);
            SendBoyomichan = Put(gp_Bouyomi, new CheckBox(), "棒読みちゃんに送る", 8, 20, 200);
            label9 = Put(gp_Bouyomi, new Label(), "方式", 8, 52, 100);
            BouyoumiMethod = Put(gp_Bouyomi, new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList }, "", 110, 48, 200);
            BouyoumiMethod.Items.AddRange(new object[] { "ソケット (50001)", "HTTP (50080)" });
            label61 = Put(gp_Bouyomi, new Label(), "ポート", 8, 80, 100);
            BouyomiPort = Put(gp_Bouyomi, Range(new NumericUpDown(), 0, 65535), "", 110, 76, 80);
            label6 = Put(gp_Bouyomi, new Label(), "声の番号", 200, 108, 100);
            groupBox6 = Put(gp_Bouyomi, new GroupBox { Height = 50 }, "原文", 8, 126, 380);
            SendBoyomichan_Before = Put(groupBox6, new CheckBox(), "読む", 8, 20, 100);
            BouyomiVoice_Before = Put(groupBox6, Range(new NumericUpDown(), 0, 20000), "", 192, 18, 80);
            groupBox7 = Put(gp_Bouyomi, new GroupBox { Height = 50 }, "翻訳文", 8, 182, 380);
            SendBoyomichan_After = Put(groupBox7, new CheckBox(), "読む", 8, 20, 100);
            BouyomiVoice_After = Put(groupBox7, Range(new NumericUpDown(), 0, 20000), "", 192, 18, 80);
            groupBox5 = Put(tpReading, new GroupBox { Height = 110 }, "名前を読む", 8, 8, 400);
            SpeakUserName = Put(groupBox5, new CheckBox(), "発言の前に名前を読む", 8, 20, 300);
            label1 = Put(groupBox5, new Label(), "原文 ({0}=名前)", 8, 52, 100);
            Title_Original = Put(groupBox5, new TextBox(), "", 110, 48, 200);
            label8 = Put(groupBox5, new Label(), "翻訳文", 8, 80, 100);
            Title_Trans = Put(groupBox5, new TextBox(), "", 110, 76, 200);

            // 連携
            gpHttp = Put(tp_Comm, new GroupBox { Height = 80 }, "HTTP インターフェース (127.0.0.1)", 8, 8, 400);
            HttpInterface = Put(gpHttp, new CheckBox(), "使う", 8, 20, 200);
            label11 = Put(gpHttp, new Label(), "ポート", 8, 52, 100);
            HttpInterfacePort = Put(gpHttp, Range(new NumericUpDown(), 0, 65535), "", 110, 48, 80);

            // カスタムアプリ
            groupBox14 = Put(tp_APP, new GroupBox { Height = 80 }, "カスタムアプリ (Python)", 8, 8, 400);
            enableCustomeApp = Put(groupBox14, new CheckBox(), "使う", 8, 20, 100);
            enableCustomeAppPath = Put(groupBox14, new TextBox(), "", 8, 48, 310);
            UserAppSelect = Put(groupBox14, new Button(), "選択", 324, 46, 60);
            groupBox10 = Put(tp_APP, new GroupBox { Height = 160 }, "エラー", 8, 96, 400);
            label17 = Put(groupBox10, new Label(), "Python のエラー", 8, 20, 300);
            PythonErrorLog = Put(groupBox10, new TextBox { Multiline = true, ReadOnly = true, Height = 110, ScrollBars = ScrollBars.Vertical }, "", 8, 42, 380);

            // バージョン
            pictureBox1 = Put(tp_Version, new PictureBox { Height = 48 }, "", 8, 8, 48);
            label27 = Put(tp_Version, new Label(), "TwiChaDash: 配信者のためのチャット翻訳", 64, 8, 400);
            label28 = Put(tp_Version, new Label(), "作者", 64, 34, 60);
            linkLabel1 = Put(tp_Version, new LinkLabel(), "ホームページ", 130, 34, 120);
            linkLabel2 = Put(tp_Version, new LinkLabel(), "Twitter", 260, 34, 120);
            LicenseText = Put(tp_Version, new RichTextBox { ReadOnly = true, Height = 200 }, "", 8, 64, 500);

            // イベント
            Shown += JoinerMain_Shown;
            FormClosing += JoinerMain_FormClosing;
            Load += JoinerMain_Load;
            Resize += JoinerMain_Resize;
            ActivePanelSplit.SplitterMoved += JoinerMain_Resize;
            IRCLogin.Click += IRCLogin_Click;
            IRCLogout.Click += IRCLogout_Click;
            getTwitchPass.Click += getTwitchPass_Click;
            GetYoutubeKey.Click += GetYoutubeKey_Click;
            GetMixerKey.Click += GetMixerKey_Click;
            GoTranslation.Click += GoTranslation_Click;
            GoReverseTrans.Click += GoReverseTrans_Click;
            GoSendText.Click += GoSendText_Click;
            GoSendTextOriginal.Click += GoSendTextOriginal_Click;
            ClearLog.Click += ClearLog_Click;
            UserDicSelect.Click += UserDicSelect_Click;
            ListClear.Click += ListClear_Click;
            ResetCounter.Click += ResetCounter_Click;
            FirstCheckClear.Click += FirstCheckClear_Click;
            DelRoomItem.Click += DelRoomItem_Click;
            AddRoomItem.Click += AddRoomItem_Click;
            btLoadRoomData.Click += btLoadRoomData_Click;
            btRoomDataSave.Click += btRoomDataSave_Click;
            AutoCalcDel.Click += AutoCalcDel_Click;
            RegExCheck.Click += RegExCheck_Click;
            UserAppSelect.Click += UserAppSelect_Click;
            linkLabel1.LinkClicked += linkLabel1_LinkClicked;
            linkLabel2.LinkClicked += linkLabel2_LinkClicked;
            InputText1.KeyPress += InputText1_KeyPress;
            InputText1.KeyUp += InputText1_KeyUp;
            InputText1.MouseDown += InputText1_MouseDown;
            InputText2.KeyPress += InputText2_KeyPress;
            InputText2.KeyUp += InputText2_KeyUp;
            InputText2.MouseDown += InputText2_MouseDown;
            InputText1.Enter += InputText1_Enter;
            InputText2.Enter += InputText1_Enter;
            InputText1.Leave += InputText1_Leave;
            InputText2.Leave += InputText1_Leave;
            InputText1s.TextChanged += InputText1s_TextChanged;
            InputText2s.TextChanged += InputText2s_TextChanged;
            LangList1.SelectionChangeCommitted += LangList1_SelectionChangeCommitted;
            LangList2.SelectionChangeCommitted += LangList1_SelectionChangeCommitted;
            ChatLog.CellPainting += ChatLog_CellPainting;
            ChatLog.KeyDown += ChatLog_KeyDown;
            ChatLog.MouseDown += ChatLog_MouseDown;
            ChatLog.Click += ChatLog_Click;
            ChatLog.CellDoubleClick += ChatLog_CellDoubleClick;
            ChatData.CellClick += ChatData_CellClick;
            ChatData.MouseDown += ChatData_MouseDown;
            UserMemoText.Leave += UserMessage_Leave;
            UserMemoText.MouseDown += UserMemoText_MouseDown;
            SelectFont.Click += SelectFont_Click;
            mnu_ListFont.Click += SelectFont_Click;
            mnu_Font_Text.Click += SelectFont_Click;
            mnu_AllViewMode.Click += mnu_AllViewMode_Click;
            mnu_BackColor_odd.Click += mnu_BackColor_odd_Click;
            mnu_BackColor_even.Click += mnu_BackColor_odd_Click;
            mnu_ForeColor.Click += mnu_BackColor_odd_Click;
            mnu_TransColor.Click += mnu_BackColor_odd_Click;
            mnu_ForeColor_Text.Click += mnu_ForeColor_Text_Click;
            mnu_BackColor_text.Click += mnu_ForeColor_Text_Click;
            foreach (var item in new[] { DisplayedOriginalText, DisplayedTranslatedText, mnu_ShowID, mnu_ShowName, mnu_ShowTime, mnu_ShowLang })
            {
                item.CheckedChanged += DisplayedOriginalText_CheckedChanged;
            }
            IgnoreShow_Command.CheckedChanged += DisplayedOriginalText_CheckedChanged;
            IgnoreShow_CompareAB.CheckedChanged += DisplayedOriginalText_CheckedChanged;
            IgnoredUser.TextChanged += DisplayedOriginalText_CheckedChanged;
            foreach (var item in new[] { tsID, tsLastDate, tsFirstTalk, tsCount, tsLang, tsNickname1, tsNickname2, tsCalc })
            {
                item.CheckedChanged += RoomListColsUpdate;
            }
            foreach (var box in new[] { ChangeAPIKey_Google, ChangeAPIKey_MS, ChangeAPIKey_DeepL, ChangeAPIKey_GoogleYoutube, ChangeAPIKey_Watson, ChangeAPIInst_Watson, SelectAzureRegion, YoutubeUserName, MixerUserName })
            {
                box.TextChanged += ChangeAPIKey_Google_TextChanged;
            }
            cb_SelectEngine.SelectedIndexChanged += cb_SelectEngine_SelectedIndexChanged;
            cb_SelectEngine2.SelectedIndexChanged += cb_SelectEngine_SelectedIndexChanged;
            foreach (var box in new[] { twitchJoinCh, youtubeJoinCh, mixerJoinCh })
            {
                box.TextChanged += twitchJoinCh_TextChanged;
                box.Enter += twitchJoinCh_Enter;
            }
            twitchUser.TextChanged += twitchUser_TextChanged;
            twitchServer.TextChanged += twitchServer_TextChanged;
            MixerAccessKey.TextChanged += MixerAccessKey_TextChanged;
            CustomDicFromFile.TextChanged += CustomDicFromFile_TextChanged;
            IgnoreShow_CommandList.TextChanged += IgnoreShow_CommandList_TextChanged;
            SendBoyomichan.CheckedChanged += SendBoyomichan_CheckedChanged;
            SendBoyomichan_Before.CheckedChanged += SendBoyomichan_CheckedChanged;
            SendBoyomichan_After.CheckedChanged += SendBoyomichan_CheckedChanged;
            BouyomiPort.ValueChanged += SendBoyomichan_CheckedChanged;
            BouyomiVoice_Before.ValueChanged += SendBoyomichan_CheckedChanged;
            BouyomiVoice_After.ValueChanged += SendBoyomichan_CheckedChanged;
            BouyoumiMethod.SelectedIndexChanged += SendBoyomichan_CheckedChanged;
            SpeakUserName.CheckedChanged += SpeakUserName_CheckedChanged;
            Title_Original.TextChanged += SpeakUserName_CheckedChanged;
            Title_Trans.TextChanged += SpeakUserName_CheckedChanged;
            IgnoreShow_Tag.CheckedChanged += IgnoreShow_Tag_CheckedChanged;
            ReplaceMention.CheckedChanged += ReplaceMention_CheckedChanged;
            AutoCalc.CheckedChanged += AutoCalc_CheckedChanged;
            enableCustomeApp.CheckedChanged += enableCustomeApp_CheckedChanged;
            AutoCalcExp.CheckedChanged += AutoCalcExp_CheckedChanged;
            AutoCalcExpText.TextChanged += AutoCalcExp_CheckedChanged;
            HttpInterface.CheckedChanged += HttpInterface_CheckedChanged;
            HttpInterfacePort.ValueChanged += HttpInterface_CheckedChanged;
            NoTranslate_withHiragana.CheckedChanged += NoTranslate_withHiragana_CheckedChanged;
            NoTranslate_withLang.CheckedChanged += NoTranslate_withHiragana_CheckedChanged;
            selectPlatform.SelectedIndexChanged += selectPlatform_SelectedIndexChanged;
            SelectInputMode.SelectedIndexChanged += SelectInputMode_SelectedIndexChanged;
            MaxViewLine.ValueChanged += MaxViewLine_ValueChanged;

            Text = "TwiChaDash";
            ClientSize = new Size(1000, 640);
        }
    }
}
