// 設定: 各項目の型と既定値
using System.Configuration;

namespace TwiChaDash.Properties
{
    /// <summary>
    /// Every property stores its value through the base indexer under a key equal to its own name.
    /// The indexer throws SettingsPropertyNotFoundException for a key with no matching property, so
    /// renaming a property means renaming its key string in both accessors. Type, scope and default
    /// of each setting come from the property's type and attributes, and user-scoped values are
    /// kept per user by the default provider.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Single shared instance for the whole program; Synchronized marks it for locked access
        /// from several threads, and stored values are read on first access to a property, not when
        /// this instance is built.
        /// </summary>
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>
        /// Mono は既定値のままの項目を空で書き出すので、保存の前に全項目を値として持たせる
        /// </summary>
        public override void Save()
        {
            foreach (SettingsPropertyValue value in PropertyValues)
            {
                // The getter first materializes the value from the stored string or from the
                // DefaultSettingValue text, and the setter then marks it changed and no longer
                // default, so the provider writes every setting out in full.
                value.PropertyValue = value.PropertyValue;
            }
            // Must come after the loop above; it writes user-scoped values to the per-user config
            // file, while the application-scoped settings at the end of this class have no setter
            // and are never written.
            base.Save();
        }

        /// <summary>
        /// Getters unbox with a direct cast, which throws InvalidCastException unless the stored
        /// object is exactly the declared type; the typed setters keep that so, and writing through
        /// the indexer with another type, such as an int into a decimal setting, would break the
        /// getter.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("irc.chat.twitch.tv")]
        public string twitchServer { get => (string)this["twitchServer"]; set => this["twitchServer"] = value; }
        /// <summary>
        /// Ports are decimal, not int: the default text 6667 is parsed by the decimal converter,
        /// and a caller needing an int port has to convert explicitly, since decimal has no
        /// implicit conversion to int.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("6667")]
        public decimal twitchPort { get => (decimal)this["twitchPort"]; set => this["twitchPort"] = value; }
        /// <summary>
        /// Empty-string default, like every string setting from here down to LastUseLang; nothing
        /// in this class checks or trims what is stored.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string twitchPassword { get => (string)this["twitchPassword"]; set => this["twitchPassword"] = value; }
        [UserScopedSetting, DefaultSettingValue("")]
        public string MixerAccessKey { get => (string)this["MixerAccessKey"]; set => this["MixerAccessKey"] = value; }
        /// <summary>
        /// The API key settings hold whatever text is saved, with no format check here, and
        /// ChangeAPIInst_Watson further down is stored the same way.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string ChangeAPIKey_Google { get => (string)this["ChangeAPIKey_Google"]; set => this["ChangeAPIKey_Google"] = value; }
        [UserScopedSetting, DefaultSettingValue("")]
        public string ChangeAPIKey_MS { get => (string)this["ChangeAPIKey_MS"]; set => this["ChangeAPIKey_MS"] = value; }
        [UserScopedSetting, DefaultSettingValue("")]
        public string ChangeAPIKey_DeepL { get => (string)this["ChangeAPIKey_DeepL"]; set => this["ChangeAPIKey_DeepL"] = value; }
        [UserScopedSetting, DefaultSettingValue("")]
        public string ChangeAPIKey_GoogleYoutube { get => (string)this["ChangeAPIKey_GoogleYoutube"]; set => this["ChangeAPIKey_GoogleYoutube"] = value; }
        [UserScopedSetting, DefaultSettingValue("")]
        public string ChangeAPIKey_Watson { get => (string)this["ChangeAPIKey_Watson"]; set => this["ChangeAPIKey_Watson"] = value; }
        [UserScopedSetting, DefaultSettingValue("")]
        public string twitchUser { get => (string)this["twitchUser"]; set => this["twitchUser"] = value; }
        [UserScopedSetting, DefaultSettingValue("")]
        public string twitchJoinCh { get => (string)this["twitchJoinCh"]; set => this["twitchJoinCh"] = value; }
        [UserScopedSetting, DefaultSettingValue("")]
        public string youtubeJoinCh { get => (string)this["youtubeJoinCh"]; set => this["youtubeJoinCh"] = value; }
        [UserScopedSetting, DefaultSettingValue("")]
        public string mixerJoinCh { get => (string)this["mixerJoinCh"]; set => this["mixerJoinCh"] = value; }
        [UserScopedSetting, DefaultSettingValue("")]
        public string muitiChName { get => (string)this["muitiChName"]; set => this["muitiChName"] = value; }
        [UserScopedSetting, DefaultSettingValue("")]
        public string ChangeAPIInst_Watson { get => (string)this["ChangeAPIInst_Watson"]; set => this["ChangeAPIInst_Watson"] = value; }
        [UserScopedSetting, DefaultSettingValue("")]
        public string YoutubeUserName { get => (string)this["YoutubeUserName"]; set => this["YoutubeUserName"] = value; }
        [UserScopedSetting, DefaultSettingValue("")]
        public string MixerUserName { get => (string)this["MixerUserName"]; set => this["MixerUserName"] = value; }
        [UserScopedSetting, DefaultSettingValue("")]
        public string IgnoredUser { get => (string)this["IgnoredUser"]; set => this["IgnoredUser"] = value; }
        [UserScopedSetting, DefaultSettingValue("")]
        public string CustomDicFromFile { get => (string)this["CustomDicFromFile"]; set => this["CustomDicFromFile"] = value; }
        [UserScopedSetting, DefaultSettingValue("")]
        public string SelectAzureRegion { get => (string)this["SelectAzureRegion"]; set => this["SelectAzureRegion"] = value; }
        [UserScopedSetting, DefaultSettingValue("")]
        public string ChatDataIndex { get => (string)this["ChatDataIndex"]; set => this["ChatDataIndex"] = value; }
        [UserScopedSetting, DefaultSettingValue("")]
        public string AutoCalcExpText { get => (string)this["AutoCalcExpText"]; set => this["AutoCalcExpText"] = value; }
        [UserScopedSetting, DefaultSettingValue("")]
        public string enableCustomeAppPath { get => (string)this["enableCustomeAppPath"]; set => this["enableCustomeAppPath"] = value; }
        [UserScopedSetting, DefaultSettingValue("")]
        public string LastUseLang { get => (string)this["LastUseLang"]; set => this["LastUseLang"] = value; }
        /// <summary>
        /// Unlike the string settings above, this one starts with a non-empty value, the single
        /// character !.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("!")]
        public string IgnoreShow_CommandList { get => (string)this["IgnoreShow_CommandList"]; set => this["IgnoreShow_CommandList"] = value; }
        /// <summary>
        /// A composite format string with one placeholder: string.Format with this default and the
        /// argument x gives xさん, and a saved value with an unmatched brace would make such a call
        /// throw FormatException.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("{0}さん")]
        public string Title_Original { get => (string)this["Title_Original"]; set => this["Title_Original"] = value; }
        /// <summary>
        /// Same default as Title_Original, but stored as a separate setting, so changing one leaves
        /// the other as it was.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("{0}さん")]
        public string Title_Trans { get => (string)this["Title_Trans"]; set => this["Title_Trans"] = value; }
        /// <summary>
        /// Stored as int, so unlike the decimal settings these need no conversion where an int is
        /// wanted.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("43")]
        public int LangList1 { get => (int)this["LangList1"]; set => this["LangList1"] = value; }
        [UserScopedSetting, DefaultSettingValue("16")]
        public int LangList2 { get => (int)this["LangList2"]; set => this["LangList2"] = value; }
        /// <summary>
        /// cb_SelectEngine defaults to 0 and cb_SelectEngine2 to 5, so the two start out different.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("0")]
        public int cb_SelectEngine { get => (int)this["cb_SelectEngine"]; set => this["cb_SelectEngine"] = value; }
        [UserScopedSetting, DefaultSettingValue("5")]
        public int cb_SelectEngine2 { get => (int)this["cb_SelectEngine2"]; set => this["cb_SelectEngine2"] = value; }
        /// <summary>
        /// Defaults to 0, as do selectPlatform and SelectInputMode below.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("0")]
        public int BouyoumiMethod { get => (int)this["BouyoumiMethod"]; set => this["BouyoumiMethod"] = value; }
        [UserScopedSetting, DefaultSettingValue("0")]
        public int selectPlatform { get => (int)this["selectPlatform"]; set => this["selectPlatform"] = value; }
        [UserScopedSetting, DefaultSettingValue("0")]
        public int SelectInputMode { get => (int)this["SelectInputMode"]; set => this["SelectInputMode"] = value; }
        /// <summary>
        /// Defaults to 100; this class sets no lower or upper limit, so any int, including zero or
        /// a negative number, can be saved.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("100")]
        public int MaxViewLine { get => (int)this["MaxViewLine"]; set => this["MaxViewLine"] = value; }
        /// <summary>
        /// Default of 320; like MaxViewLine it is an unchecked int.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("320")]
        public int AnanlyzePanelWidth { get => (int)this["AnanlyzePanelWidth"]; set => this["AnanlyzePanelWidth"] = value; }
        /// <summary>
        /// Another decimal port, default 50001, read the same way as twitchPort; the two voice
        /// settings below are decimals defaulting to 0.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("50001")]
        public decimal BouyomiPort { get => (decimal)this["BouyomiPort"]; set => this["BouyomiPort"] = value; }
        [UserScopedSetting, DefaultSettingValue("0")]
        public decimal BouyomiVoice_Before { get => (decimal)this["BouyomiVoice_Before"]; set => this["BouyomiVoice_Before"] = value; }
        [UserScopedSetting, DefaultSettingValue("0")]
        public decimal BouyomiVoice_After { get => (decimal)this["BouyomiVoice_After"]; set => this["BouyomiVoice_After"] = value; }
        /// <summary>
        /// The port, default 8080, is kept even while HttpInterface below is False, its default.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("8080")]
        public decimal HttpInterfacePort { get => (decimal)this["HttpInterfacePort"]; set => this["HttpInterfacePort"] = value; }
        /// <summary>
        /// Starts False on a fresh per-user store; nothing in this class sets it.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool isUpgraded { get => (bool)this["isUpgraded"]; set => this["isUpgraded"] = value; }
        /// <summary>
        /// Bool settings are parsed from the texts True and False by the Boolean converter; this
        /// group defaults to False.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool SendBoyomichan { get => (bool)this["SendBoyomichan"]; set => this["SendBoyomichan"] = value; }
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool IgnoreShow_Tag { get => (bool)this["IgnoreShow_Tag"]; set => this["IgnoreShow_Tag"] = value; }
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool SpeakUserName { get => (bool)this["SpeakUserName"]; set => this["SpeakUserName"] = value; }
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool AllViewMode { get => (bool)this["AllViewMode"]; set => this["AllViewMode"] = value; }
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool ReplaceMention { get => (bool)this["ReplaceMention"]; set => this["ReplaceMention"] = value; }
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool NoTranslate_withHiragana { get => (bool)this["NoTranslate_withHiragana"]; set => this["NoTranslate_withHiragana"] = value; }
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool NoTranslate_withLang { get => (bool)this["NoTranslate_withLang"]; set => this["NoTranslate_withLang"] = value; }
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool AutoCalc { get => (bool)this["AutoCalc"]; set => this["AutoCalc"] = value; }
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool AutoCalcExp { get => (bool)this["AutoCalcExp"]; set => this["AutoCalcExp"] = value; }
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool HttpInterface { get => (bool)this["HttpInterface"]; set => this["HttpInterface"] = value; }
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool enableCustomeApp { get => (bool)this["enableCustomeApp"]; set => this["enableCustomeApp"] = value; }
        /// <summary>
        /// From here to tsCalc every bool setting defaults to True.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool DisplayedOriginalText { get => (bool)this["DisplayedOriginalText"]; set => this["DisplayedOriginalText"] = value; }
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool DisplayedTranslatedText { get => (bool)this["DisplayedTranslatedText"]; set => this["DisplayedTranslatedText"] = value; }
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool SendBoyomichan_Before { get => (bool)this["SendBoyomichan_Before"]; set => this["SendBoyomichan_Before"] = value; }
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool SendBoyomichan_After { get => (bool)this["SendBoyomichan_After"]; set => this["SendBoyomichan_After"] = value; }
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool IgnoreShow_Command { get => (bool)this["IgnoreShow_Command"]; set => this["IgnoreShow_Command"] = value; }
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool IgnoreShow_CompareAB { get => (bool)this["IgnoreShow_CompareAB"]; set => this["IgnoreShow_CompareAB"] = value; }
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool mnu_ShowID { get => (bool)this["mnu_ShowID"]; set => this["mnu_ShowID"] = value; }
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool mnu_ShowName { get => (bool)this["mnu_ShowName"]; set => this["mnu_ShowName"] = value; }
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool mnu_ShowTime { get => (bool)this["mnu_ShowTime"]; set => this["mnu_ShowTime"] = value; }
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool mnu_ShowLang { get => (bool)this["mnu_ShowLang"]; set => this["mnu_ShowLang"] = value; }
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool tsID { get => (bool)this["tsID"]; set => this["tsID"] = value; }
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool tsLastDate { get => (bool)this["tsLastDate"]; set => this["tsLastDate"] = value; }
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool tsFirstTalk { get => (bool)this["tsFirstTalk"]; set => this["tsFirstTalk"] = value; }
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool tsCount { get => (bool)this["tsCount"]; set => this["tsCount"] = value; }
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool tsLang { get => (bool)this["tsLang"]; set => this["tsLang"] = value; }
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool tsNickname1 { get => (bool)this["tsNickname1"]; set => this["tsNickname1"] = value; }
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool tsNickname2 { get => (bool)this["tsNickname2"]; set => this["tsNickname2"] = value; }
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool tsCalc { get => (bool)this["tsCalc"]; set => this["tsCalc"] = value; }
        /// <summary>
        /// Colors are parsed from known color names by the color converter, so the Even and Odd
        /// pair start out different, White and Lavender.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("White")]
        public System.Drawing.Color BackColor_Even { get => (System.Drawing.Color)this["BackColor_Even"]; set => this["BackColor_Even"] = value; }
        [UserScopedSetting, DefaultSettingValue("Lavender")]
        public System.Drawing.Color BackColor_Odd { get => (System.Drawing.Color)this["BackColor_Odd"]; set => this["BackColor_Odd"] = value; }
        [UserScopedSetting, DefaultSettingValue("Black")]
        public System.Drawing.Color ForeColor_ChatLog { get => (System.Drawing.Color)this["ForeColor_ChatLog"]; set => this["ForeColor_ChatLog"] = value; }
        [UserScopedSetting, DefaultSettingValue("Blue")]
        public System.Drawing.Color TransColor_ChatLog { get => (System.Drawing.Color)this["TransColor_ChatLog"]; set => this["TransColor_ChatLog"] = value; }
        /// <summary>
        /// Foreground defaults are Black and background defaults White for both text pairs, and
        /// likewise for the memo and chat data colors below.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("Black")]
        public System.Drawing.Color ForeColor_Text1 { get => (System.Drawing.Color)this["ForeColor_Text1"]; set => this["ForeColor_Text1"] = value; }
        [UserScopedSetting, DefaultSettingValue("Black")]
        public System.Drawing.Color ForeColor_Text2 { get => (System.Drawing.Color)this["ForeColor_Text2"]; set => this["ForeColor_Text2"] = value; }
        [UserScopedSetting, DefaultSettingValue("White")]
        public System.Drawing.Color BackColor_Text1 { get => (System.Drawing.Color)this["BackColor_Text1"]; set => this["BackColor_Text1"] = value; }
        [UserScopedSetting, DefaultSettingValue("White")]
        public System.Drawing.Color BackColor_Text2 { get => (System.Drawing.Color)this["BackColor_Text2"]; set => this["BackColor_Text2"] = value; }
        [UserScopedSetting, DefaultSettingValue("White")]
        public System.Drawing.Color UserMemoTextBackColor { get => (System.Drawing.Color)this["UserMemoTextBackColor"]; set => this["UserMemoTextBackColor"] = value; }
        [UserScopedSetting, DefaultSettingValue("Black")]
        public System.Drawing.Color UserMemoTextForeColor { get => (System.Drawing.Color)this["UserMemoTextForeColor"]; set => this["UserMemoTextForeColor"] = value; }
        [UserScopedSetting, DefaultSettingValue("White")]
        public System.Drawing.Color ChatDataBackColor { get => (System.Drawing.Color)this["ChatDataBackColor"]; set => this["ChatDataBackColor"] = value; }
        [UserScopedSetting, DefaultSettingValue("Black")]
        public System.Drawing.Color ChatDataForeColor { get => (System.Drawing.Color)this["ChatDataForeColor"]; set => this["ChatDataForeColor"] = value; }
        /// <summary>
        /// Font text is parsed by the font converter into a family name and a size in points, and a
        /// family that is not installed is replaced by another when the Font is built. Each read
        /// returns the same stored Font object, which is IDisposable, so disposing what a getter
        /// returns leaves a disposed font in the settings for every later read.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("MS UI Gothic, 10pt")]
        public System.Drawing.Font ChatLogFont { get => (System.Drawing.Font)this["ChatLogFont"]; set => this["ChatLogFont"] = value; }
        [UserScopedSetting, DefaultSettingValue("MS UI Gothic, 10pt")]
        public System.Drawing.Font InputText1Font { get => (System.Drawing.Font)this["InputText1Font"]; set => this["InputText1Font"] = value; }
        [UserScopedSetting, DefaultSettingValue("MS UI Gothic, 10pt")]
        public System.Drawing.Font InputText2Font { get => (System.Drawing.Font)this["InputText2Font"]; set => this["InputText2Font"] = value; }
        [UserScopedSetting, DefaultSettingValue("MS UI Gothic, 10pt")]
        public System.Drawing.Font ChatDataFont { get => (System.Drawing.Font)this["ChatDataFont"]; set => this["ChatDataFont"] = value; }
        [UserScopedSetting, DefaultSettingValue("MS UI Gothic, 10pt")]
        public System.Drawing.Font UserMemoTextFont { get => (System.Drawing.Font)this["UserMemoTextFont"]; set => this["UserMemoTextFont"] = value; }
        /// <summary>
        /// The text 0, 0, 0, 0 is parsed as X, Y, Width and Height, so the default equals
        /// Rectangle.Empty until real bounds are saved.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("0, 0, 0, 0")]
        public System.Drawing.Rectangle Bounds { get => (System.Drawing.Rectangle)this["Bounds"]; set => this["Bounds"] = value; }
        /// <summary>
        /// Parsed from the member name Normal, so a stored text must match a FormWindowState name.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("Normal")]
        public System.Windows.Forms.FormWindowState WindowState { get => (System.Windows.Forms.FormWindowState)this["WindowState"]; set => this["WindowState"] = value; }
        /// <summary>
        /// Unsigned, so it holds no negative values, and its getter's unboxing cast needs a boxed
        /// uint, which this typed setter guarantees; default 0.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("0")]
        public uint MultiPFCheckState { get => (uint)this["MultiPFCheckState"]; set => this["MultiPFCheckState"] = value; }

        // 外部サービスのアドレス (TwiChaDash.exe.config で変更できる)
        [ApplicationScopedSetting, DefaultSettingValue("https://translate.googleapis.com/")]
        public string GoogleTransUri => (string)this["GoogleTransUri"];
        /// <summary>
        /// Read-only at runtime: application-scoped values come from the application config file,
        /// fall back to these defaults when absent there, and are never written by Save.
        /// </summary>
        [ApplicationScopedSetting, DefaultSettingValue("https://translation.googleapis.com/")]
        public string GoogleApiTransUri => (string)this["GoogleApiTransUri"];
        /// <summary>
        /// Each default ends with a slash, which matters when a relative path is resolved against
        /// it with new Uri(base, relative): without the slash the last path segment is replaced
        /// instead of kept.
        /// </summary>
        [ApplicationScopedSetting, DefaultSettingValue("https://api.cognitive.microsofttranslator.com/")]
        public string MsTransUri => (string)this["MsTransUri"];
        [ApplicationScopedSetting, DefaultSettingValue("https://api-free.deepl.com/")]
        public string DeepLUri => (string)this["DeepLUri"];
        /// <summary>
        /// For this default, resolving videos against it without the trailing slash would drop the
        /// v3 segment from the result.
        /// </summary>
        [ApplicationScopedSetting, DefaultSettingValue("https://www.googleapis.com/youtube/v3/")]
        public string YoutubeApiUri => (string)this["YoutubeApiUri"];
        /// <summary>
        /// Same rule as the others: keep the trailing slash when overriding it in the config file.
        /// </summary>
        [ApplicationScopedSetting, DefaultSettingValue("https://mixer.com/")]
        public string MixerApiUri => (string)this["MixerApiUri"];
    }
}
