/*
 * Shared helpers: these set the current thread's UI culture from a language code and show message
 * boxes under the app title. The file also defines the platform-mode enum and an immutable
 * chat-log entry.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;

namespace TwiChaDash
{
    public static class CommonLib
    {
        /// <summary>
        /// A null or empty code leaves the culture unchanged, and only the calling thread is
        /// affected.
        /// </summary>
        public static void CheckLang(string lang)
        {
            if (!string.IsNullOrEmpty(lang))
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(lang);
            }
        }

        public static void MsgBox(string text)
        {
            MessageBox.Show(text, "TwiChaDash");
        }
    }

    /// <summary>selectPlatform と selectPlatformMulti の並び</summary>
    public enum CommunicationMode
    {
        /// <summary>
        /// The order must match the items of the platform combo boxes, so Multi is index 3.
        /// </summary>
        Twitch,
        Youtube,
        Mixer,
        Multi
    }

    /// <summary>チャットログ一行分</summary>
    public class ItemList
    {
        public ItemList(string ID, string Language, string DisplayText, string OriginalText, string TranslatedText, DateTime Date)
        {
            this.ID = ID;
            this.Language = Language;
            this.DisplayText = DisplayText;
            this.OriginalText = OriginalText;
            this.TranslatedText = TranslatedText;
            this.Date = Date;
        }

        public string ID { get; }
        public string Language { get; }
        public string DisplayText { get; }
        public string OriginalText { get; }
        public string TranslatedText { get; }
        public DateTime Date { get; }
    }
}
