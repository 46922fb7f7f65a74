/*
 * Handles one incoming chat message: it drops ignored users and commands, lets a Python
 * `intercept` hook rewrite the text, applies tag, dictionary and mention replacements, and updates
 * the sender's row in the Room table. It then translates the message and passes the original and
 * the translation to the chat log and to speech. The UI-thread block runs through a synchronous
 * Invoke, so all its edits to Message are finished before translation starts on the calling
 * thread. Room table writes are guarded by DBLock.
 */
using System;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Microsoft.Scripting.Hosting;
using TwiChaDash.Properties;

namespace TwiChaDash
{
    public partial class JoinerMain : Form
    {
        /// <summary>
        /// チャットの発言を受けて、ログ表示・ユーザー一覧・読み上げへ渡す
        /// </summary>
        /// <param name="isSelfPost">このプログラムが自分で送った発言 (カスタムアプリへは戻さない)</param>
        public void Procedure_ComeMessage(string Message, string UserName, bool isSelfPost)
        {
            // 無視するユーザーとコマンド
            var separators = new[] { '\r', '\n', ',' };
            // Entries may be split by line breaks or commas, and blank entries are skipped, so
            // "Alice,\r\nbob" ignores a sender named "BOB" because the match ignores case.
            if (Settings.Default.IgnoredUser.Split(separators).Any(u => u.Trim().Length > 0 && string.Equals(u.Trim(), UserName, StringComparison.OrdinalIgnoreCase)))
            {
                return;
            }
            // When the command filter is on, any message starting with "!" is dropped, and so is
            // any message starting with a non-blank line of the command list.
            if (Settings.Default.IgnoreShow_Command && (Message.StartsWith("!") || Settings.Default.IgnoreShow_CommandList.Split('\r', '\n').Any(c => c.Trim().Length > 0 && Message.StartsWith(c.Trim()))))
            {
                return;
            }

            // Both nicknames start as the raw user name, so the log and speech still get a name if
            // the Room update below throws before reading the row.
            string Nick1 = UserName;
            string Nick2 = UserName;
            Invoke(new Action(() =>
            {
                // カスタムアプリ
                if (PythonFunction != null && !isSelfPost)
                {
                    try
                    {
                        // The hook replaces the message only when it returns a string; any other
                        // return value leaves the text unchanged.
                        if (((ScriptScope)PythonFunction).TryGetVariable("intercept", out object intercept) && pythonRuntime.Operations.Invoke(intercept, Message, UserName) is string ret)
                        {
                            Message = ret;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A script error is logged, and the message goes on unmodified.
                        PythonErrorLog.AppendText(ex.Message + "\r\n");
                    }
                }

                // 翻訳前の置き換え
                if (Settings.Default.IgnoreShow_Tag)
                {
                    foreach (var tag in IgnoreShow_TagList.Lines.Where(t => t.Trim().Length > 0))
                    {
                        Message = Message.Replace(tag.Trim(), "");
                    }
                }
                // Each dictionary line needs at least two comma fields and a non-empty key, and
                // extra fields are ignored; for example "lol,笑" turns every "lol" into "笑".
                foreach (var pair in CustomDic.Select(d => d.Split(',')).Where(p => p.Length >= 2 && p[0].Length > 0))
                {
                    Message = Message.Replace(pair[0], pair[1]);
                }

                try
                {
                    DBLock.EnterWriteLock();
                    var room = dataSet1.Tables["Room"];
                    if (Settings.Default.ReplaceMention)
                    {
                        // "@bob hi" becomes "Hanako hi" when the row whose ID is exactly "bob" has
                        // Nickname1 "Hanako"; an unknown ID keeps "@bob".
                        Message = Regex.Replace(Message, @"@(\w+)", m => room.AsEnumerable().Where(r => r.Field<string>("ID") == m.Groups[1].Value).Select(r => r.Field<string>("Nickname1")).FirstOrDefault() ?? m.Value);
                    }

                    // ユーザー一覧
                    var row = room.AsEnumerable().FirstOrDefault(r => r.Field<string>("ID") == UserName);
                    // A first-time sender gets Count 0, which the increment below raises to 1, and
                    // a first-message mark.
                    if (row == null)
                    {
                        row = room.NewRow();
                        row["ID"] = UserName;
                        row["Count"] = 0;
                        row["FirstCheck"] = "●";
                        row["Nickname1"] = UserName;
                        row["Nickname2"] = UserName;
                        room.Rows.Add(row);
                    }
                    row["LastDate"] = DateTime.Now;
                    row["Count"] = row.Field<int>("Count") + 1;
                    Nick1 = row["Nickname1"].ToString();
                    Nick2 = row["Nickname2"].ToString();
                    // Without a regex the whole message is stored; with one, only the first match
                    // is stored, and no match keeps the previous value.
                    if (Settings.Default.AutoCalc && !Settings.Default.AutoCalcExp)
                    {
                        row["calc"] = Message;
                    }
                    else if (Settings.Default.AutoCalc)
                    {
                        var match = Regex.Match(Message, Settings.Default.AutoCalcExpText);
                        if (match.Success)
                        {
                            row["calc"] = match.Value;
                        }
                    }
                    row.AcceptChanges();
                }
                catch (Exception ex)
                {
                    StatusText.Text = Resources.MSG_ROOMDATA_UPDATEERR + ":" + ex.Message;
                }
                finally
                {
                    // The lock is released even when the row update fails.
                    DBLock.ExitWriteLock();
                }
                // Starts the timer that refreshes the user list.
                RoomListUpdate.Enabled = true;
            }));

            // 配信者の言語へ翻訳
            var (lang, engine) = ((string, int))Invoke(new Func<(string, int)>(() => SelectEngine(LangList1.SelectedIndex, LangList2.SelectedIndex)));
            string trans = Message;
            string detected = lang;
            // When the hiragana rule skips translation, the original text and the target language
            // are used as the translation and the detected language.
            if (!(Settings.Default.NoTranslate_withHiragana && Regex.IsMatch(Message, @"\p{IsHiragana}")))
            {
                var (t, d) = Translate(engine, Message, "", lang);
                detected = d;
                // A translation is dropped when it is null, or when the language rule is on and
                // the detected language already equals the target.
                if (t != null && !(Settings.Default.NoTranslate_withLang && string.Equals(d, lang, StringComparison.OrdinalIgnoreCase)))
                {
                    trans = t;
                }
            }

            AddItem(UserName, trans, Message, 0, Nick1, detected);
            SendVoice(UserName, Message, trans, Nick1, Nick2);
        }
    }
}
