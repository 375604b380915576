/*
 * Checks the MessageForm progress window through its named child controls. The constructor takes a
 * title, a newline-separated folder list, an item total and a folder count, and a folder count of
 * zero gives the item-only layout. Mail-mode checks set ExportMailCount and RequestedDays, then
 * call updateMessage, which rewrites the folder and request labels and shows the OK button once
 * its count matches the folder count. updateCurrentProgressNumber steps the bar, and long folder
 * paths are shortened before display.
 */
using System.Windows.Forms;
using Outlook2007WinFormsApp;
using Xunit;

namespace Enterprise.Tests
{
    public class MessageFormTests
    {
        /// <summary>
        /// Looks up a direct child by its Name through the form's control collection, so a control
        /// nested inside a panel would come back null and fail the assertion.
        /// </summary>
        private static Control Find(Form form, string name)
        {
            return form.Controls[name];
        }

        [Fact]
        public void ItemModeShowsTheStatusAndTheItemTotal()
        {
            // A folder count of 0 with an empty folder list selects item mode, where the folder
            // text box and current-folder label are hidden and the total comes straight from the
            // third argument.
            using (MessageForm form = new MessageForm("Sync Contact", "", 3, 0))
            {
                // Visible reads false for every control until its form is shown, so Show is needed
                // before the false checks below say anything about the layout.
                form.Show();
                Assert.Equal("Sync Contact", Find(form, "FunctionLabel").Text);
                Assert.Equal("Exporting items...", Find(form, "RequestedLabel").Text);
                Assert.Equal("Total 3 items", Find(form, "ProgressLabel").Text);
                Assert.False(Find(form, "MessageRichTextBox").Visible);
                Assert.False(Find(form, "CurrentFolderLabel").Visible);
            }
        }

        [Fact]
        public void ItemModePlacesTheControlsBelowTheTitle()
        {
            // Positions are checked without Show, so they come from the constructor alone: 39, 59
            // and 84 stack the request label, bar and progress label under the title in item mode.
            using (MessageForm form = new MessageForm("Sync Task", "", 2, 0))
            {
                Assert.Equal(39, Find(form, "RequestedLabel").Top);
                Assert.Equal(59, Find(form, "StatusProgressBar").Top);
                Assert.Equal(84, Find(form, "ProgressLabel").Top);
            }
        }

        [Fact]
        public void TheBarStepsUpToItsMaximumAndNoFurther()
        {
            using (MessageForm form = new MessageForm("Sync Calendar", "", 3, 0))
            {
                // The bar's Maximum is the item total 3 given to the constructor.
                ProgressBar bar = (ProgressBar)Find(form, "StatusProgressBar");
                Assert.Equal(0, bar.Value);
                form.updateCurrentProgressNumber();
                Assert.Equal(1, bar.Value);
                // Five more steps from 1 would reach 6, but the value stays at 3, so calls past
                // the total neither overflow the bar nor throw.
                for (int i = 0; i < 5; i++)
                {
                    form.updateCurrentProgressNumber();
                }
                Assert.Equal(3, bar.Value);
                Assert.Equal(3, bar.Maximum);
            }
        }

        [Fact]
        public void MailModeShowsTheFoldersAndClosesOnOk()
        {
            // No using block here because clicking OK must dispose the form itself, which the last
            // assertion checks; the folder count 2 matches the two paths in the list.
            MessageForm form = new MessageForm("Sync Mail", "\\\\Store\\Inbox\n\\\\Store\\Sent", 12, 2);
            form.ExportMailCount = 200;
            form.RequestedDays = 30;
            form.Show();
            Assert.Equal("\\\\Store\\Inbox\n\\\\Store\\Sent", Find(form, "MessageRichTextBox").Text);
            Assert.Equal("Total 12 items", Find(form, "ProgressLabel").Text);

            // With count 1 of 2 the label reads Found 2 folders from the constructor's count, not
            // from this call, and OK stays hidden.
            form.updateMessage(1, "\\\\Store\\Inbox");
            Assert.Equal("Found 2 folders\nExporting: \\\\Store\\Inbox", Find(form, "CurrentFolderLabel").Text);
            Assert.Equal("At most 200 mails from the last 30 days", Find(form, "RequestedLabel").Text);
            Assert.False(Find(form, "CompleteBtn").Visible);

            // Count 2 equals the folder count, so OK appears; PerformClick only fires on a
            // visible, enabled button, which is why it follows the Visible check.
            form.updateMessage(2, "\\\\Store\\Sent");
            Button ok = (Button)Find(form, "CompleteBtn");
            Assert.True(ok.Visible);
            ok.PerformClick();
            Assert.True(form.IsDisposed);
        }

        [Fact]
        public void WithoutRequestedDaysOnlyTheMailCountIsShown()
        {
            // RequestedDays keeps its default, so RequestedLabel drops the day clause; the form is
            // never shown, so updateMessage works before Show.
            using (MessageForm form = new MessageForm("Sync Mail", "\\\\Store\\Inbox", 5, 1))
            {
                form.ExportMailCount = 50;
                form.updateMessage(0, "\\\\Store\\Inbox");
                Assert.Equal("At most 50 mails", Find(form, "RequestedLabel").Text);
            }
        }

        [Fact]
        public void TheOkButtonAppearsOnlyWhenCountEqualsTheFolderNumber()
        {
            // Three folders: counts both below and above 3 keep OK hidden, so the check is
            // equality, not at-least.
            using (MessageForm form = new MessageForm("Sync Mail", "\\\\Store\\A\n\\\\Store\\B\n\\\\Store\\C", 3, 3))
            {
                form.Show();
                Control ok = Find(form, "CompleteBtn");
                form.updateMessage(2, "\\\\Store\\B");
                Assert.False(ok.Visible);
                form.updateMessage(4, "\\\\Store\\B");
                Assert.False(ok.Visible);
                form.updateMessage(3, "\\\\Store\\C");
                Assert.True(ok.Visible);
            }
        }

        [Fact]
        public void APathLongerThanFiftyIsShortenedSegmentBySegment()
        {
            using (MessageForm form = new MessageForm("Sync Mail", "\\\\Store\\Inbox", 1, 1))
            {
                // This path is 63 characters; replacing Inbox with ... gives 61 and replacing
                // Projects 2026 gives 51, after which Quarterly reports and Final are kept whole.
                string path = "\\\\Mailbox - Someone\\Inbox\\Projects 2026\\Quarterly reports\\Final";
                Assert.True(path.Length > 50);
                form.updateMessage(1, path);
                string shown = Find(form, "CurrentFolderLabel").Text.Split('\n')[1];
                Assert.Equal("Exporting: \\\\Mailbox - Someone\\...\\...\\Quarterly reports\\Final", shown);
                // The subtraction drops Exporting: plus one backslash, so the 51-character result
                // measures 50 here.
                Assert.True(shown.Length - "Exporting: \\".Length <= 50);

                // A path with one long segment after the leading backslashes has no inner segment
                // to replace, so all 62 characters are shown unchanged.
                form.updateMessage(1, "\\\\" + new string('x', 60));
                Assert.Equal("Exporting: \\\\" + new string('x', 60), Find(form, "CurrentFolderLabel").Text.Split('\n')[1]);
            }
        }
    }
}
