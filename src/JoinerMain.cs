/*
 * Holds the main form's fields and its startup and login logic. Incoming chat from Twitch, Mixer
 * and YouTube all ends in Procedure_ComeMessage. The constructor prepares the shared HTTP client,
 * the data folder and a default YouTube service. IRCLogin_Click then starts each platform
 * selected, either directly or through the multi-platform checks. Twitch handlers attach in
 * stages: Registered joins the channel, JoinedChannel attaches the per-channel handlers, and
 * LeftChannel removes them. The static connection flags set here decide which platforms
 * GoSendText_Click sends to, and the YouTube polling loop runs until YoutubeConnected is cleared.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.Versioning;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Google.Apis.Services;
using Google.Apis.YouTube.v3;
using Google.Apis.YouTube.v3.Data;
using IrcDotNet;
using MixerLib;
using Newtonsoft.Json.Linq;
using System.Web;
using System.Xml.Serialization;
using HttpServer;
using System.Xml.Linq;
using System.Data.SqlTypes;
using IronPython.Hosting;
using Microsoft.Scripting.Hosting;
using System.Dynamic;
using System.CodeDom.Compiler;
using static System.Net.Mime.MediaTypeNames;
using TwiChaDash.Properties;

namespace TwiChaDash
{
	public partial class JoinerMain : Form
	{
		private RegExForm frm_Reg;

		/// <summary>
		/// Filled in JoinerMain_Shown in the same order as the LangList1/LangList2 items, so a
		/// combo index maps directly to each list's language code.
		/// </summary>
		public SynchronizedCollection<string> LangKeyList_ms = new SynchronizedCollection<string>();
		public SynchronizedCollection<string> LangKeyList_go = new SynchronizedCollection<string>();
		public SynchronizedCollection<string> LangKeyList_DL = new SynchronizedCollection<string>();
		public SynchronizedCollection<string> LangKeyList_AWS = new SynchronizedCollection<string>();
		public SynchronizedCollection<string> LangKeyList_Watson = new SynchronizedCollection<string>();

		public string LangList = "";

		/// <summary>
		/// Neutral culture names gathered at startup.
		/// </summary>
		private List<string> oldLangList = new List<string>();

		/// <summary>
		/// Mirrors the ChatLog rows one-to-one; both are changed together under DBLock.
		/// </summary>
		private List<ItemList> ChatDataList = new List<ItemList>();

		public SynchronizedCollection<string> CustomDic = new SynchronizedCollection<string>();

		private string Data_Path = "";
		public TwitchIrcClient twitchClient;
		private bool isLoaded;
		/// <summary>
		/// Static flags, shared by every instance, that decide which platforms sends go to and
		/// block a second login.
		/// </summary>
		public static bool twitchConnected;
		public static bool YoutubeConnected;
		public static bool MixerConnected;
		private bool isESC_pushed1;
		private bool isESC_pushed2;
		/// <summary>
		/// Flipped each time the oldest chat row is removed, so the alternating row colours stay
		/// stable.
		/// </summary>
		private bool isInvert;
		/// <summary>
		/// -1 means no earlier LangList2 selection needs restoring after a send.
		/// </summary>
		private int OldLangSelect = -1;
		/// <summary>
		/// Recursion is allowed because the same thread can enter the write lock again.
		/// </summary>
		public ReaderWriterLockSlim DBLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
		/// <summary>
		/// Set when a translation lands in an input box or a send finishes; GoSendText_Click waits
		/// on it.
		/// </summary>
		ManualResetEventSlim waitTrans = new ManualResetEventSlim();
		
		/// <summary>
		/// Chat id used for YouTube polling and posting; emptied on logout.
		/// </summary>
		private string liveChatId = "";
		YouTubeService youtubeService;
		IMixerClient mixer = null;

		private object PythonFunction;
		public HttpServer.HttpListener WebServer_Inner;
		// HTTP インターフェースのページからの投稿だけを受けるための、起動ごとの合言葉
		private readonly string WebServer_Token = Guid.NewGuid().ToString("N");
		private HttpClient netclient;
		private ScriptEngine pythonRuntime = Python.CreateEngine();

		private IContainer components = null;
		private TabControl MainTab;
		private TabPage tp_Main;
		private Splitter TransSplit;
		private TabPage tp_Setting;
		private Button IRCLogin;
		private Button IRCLogout;
		private GroupBox twitch_chat;
		private TextBox twitchJoinCh;
		private Button getTwitchPass;
		private Label label163;
		private Label label162;
		private TextBox twitchPassword;
		private NumericUpDown twitchPort;
		private Label label161;
		private TextBox twitchUser;
		private Label label2;
		private TextBox twitchServer;
		private TabPage tp_Version;
		private Panel TransTextPanel;
		private Splitter OriginalSplit;
		private Panel OriginalTextPanel;
		private Button GoTranslation;
		private ComboBox LangList1;
		private ComboBox LangList2;
		private StatusStrip statusStrip1;
		private ToolStripStatusLabel StatusText;
		private LinkLabel linkLabel2;
		private Label label27;
		private LinkLabel linkLabel1;
		private Label label28;
		private RichTextBox LicenseText;
		private PictureBox pictureBox1;
		private ToolStripStatusLabel Version;
		private Button GoReverseTrans;
		private CheckBox ChatAutoScroll;
		private ContextMenuStrip ListMenu;
		private ToolStripMenuItem SelectFont;
		private FontDialog fontDialog1;
		private TabPage tp_TransEngine;
		private GroupBox groupBox1;
		public TextBox ChangeAPIKey_MS;
		private Label label138;
		public TextBox ChangeAPIKey_Google;
		private Label label137;
		private GroupBox groupBox13;
		public ComboBox cb_SelectEngine;
		private Label label82;
		private Button ClearLog;
		private TabPage tp_Setting2;
		public TextBox ChangeAPIKey_DeepL;
		private Label label133;
		private GroupBox groupBox3;
		private CheckBox IgnoreShow_CompareAB;
		private CheckBox IgnoreShow_Command;
		private GroupBox groupBox4;
		private Label label4;
		private Button UserDicSelect;
		private TextBox CustomDicFromFile;
		private Label label112;
		private OpenFileDialog openFileDialogDic;
		private GroupBox IgnoredUserGroup;
		private Label label5;
		private TextBox IgnoredUser;
		private TabPage tp_Reader;
		private GroupBox gp_Bouyomi;
		private Label label61;
		public NumericUpDown BouyomiPort;
		public CheckBox SendBoyomichan;
		public NumericUpDown BouyomiVoice_After;
		private Label label6;
		public NumericUpDown BouyomiVoice_Before;
		private CheckBox SendBoyomichan_After;
		private CheckBox SendBoyomichan_Before;
		private Panel panel6;
		private Panel panel4;
		private Panel MainPanel;
		private Panel AnanlyzePanel;
		private Splitter ActivePanelSplit;
		private Panel SidePanel;
		private GroupBox groupBox5;
		private CheckBox IgnoreShow_Tag;
		private CheckBox SpeakUserName;
		private Label label8;
		private TextBox Title_Trans;
		private Label label1;
		private TextBox Title_Original;
		private Panel panel1;
		private TabControl AnalyzeControl;
		private TabPage tp_Memo;
		private Splitter splitter4;
		private DataGridView ChatData;
		private DataSet dataSet1;
		private DataTable dataTable1;
		private DataColumn dataColumn1;
		private DataColumn dataColumn2;
		private DataColumn dataColumn3;
		private DataColumn dataColumn4;
		private DataColumn dataColumn5;
		private DataColumn dataColumn6;
		private DataSet dataSet2;
		private DataTable dataTable4;
		private DataColumn dataColumn9;
		private DataColumn dataColumn10;
		private Panel panel7;
		private Button ListClear;
		private TextBox UserMemoText;
		private Button ResetCounter;
		private DataColumn dataColumn7;
		private Button FirstCheckClear;
		private ToolTip toolTip1;
		private System.Windows.Forms.Timer RoomListUpdate;
		private TextBox IgnoreShow_CommandList;
		private TextBox IgnoreShow_TagList;
		private TabControl VoiceControl;
		private TabPage tpBouyomi;
		private TabPage tpReading;
		private GroupBox groupBox7;
		private GroupBox groupBox6;
		private TabPage tp_Calc;
		private Button AutoCalcDel;
		private CheckBox AutoCalc;
		private DataColumn dataColumn8;
		private GroupBox groupBox8;
		private TextBox AutoCalcExpText;
		private CheckBox AutoCalcExp;
		private System.Windows.Forms.Timer StartFlash;
		private TabPage tp_Analyze;
		private ContextMenuStrip ListItem;
		private ToolStripMenuItem tsID;
		private ToolStripMenuItem tsLastDate;
		private ToolStripMenuItem tsFirstTalk;
		private ToolStripMenuItem tsCount;
		private ToolStripMenuItem tsLang;
		private ToolStripMenuItem tsNickname1;
		private ToolStripMenuItem tsNickname2;
		private ToolStripMenuItem tsCalc;
		private System.Windows.Forms.DataVisualization.Charting.Chart chart1;
		private ComboBox BouyoumiMethod;
		private Label label9;
		private Button DelRoomItem;
		private Button AddRoomItem;
		private Label label10;
		private Button btRoomDataSave;
		private Button btLoadRoomData;
		private DataGridView ChatLog;
		private DataGridViewTextBoxColumn Log;
		private ToolStripSeparator toolStripMenuItem1;
		private ToolStripMenuItem mnu_AllViewMode;
		private ToolStripSeparator toolStripMenuItem2;
		private ToolStripMenuItem mnu_BackColor_odd;
		private ToolStripMenuItem mnu_BackColor_even;
		private ToolStripMenuItem mnu_ForeColor;
		private ContextMenuStrip InputFrameMenu;
		private ToolStripMenuItem mnu_Font_Text;
		private ToolStripMenuItem mnu_ForeColor_Text;
		private ToolStripMenuItem mnu_BackColor_text;
		private ColorDialog colorDialog1;
		private FlowLayoutPanel flowLayoutPanel1;
		private Button RegExCheck;
		private ToolStripSeparator toolStripMenuItem3;
		private ToolStripMenuItem mnu_ShowName;
		private ToolStripMenuItem mnu_ShowTime;
		private ToolStripMenuItem mnu_ShowLang;
		private ToolStripMenuItem DisplayedOriginalText;
		private ToolStripMenuItem DisplayedTranslatedText;
		private ToolStripMenuItem mnu_ShowID;
		private GroupBox gpHttp;
		private Label label11;
		public NumericUpDown HttpInterfacePort;
		private CheckBox HttpInterface;
		private CheckBox ReplaceMention;
		private GroupBox groupBox2;
		private TabPage tp_Comm;
		private TabPage tp_APP;
		private GroupBox groupBox10;
		private TabControl PFSetting;
		private TabPage tp_Twitch;
		private TabPage tp_Youtube;
		private GroupBox groupBox9;
		private ComboBox selectPlatform;
		private GroupBox YoutubeLiveSetting;
		public TextBox ChangeAPIKey_GoogleYoutube;
		private Label label7;
		public ComboBox SelectInputMode;
		private Label label3;
		private DataGridViewTextBoxColumn ID;
		private DataGridViewTextBoxColumn LastDate;
		private DataGridViewTextBoxColumn FirstCheck;
		private DataGridViewTextBoxColumn Count;
		private DataGridViewTextBoxColumn Language;
		private DataGridViewTextBoxColumn Nickname1;
		private DataGridViewTextBoxColumn Nickname2;
		private DataGridViewTextBoxColumn calc;
		private Label label12;
		public TextBox SelectAzureRegion;
		private GroupBox groupBox12;
		private Label label13;
		public NumericUpDown MaxViewLine;
		private GroupBox groupBox14;
		private TextBox enableCustomeAppPath;
		private CheckBox enableCustomeApp;
		private Button UserAppSelect;
		private OpenFileDialog openFileDialogPy;
		private TabPage tp_Mixer;
		private GroupBox mixerSetting;
		private Label label15;
		private Button GetMixerKey;
		private Label label14;
		private Label label16;
		private TextBox MixerAccessKey;
		private CheckBox DebugTestMode;
		public TextBox InputText2;
		public Button GoSendText;
		public TextBox InputText1;
		public Button GoSendTextOriginal;
		public TextBox InputText2s;
		public TextBox InputText1s;
		private Label label17;
		private TextBox PythonErrorLog;
		public TextBox ChangeAPIKey_Watson;
		private Label label194;
		public ComboBox cb_SelectEngine2;
		private Label label18;
		private Label label20;
		private Label label19;
		public TextBox ChangeAPIInst_Watson;
		private Label label21;
		private TextBox YoutubeUserName;
		private Label label22;
		private TextBox MixerUserName;
		private TabPage tp_MultiPF;
		private Label label23;
		private CheckedListBox selectPlatformMulti;
		private Label label24;
		private Button GetYoutubeKey;
		private Label label25;
		private Label label26;
		private TextBox youtubeJoinCh;
		private Label label29;
		private Label label30;
		private TextBox mixerJoinCh;
		private Label label31;
		private Label label32;
		private TextBox muitiChName;
		private GroupBox multiSetting;
		private TabControl tc_Trans;
		private TabPage tabPage1;
		private TabPage tabPage2;
		private GroupBox groupBox11;
		private CheckBox NoTranslate_withLang;
		private CheckBox NoTranslate_withHiragana;
		private ToolStripMenuItem mnu_TransColor;
		private ToolStripSeparator toolStripMenuItem4;
		private ToolStripMenuItem mnu_ListFont;

		public JoinerMain()
		{
			InitializeComponent();

			frm_Reg = new RegExForm();
			
			
			// UseProxy is enabled only when the system proxy reports credentials.
			bool IsUseproxy = WebRequest.GetSystemWebProxy().Credentials == null ? false : true;
			// The shared client uses a 5 second continue timeout, refreshes rather than reusing
			// cached responses, and accepts gzip or deflate bodies.
			netclient = new HttpClient(new WebRequestHandler()
			{
				ContinueTimeout = TimeSpan.FromMilliseconds(5000),
				CachePolicy = new System.Net.Cache.HttpRequestCachePolicy(System.Net.Cache.HttpRequestCacheLevel.Refresh),
				Proxy = WebRequest.GetSystemWebProxy(),
				UseProxy = IsUseproxy,
				AutomaticDecompression = System.Net.DecompressionMethods.GZip | System.Net.DecompressionMethods.Deflate
			});

			// Restores combo selections from settings at construction, before Setting_Load runs in
			// JoinerMain_Shown.
			BouyomiPort.Value = Settings.Default.BouyomiPort;
			cb_SelectEngine.SelectedIndex = Properties.Settings.Default.cb_SelectEngine;
			cb_SelectEngine2.SelectedIndex = Properties.Settings.Default.cb_SelectEngine2;
			BouyoumiMethod.SelectedIndex = Properties.Settings.Default.BouyoumiMethod;
			selectPlatform.SelectedIndex = Settings.Default.selectPlatform;
			SelectInputMode.SelectedIndex = Settings.Default.SelectInputMode;


			// Double buffering on the form and both grids keeps frequent row additions from
			// visibly redrawing.
			EnableDoubleBuffer(this);
			EnableDoubleBuffer(ChatLog);
			EnableDoubleBuffer(ChatData);
			ChatLog.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.DisplayedCellsExceptHeaders;


			this.SetStyle(ControlStyles.DoubleBuffer, true);
			this.SetStyle(ControlStyles.AllPaintingInWmPaint | 
				ControlStyles.OptimizedDoubleBuffer, true);
			this.SetStyle(ControlStyles.EnableNotifyMessage, true);
		

			// The data folder is TwiChaDash under the user's Documents folder. If it cannot be
			// created the error is ignored, and later writes such as SaveRoomData report their own
			// failure.
			Data_Path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "TwiChaDash");
			if (!Directory.Exists(Data_Path))
			{
				try
				{
					Directory.CreateDirectory(Data_Path);

				}
				catch (Exception)
				{
				}

			}


			// The default service uses a key produced by YukarinetteDist from the constant
			// arguments; login replaces it with the user's key in input mode 1.
			youtubeService = new YouTubeService(new BaseClientService.Initializer()
			{
				ApiKey = YukarinetteDist("000059027003058026024082093021109041009056036080037054029082028044056093012023049016058054020047006052038035108002081", "ArabicYamaTo"),
				BaseUri = Settings.Default.YoutubeApiUri
			});


		}

		/// <summary>
		/// DoubleBuffered is a protected property, so it is set through reflection; both calls set
		/// the same property.
		/// </summary>
		public static void EnableDoubleBuffer(Control c)
		{
			c.GetType().InvokeMember("DoubleBuffered",
				System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.SetProperty,
				null, c, new object[] { true });
			c.GetType().GetProperty("DoubleBuffered", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
				.SetValue(c, true, null);
		}

		/// <summary>
		/// A second login is refused while any platform is connected. A platform starts when it is
		/// the selected mode, or when Multi is selected and PFSelected reports it checked. The
		/// Mixer start runs in an un-awaited Task.Run, so Twitch and YouTube begin without waiting
		/// for it.
		/// </summary>
		private async void IRCLogin_Click(object sender, EventArgs e)
		{
			CommonLib.CheckLang(Settings.Default.LastUseLang);

			//ログイン済み
			if (twitchConnected || MixerConnected || YoutubeConnected)
			{
				CommonLib.MsgBox(Resources.MSG_LoginError);
				return;
			}

			bool multi = selectPlatform.SelectedIndex == (int)CommunicationMode.Multi;
			if (selectPlatform.SelectedIndex == (int)CommunicationMode.Mixer || multi && PFSelected((int)CommunicationMode.Mixer))
			{

				String name = MixerUserName.Text;
				String accessKey = MixerAccessKey.Text;
				// Strips a leading "@" and anything from "?" onward: "@name?x=1" becomes "name".
				if (name.StartsWith("@"))
				{
					name = name.Remove(0, 1);
				}
				if (name.Contains("?"))
				{
					name = name.Substring(0, name.IndexOf("?"));
				}


				Task.Run(async () =>
				{

					string userid = "";
					// Tries the user search at most twice; an HTTP error or an empty result array
					// (users[0] throws) counts as a failed attempt, and after two failures userid
					// stays empty.
					int loop = 2;

					while (true)
					{
						try
						{
							if (loop == 0) break;
							--loop;
							using (HttpResponseMessage response = await netclient.GetAsync(Settings.Default.MixerApiUri + "api/v1/users/search?query=" + Uri.EscapeDataString(name) + "&limit=1"))
							{

								response.EnsureSuccessStatusCode();
								var users = JArray.Parse(await response.Content.ReadAsStringAsync());
								userid = users[0]["id"].ToString();
							}

							break;
						}

						catch (Exception)
						{

						}
					}


					if (userid == "")
					{
						this.Invoke(new Action(() => { StatusText.Text = Properties.Resources.MSG_MIXER_ERROR; }));
						return;
					}

					mixer = new MixerClient(Settings.Default.MixerApiUri);


					// The handler is attached before the client is initialised, so the first
					// messages are not missed.
					mixer.ChatMessage += Mixer_ChatMessage;

					var isSuccess = await mixer.InitAsync(new Channel() { Id = int.Parse(userid) }, accessKey);
					if (isSuccess)
					{
						try
						{
							this.Invoke(new Action(() => { StatusText.Text = Properties.Resources.MSG_MIXER_CONNECTED; IRCLogin.Enabled = false; IRCLogout.Enabled = true; }));
							mixer.Connect();

							// MixerConnected is set only after Connect and this greeting succeed;
							// any exception shows the error and disconnects instead.
							mixer.SendMessage("にゃーん");
							MixerConnected = true;

						}
						catch (Exception ex)
						{
							this.Invoke(new Action(() => { StatusText.Text = Properties.Resources.MSG_MIXER_ERROR + ":" + ex.Message; }));
							try
							{
								await mixer.DisconnectAsync();
							}
							catch (Exception)
							{
							}
						}
					}



				});
			}
			if (selectPlatform.SelectedIndex == (int)CommunicationMode.Twitch || multi && PFSelected((int)CommunicationMode.Twitch))
			{

				twitchClient = new TwitchIrcClient();
				// Limits outgoing IRC traffic to a burst of 4 messages with a 2000 ms counter
				// period.
				twitchClient.FloodPreventer = new IrcDotNet.IrcStandardFloodPreventer(4, 2000);

				// Handlers are attached before Connect so the Registered and Connected events are
				// not missed.
				twitchClient.Registered += new EventHandler(IrcClient_Registered);
				twitchClient.Connected += IrcClient_Connected;
				twitchClient.Disconnected += IrcClient_Disconnected;

				IrcUserRegistrationInfo registrationInfo = new IrcUserRegistrationInfo();

				registrationInfo.NickName = twitchUser.Text;
				registrationInfo.UserName = twitchUser.Text;
				registrationInfo.Password = twitchPassword.Text;


				twitchClient.Connect(twitchServer.Text, (int)twitchPort.Value, registrationInfo);

			}

			if (selectPlatform.SelectedIndex == (int)CommunicationMode.Youtube || multi && PFSelected((int)CommunicationMode.Youtube))
			{
				// Input mode 1 replaces the default service with one built from the user's YouTube
				// API key.
				if (SelectInputMode.SelectedIndex == 1)
				{
					youtubeService = new YouTubeService(new BaseClientService.Initializer() { ApiKey = ChangeAPIKey_GoogleYoutube.Text, BaseUri = Settings.Default.YoutubeApiUri });
				}

				try
				{

					int loop2 = 2;

					//Get LiveID
					while (true)
					{

						if (loop2 == 0) break;
						--loop2;


						var liveChatIds = new List<string>();
						// A channel entry is resolved by GetliveChatID. Otherwise the live videos
						// of the channel id in YoutubeUserName are searched, the first result is
						// taken (no live video throws into the catch), and its broadcast supplies
						// the LiveChatId.
						if (youtubeJoinCh.Text.Length > 0)
						{
							liveChatIds.Add(GetliveChatID(youtubeJoinCh.Text, youtubeService));
						}
						else
						{
							SearchResource.ListRequest searchListRequest = youtubeService.Search.List("snippet");
							searchListRequest.ChannelId = YoutubeUserName.Text;
							searchListRequest.MaxResults = 50;
							searchListRequest.Type = "video";
							searchListRequest.EventType = SearchResource.ListRequest.EventTypeEnum.Live;

							// Call the search.list method to retrieve results matching the specified query term.
							string liveBroadcastID = "";

							var vid = searchListRequest.Execute().Items[0];

							liveBroadcastID = vid.Id.VideoId;

							var liveBroadcastListRequest = youtubeService.LiveBroadcasts.List("snippet");
							liveBroadcastListRequest.Id = liveBroadcastID;

							liveChatIds.AddRange(liveBroadcastListRequest.Execute().Items.Select(b => b.Snippet.LiveChatId));
						}

						// Null ids are skipped. The polling loop for the first id runs until
						// YoutubeConnected is cleared, so any later id is reached only after that.
						foreach (var liveChatId in liveChatIds.Where(id => id != null))
						{

							this.liveChatId = liveChatId;
							// Controls are changed directly because this click handler resumes on
							// the UI thread after each await.
							IRCLogin.Enabled = false;
							IRCLogout.Enabled = true;
							YoutubeConnected = true;


							//メッセージ取得
							var liveChatMessagesPollingInterval = 1000;

							var liveChatMessageListRequest = youtubeService.LiveChatMessages.List(liveChatId, "snippet,authorDetails");

							while (YoutubeConnected)
							{

								// Each response advances PageToken so the next request returns
								// only newer messages, and the wait between polls uses the
								// interval the server returns.
								var liveChatMessageResponse = await liveChatMessageListRequest.ExecuteAsync();

								foreach (var message in liveChatMessageResponse.Items)
								{
									string mess = message.Snippet.DisplayMessage.Trim();
									// A leading "◆" is removed before the message is passed on.
									if (mess.StartsWith("◆"))
									{
										mess = mess.Remove(0, 1);
									}
									Procedure_ComeMessage(mess, message.AuthorDetails.DisplayName.Trim(), false);
								}

								liveChatMessageListRequest.PageToken = liveChatMessageResponse.NextPageToken;
								liveChatMessagesPollingInterval = (int)liveChatMessageResponse.PollingIntervalMillis;
								await Task.Delay(TimeSpan.FromMilliseconds(liveChatMessagesPollingInterval));
							}
						}

						break;


					}









				}
				catch (Exception e4)
				{
					// 接続したままにせず、理由を出す
					YoutubeConnected = false;
					if (selectPlatform.SelectedIndex == (int)CommunicationMode.Youtube)
					{
						// Logs out only when YouTube was the sole platform, so other platforms in
						// Multi mode stay connected.
						IRCLogout_Click(null, null);
					}
					StatusText.Text = Resources.MSG_YOUTUBE_ERROR + ":" + e4.Message;
				}

			}



		}

		private void Mixer_ChatMessage(object sender, MixerLib.Events.ChatMessageEventArgs e)
		{


			// Mixer messages go through the same path as the other platforms, trimmed and marked
			// as received (false).
			Procedure_ComeMessage(e.Message.Trim(), e.UserName.Trim(), false);



		}



		/// <summary>
		/// Once the server accepts the registration, the local-user handlers are attached and the
		/// channel from the Twitch box, read through Invoke, is joined with a "#" prefix.
		/// </summary>
		void IrcClient_Registered(object sender, EventArgs e)
		{


			//メッセージ受取一般
			var client = (IrcClient)sender;

			client.LocalUser.NoticeReceived += IrcClient_LocalUser_NoticeReceived;
			client.LocalUser.MessageReceived += IrcClient_LocalUser_MessageReceived;
			client.LocalUser.JoinedChannel += IrcClient_LocalUser_JoinedChannel;

			client.LocalUser.LeftChannel += IrcClient_LocalUser_LeftChannel;
			client.Channels.Join("#" + (string)this.Invoke(new Func<string>(() => twitchJoinCh.Text)));
		}

		/// <summary>
		/// Detaches exactly the handlers that IrcClient_LocalUser_JoinedChannel attaches.
		/// </summary>
		private void IrcClient_LocalUser_LeftChannel(object sender, IrcChannelEventArgs e)
		{
			e.Channel.UserJoined -= IrcClient_Channel_UserJoined;
			e.Channel.UserLeft -= IrcClient_Channel_UserLeft;
			e.Channel.MessageReceived -= IrcClient_Channel_MessageReceived;
			e.Channel.NoticeReceived -= IrcClient_Channel_NoticeReceived;
		}

		void IrcClient_LocalUser_JoinedChannel(object sender, IrcChannelEventArgs e)
		{
			e.Channel.UserJoined += IrcClient_Channel_UserJoined;
			e.Channel.UserLeft += IrcClient_Channel_UserLeft;
			e.Channel.MessageReceived += IrcClient_Channel_MessageReceived;
			e.Channel.NoticeReceived += IrcClient_Channel_NoticeReceived;

			this.Invoke(new Action(() => { StatusText.Text = Properties.Resources.MSG_TWITCH_CONNECTED; }));

		}

		private void IrcClient_Channel_NoticeReceived(object sender, IrcMessageEventArgs e)
		{
		}

		private void IrcClient_Channel_MessageReceived(object sender, IrcMessageEventArgs e)
		{
			// Only messages from users are forwarded; messages from the server are ignored.
			if (e.Source is IrcUser)
			{
				Procedure_ComeMessage(e.Text.Trim(), e.Source.Name, false);


			}



		}
	}
}
