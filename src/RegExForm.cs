/*
 * A live regular-expression checker. Each edit to the pattern box or the sample box reruns Check,
 * which shows the first match or the parse error that Regex reports. Closing by the user hides the
 * window instead of disposing it, so the same instance, with its text, can be shown again.
 */
using System;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace TwiChaDash
{
    /// <summary>正規表現チェック: パターンと例文から一致を表示</summary>
    public class RegExForm : Form
    {
        private readonly TextBox Pattern = new TextBox { Dock = DockStyle.Top };
        private readonly TextBox Sample = new TextBox { Dock = DockStyle.Top };
        private readonly Label Result = new Label { Dock = DockStyle.Fill };

        public RegExForm()
        {
            Text = "正規表現チェック";
            ClientSize = new Size(360, 120);
            // Docked controls added later sit above earlier ones. Adding Result first and the
            // pattern label last puts the pattern label at the top and lets Result fill the space
            // left.
            Controls.Add(Result);
            Controls.Add(Sample);
            Controls.Add(new Label { Text = "例文", Dock = DockStyle.Top, Height = 18 });
            Controls.Add(Pattern);
            Controls.Add(new Label { Text = "パターン", Dock = DockStyle.Top, Height = 18 });
            Pattern.TextChanged += Check;
            Sample.TextChanged += Check;
        }

        private void Check(object sender, EventArgs e)
        {
            try
            {
                // An empty pattern matches the empty string at position 0, so it shows "一致: " with
                // nothing after it.
                var m = Regex.Match(Sample.Text, Pattern.Text);
                Result.Text = m.Success ? "一致: " + m.Value : "一致なし";
            }
            catch (ArgumentException ex)
            {
                // A malformed pattern such as "(" makes Regex throw an ArgumentException. Its
                // message is shown instead of letting the exception leave the TextChanged handler.
                Result.Text = "パターンの誤り: " + ex.Message;
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // 同じものを再表示するので閉じずに隠す
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
            // Other close reasons, such as application exit, are not cancelled and close the form
            // normally.
            base.OnFormClosing(e);
        }
    }
}
