/*
 * Shows a borderless progress window in one of two modes, chosen by whether the constructor's
 * folder list is empty. Mail mode shows a folder list, a folder count and a mail limit; the other
 * mode shows a single status line. The constructor loads English resource strings into the text
 * fields, then stacks the controls top to bottom, placing each from the position and height of the
 * one above. Callers then step the bar with updateCurrentProgressNumber and refresh the text with
 * updateMessage and Redraw. The OK button appears once the count reaches the folder number, and
 * clicking it disposes the form.
 */
namespace Outlook2007WinFormsApp {
    using System;
    using System.Windows.Forms;
    using System.Resources;
    using System.Globalization;
	using System.Text;

    public partial class MessageForm : Form {
        /// <summary>
        /// Kept so updateMessage can rebuild the folder header and tell when the last folder is
        /// reached.
        /// </summary>
        private int m_folderNum;
        /// <summary>
        /// formLayout runs inside the constructor, before a caller can set this field or
        /// requestedDays, so the first RequestedLabel text uses 0 for both; later values appear
        /// only after updateMessage runs.
        /// </summary>
        private int exportMailCount;
        private int requestedDays;

        /// <summary>
        /// Resource text pieces that stay "" until loaded. In the other mode only otherStatus,
        /// total and items are filled, so the mail pieces join as empty text.
        /// </summary>
        private string found = "";
        private string folders = "";
        private string currentFolder = "";
        private string max = "";
        private string mails = "";
        private string days = "";
        private string total = "";
        private string items = "";
        private string otherStatus = "";

        protected override void Dispose(bool disposing) {
            if(disposing && (this.components != null)) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }


        public int ExportMailCount {
            get {
                return exportMailCount;
            }
            set {
                exportMailCount = value;
            }
        }
        public int RequestedDays {
            get {
                return requestedDays;
            }
            set {
                requestedDays = value;
            }
        }

        /// <summary>
        /// Any exception from building or laying out the form is shown in a message box and
        /// swallowed, so the caller still gets a form, possibly only partly laid out.
        /// </summary>
        public MessageForm(string title, string folderList, int nTotalItem, int folderNum) {
            try {
                InitializeComponent();
                m_folderNum = folderNum;
                formLayout(title, folderList, nTotalItem, folderNum);
            }
            catch(Exception ex) {                
                MessageBox.Show(ex.ToString());
            }
        }


        private void formLayout(string title, string folderList, int totalItemNum, int folderNum) {
            // A non-empty folderList selects mail mode; the same test is repeated below for each
            // layout choice.
            if(folderList != "") {
                getMailString();
            }
            else {
                getOtherString();
            }
            this.FunctionLabel.Location = new System.Drawing.Point(23, 9);
            this.FunctionLabel.Text = title;
            // With a title label 16 pixels high at y = 9, the folder label lands at y = 9 + 16 +
            // 10 = 35.
            this.CurrentFolderLabel.Location = new System.Drawing.Point(this.FunctionLabel.Location.X, this.FunctionLabel.Location.Y + this.FunctionLabel.Height + 10);
            this.CurrentFolderLabel.Text = found + folderNum + folders + "\n" + currentFolder;
            
            if(folderList != "") {
                this.MessageRichTextBox.Text = folderList;
                // Moving the caret to the end and scrolling to it brings the last lines of the
                // list into view.
                this.MessageRichTextBox.SelectionStart = this.MessageRichTextBox.Text.Length;
                this.MessageRichTextBox.ScrollToCaret();
                this.Refresh();
                this.MessageRichTextBox.Location = new System.Drawing.Point(this.CurrentFolderLabel.Location.X, this.CurrentFolderLabel.Location.Y + this.CurrentFolderLabel.Height + 5);
                this.MessageRichTextBox.Width = 350;
                this.MessageRichTextBox.Height = 125;
            }
            else {
                // The other mode collapses the text box to zero size and hides it, so the controls
                // below stack under the title: RequestedLabel lands at y = 9 + 20 + 0 + 10 = 39.
                this.MessageRichTextBox.Location = new System.Drawing.Point(this.FunctionLabel.Location.X, this.FunctionLabel.Location.Y + 20);
                this.MessageRichTextBox.Width = 0;
                this.MessageRichTextBox.Height = 0;
                this.MessageRichTextBox.Visible = false;
                this.CurrentFolderLabel.Visible = false;
            }

            this.RequestedLabel.Location = new System.Drawing.Point(this.MessageRichTextBox.Location.X, this.MessageRichTextBox.Location.Y + this.MessageRichTextBox.Height + 10);
            
            if(folderList != "") {
                // A requestedDays of 0 drops the day clause, leaving only the limit and " mails".
                if(requestedDays != 0) {
                    this.RequestedLabel.Text = max + exportMailCount + mails +
                                                requestedDays + days;
                }
                else {
                    this.RequestedLabel.Text = max + exportMailCount + " mails";
                }
            }
            else {
                this.RequestedLabel.Text = otherStatus;
            }

            this.StatusProgressBar.Location = new System.Drawing.Point(this.RequestedLabel.Location.X, this.RequestedLabel.Location.Y + 20);
            this.StatusProgressBar.Minimum = 0;

            // Mail mode counts folders and the other mode counts items, so callers must step once
            // per unit of that kind.
            if(folderList != "") {
                this.StatusProgressBar.Maximum = folderNum;
            }
            else {
                this.StatusProgressBar.Maximum = totalItemNum;
            }

            // The bar starts empty: each caller steps it once per item or folder done.
            StatusProgressBar.Value = 0;
            StatusProgressBar.Step = 1;

            this.ProgressLabel.Location = new System.Drawing.Point(this.StatusProgressBar.Location.X, this.StatusProgressBar.Location.Y + 25);
            this.ProgressLabel.Text = total + totalItemNum + items;

            this.CompleteBtn.Location = new System.Drawing.Point(StatusProgressBar.Location.X + StatusProgressBar.Width + 10, StatusProgressBar.Location.Y);
            if(folderList != "") {
                // Width runs from the text box's right edge plus a 23-pixel margin: 23 + 350 + 23
                // = 396.
                this.ClientSize = new System.Drawing.Size(MessageRichTextBox.Location.X + MessageRichTextBox.Width + 23, this.ProgressLabel.Location.Y + this.ProgressLabel.Height + 9);
            }
            else {
                // With the bar at its designer width of 183, this gives 23 + 183 + 23 = 229.
                this.ClientSize = new System.Drawing.Size(this.ProgressLabel.Location.X + this.StatusProgressBar.Width + 23, this.ProgressLabel.Location.Y + this.ProgressLabel.Height + 9);
            }
        }
        public void updateCurrentProgressNumber() {
            // PerformStep adds Step (1) and stops at Maximum, so extra calls leave the bar full
            // rather than throwing.
            StatusProgressBar.PerformStep();
        }
        public void updateMessage(int count, string folderPath) {
            // Paths of 50 characters or fewer are shown whole; longer ones are shortened through
            // trimString.
            if(folderPath.Length <= 50) {
                this.CurrentFolderLabel.Text = found + m_folderNum + folders + "\n" + currentFolder + folderPath;
            }
            else {
                this.CurrentFolderLabel.Text = found + m_folderNum + folders + "\n" + currentFolder + "\\" + trimString(folderPath);
            }

            if(requestedDays != 0) {
                this.RequestedLabel.Text = max + exportMailCount + mails +
                                            requestedDays + days;
            }
            else {
                this.RequestedLabel.Text = max + exportMailCount + " mails";
            }

            // The OK button appears only when count equals the folder number given at
            // construction; any other count leaves it hidden.
            if(count == this.m_folderNum) {
                CompleteBtn.Visible = true;
            }
        }
        /// <summary>
        /// Replaces path segments with "..." from the second one onward, one per pass, until the
        /// rebuilt text is 50 characters or fewer. The first segment is always kept. For example,
        /// "\a\b\c" becomes "\a\...\c" after one pass.
        /// A path with no segment left to replace comes back as its segments, e.g. one long name.
        /// </summary>
        private string trimString(string path) {
            // RemoveEmptyEntries drops the empty piece before a leading backslash and any doubled
            // separators, so "\a\\b" splits into a and b.
            string[] segments = path.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
            bool trimComplete = false;
            StringBuilder builder = null;
            for(int i = 1; i < segments.Length; i++) {
                if(segments[i] != "...") {
                    segments[i] = "...";
                    builder = new StringBuilder();
                    for(int j = 0; j < segments.Length; j++) {
                        builder.Append("\\" + segments[j]);
                    }
                    
					if(builder.Length > 50) {
					    trimString(builder.ToString());
					}
                    else {
                        trimComplete = true;
                    }
                }
                if(trimComplete) {
                    break;
                }
            }                
            // builder is still null only when the loop never rebuilt the path, that is, with a
            // single segment or with every later segment already "...".
            return (builder != null) ? builder.ToString() : "\\" + String.Join("\\", segments);
        }

        /// <summary>
        /// Repaints each control at once, for when the caller's work holds the message loop and
        /// normal painting would lag behind.
        /// </summary>
        public void Redraw() {
            this.FunctionLabel.Refresh();
            this.CurrentFolderLabel.Refresh();
            this.MessageRichTextBox.Refresh();
            this.RequestedLabel.Refresh();
            this.StatusProgressBar.Refresh();
            this.ProgressLabel.Refresh();
            this.CompleteBtn.Refresh();
        }

		private void getMailString(){
        	// The culture is fixed at "EN" instead of the current UI culture, so lookups use the
        	// English resources and their fallback.
        	ResourceManager rm = new ResourceManager("Outlook2007WinFormsApp.Properties.Resources", typeof(MessageForm).Module.Assembly);
        	CultureInfo ci = new CultureInfo("EN");
        	found = rm.GetString("mailFound", ci);
        	folders = rm.GetString("mailFolders", ci);
        	currentFolder = rm.GetString("mailPosition", ci);
        	max = rm.GetString("mailMax", ci);
        	mails = rm.GetString("mailCount", ci);
        	days = rm.GetString("mailDays", ci);
        	total = rm.GetString("total", ci);
        	items = rm.GetString("items", ci);
        }
        
        private void getOtherString(){
        	ResourceManager rm = new ResourceManager("Outlook2007WinFormsApp.Properties.Resources", typeof(MessageForm).Module.Assembly);
        	CultureInfo ci = new CultureInfo("EN");
        	otherStatus = rm.GetString("otherStatus", ci);
        	total = rm.GetString("total", ci);
        	items = rm.GetString("items", ci);
        }

        private void CompleteBtn_Click(object sender, EventArgs e) {
            // Disposing closes the form and frees its controls, so this instance can't be shown
            // again.
            this.Dispose();
        }
    }
}
