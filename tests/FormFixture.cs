/*
 * xUnit fixture shared by the "form" collection. It starts one JoinerMain with its own message
 * loop on an STA thread, waits until the window is shown, and points the translation, Mixer and
 * YouTube addresses in Settings at the local server at StandIn. Tests reach private controls and
 * methods by reflection through C, Call and Click, and run UI work through Ui. Reset brings the
 * form back to a known state at the start of each test. Parallel test runs are turned off for the
 * whole assembly because every test shares this window and these settings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using TwiChaDash.Properties;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TwiChaDash.Tests
{
    /// <summary>
    /// The name "form" must match the [Collection("form")] attribute on each test class; all of
    /// them then get the same FormFixture instance.
    /// </summary>
    [CollectionDefinition("form")]
    public class FormCollection : ICollectionFixture<FormFixture>
    {
    }

    /// <summary>
    /// JoinerMain を Program と同じく自分の STA スレッドの Application.Run で起動し、
    /// 外部サービスのアドレスを stubs/standin.py に向ける。テストはこの一つのフォームを共有する。
    /// </summary>
    public class FormFixture : IDisposable
    {
        public const string StandIn = "http://127.0.0.1:18900/";
        public readonly JoinerMain Form;
        private static readonly HttpClient http = new HttpClient();

        public FormFixture()
        {
            // Addresses are redirected before the form is built, so startup code already sees the
            // local server.
            PointAtStandIns();
            JoinerMain form = null;
            var shown = new ManualResetEventSlim();
            var thread = new Thread(() =>
            {
                form = new JoinerMain();
                // Shown is subscribed before Application.Run starts, so the event cannot fire
                // unseen.
                form.Shown += (s, e) => shown.Set();
                // Run returns only when the form closes, which ends this thread.
                Application.Run(form);
            });
            // WinForms controls need a single-threaded apartment.
            thread.SetApartmentState(ApartmentState.STA);
            // As a background thread, a form that never closes does not keep the test process
            // alive.
            thread.IsBackground = true;
            thread.Start();
            Assert.True(shown.Wait(60000), "the main window was not shown");
            // form is read only after shown is set, and by then the thread has already assigned
            // it.
            Form = form;
            // 設定の Upgrade (初回の Setting_Load) が読み直したので、もう一度
            PointAtStandIns();
        }

        private static void PointAtStandIns()
        {
            foreach (var name in new[] { "GoogleTransUri", "GoogleApiTransUri", "MsTransUri", "DeepLUri", "MixerApiUri" })
            {
                // The settings indexer takes a property name; a name that is not a setting throws.
                Settings.Default[name] = StandIn;
            }
            Settings.Default["YoutubeApiUri"] = StandIn + "youtube/v3/";
        }

        public void Dispose()
        {
            // Closing through the UI thread ends Application.Run and lets the thread finish.
            Ui(() => Form.Close());
        }

        /// <summary>
        /// Invoke blocks until the action has run on the form's thread, and exceptions from the
        /// action reach the caller.
        /// </summary>
        public void Ui(Action action) => Form.Invoke(action);

        public T Ui<T>(Func<T> func) => (T)Form.Invoke(func);

        /// <summary>フォームのフィールド (コントロールなど)</summary>
        public T C<T>(string name) => (T)typeof(JoinerMain).GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(Form);

        /// <summary>フォームのメソッドを UI スレッドで呼ぶ</summary>
        public object Call(string name, params object[] args)
        {
            // Takes the first method with this name and argument count whose last parameter
            // accepts the last argument, or whose last argument is null; only the last parameter
            // is compared. With no match, First throws InvalidOperationException.
            var method = typeof(JoinerMain).GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .First(m => m.Name == name && m.GetParameters().Length == args.Length && (args.Length == 0 || m.GetParameters()[args.Length - 1].ParameterType.IsInstanceOfType(args[args.Length - 1]) || args[args.Length - 1] == null));
            // An exception thrown inside the method arrives wrapped in a
            // TargetInvocationException.
            return Ui(() => method.Invoke(Form, args));
        }

        /// <summary>
        /// Calls the handler name + "_Click" directly, with sender (null by default) and
        /// EventArgs.Empty, instead of clicking a real button.
        /// </summary>
        public void Click(string name, object sender = null) => Call(name + "_Click", sender, EventArgs.Empty);

        public static bool WaitFor(Func<bool> condition, int milliseconds = 10000)
        {
            // Checks the condition about every 100 ms; with the default 10000 ms this gives
            // roughly 100 checks before it returns false.
            var end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!condition())
            {
                if (DateTime.Now > end)
                {
                    return false;
                }
                Thread.Sleep(100);
            }
            return true;
        }

        /// <summary>
        /// Reads the first cell of each ChatLog row as text on the UI thread; a row whose first
        /// cell is null would throw.
        /// </summary>
        public List<string> Log() => Ui(() => C<DataGridView>("ChatLog").Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value.ToString()).ToList());

        public DataTable Room => C<DataSet>("dataSet1").Tables["Room"];

        /// <summary>
        /// Returns null when no row has that ID.
        /// </summary>
        public DataRow RoomRow(string id) => Ui(() => Room.AsEnumerable().FirstOrDefault(r => r.Field<string>("ID") == id));

        /// <summary>
        /// Blocks on the reply and returns its body whatever the status code.
        /// </summary>
        public static string StandInCall(HttpMethod method, string path) => http.SendAsync(new HttpRequestMessage(method, StandIn + path)).Result.Content.ReadAsStringAsync().Result;

        /// <summary>ログアウトして表示とユーザー一覧を初期状態にそろえる</summary>
        public void Reset()
        {
            if (Ui(() => C<Button>("IRCLogout").Enabled))
            {
                Click("IRCLogout");
            }
            // Waits up to the default 10 s for the Twitch, YouTube and Mixer connection flags to
            // clear after logout.
            Assert.True(WaitFor(() => !C<bool>("twitchConnected") && !C<bool>("YoutubeConnected") && !C<bool>("MixerConnected")));
            Ui(() =>
            {
                // The setting and its control are both set so that they agree.
                Settings.Default.MaxViewLine = 100;
                C<NumericUpDown>("MaxViewLine").Value = 100;
                C<ComboBox>("cb_SelectEngine").SelectedIndex = 0;
                C<ComboBox>("cb_SelectEngine2").SelectedIndex = 5;
                C<ComboBox>("LangList1").SelectedIndex = 43;
                C<ComboBox>("LangList2").SelectedIndex = 16;
                C<CheckBox>("DebugTestMode").Checked = false;
                foreach (var name in new[] { "mnu_ShowID", "mnu_ShowName", "mnu_ShowTime", "mnu_ShowLang", "DisplayedOriginalText", "DisplayedTranslatedText" })
                {
                    C<ToolStripMenuItem>(name).Checked = true;
                }
                foreach (var name in new[] { "IgnoreShow_Command", "IgnoreShow_CompareAB", "IgnoreShow_Tag", "ReplaceMention", "NoTranslate_withHiragana", "NoTranslate_withLang", "AutoCalc", "AutoCalcExp", "SendBoyomichan", "HttpInterface", "enableCustomeApp" })
                {
                    C<CheckBox>(name).Checked = false;
                }
                C<TextBox>("IgnoredUser").Text = "";
                // Removes every viewer row, so counts in each test start from zero.
                Room.Clear();
            });
            Click("ClearLog");
        }

        /// <summary>ログイン中のようにログ表示を有効にする</summary>
        public void ShowLog() => Ui(() => C<Button>("IRCLogout").Enabled = true);
    }
}
