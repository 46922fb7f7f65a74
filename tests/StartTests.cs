/*
 * Checks the chat form's state after it is shown. Both language lists must have the same number of
 * entries, at least 44, with a Japanese entry selected in LangList1 and an English one in
 * LangList2.
 */
using System.Windows.Forms;
using Xunit;

namespace TwiChaDash.Tests
{
    [Collection("form")]
    public class StartTests
    {
        private readonly FormFixture f;

        public StartTests(FormFixture f)
        {
            this.f = f;
        }

        [Fact]
        public void Shown_LoadsTheLanguageListsWithJapaneseAndEnglishSelected()
        {
            f.Ui(() =>
            {
                var list1 = f.C<ComboBox>("LangList1");
                var list2 = f.C<ComboBox>("LangList2");
                Assert.True(list1.Items.Count >= 44);
                Assert.Equal(list1.Items.Count, list2.Items.Count);
                Assert.Contains("日本語", list1.SelectedItem.ToString());
                Assert.Contains("English", list2.SelectedItem.ToString());
            });
        }
    }
}
