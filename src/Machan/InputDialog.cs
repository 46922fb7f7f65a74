/*
 * Shows a modal box with one line of text, an OK button and a Cancel button. ShowViewS fills the
 * box, blocks in ShowDialog, stores the result of the button that closed the dialog in DialogRet
 * and returns the box text.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Machan
{
    /// <summary>一行入力ダイアログ</summary>
    public class InputDialog : Form
    {
        private readonly TextBox InputText = new TextBox { Location = new Point(12, 12), Width = 260 };

        /// <summary>
        /// Starts as Cancel, so a dialog that was never shown reads as cancelled.
        /// </summary>
        public DialogResult DialogRet { get; private set; } = DialogResult.Cancel;

        public InputDialog()
        {
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(116, 44) };
            var cancel = new Button { Text = "キャンセル", DialogResult = DialogResult.Cancel, Location = new Point(197, 44) };
            Controls.AddRange(new Control[] { InputText, ok, cancel });
            // Enter presses OK and Escape presses Cancel; each closes the dialog with that
            // button's DialogResult.
            AcceptButton = ok;
            CancelButton = cancel;
            ClientSize = new Size(284, 80);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
        }

        public string ShowViewS(string initial)
        {
            InputText.Text = initial;
            DialogRet = ShowDialog();
            // The edited text comes back even after Cancel, so callers must check DialogRet to
            // know whether to use it.
            return InputText.Text;
        }
    }
}
