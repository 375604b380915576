namespace Outlook2007WinFormsApp {
    partial class MessageForm {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MessageForm));
            this.StatusProgressBar = new System.Windows.Forms.ProgressBar();
            this.RequestedLabel = new System.Windows.Forms.Label();
            this.FunctionLabel = new System.Windows.Forms.Label();
            this.ProgressLabel = new System.Windows.Forms.Label();
            this.MessageRichTextBox = new System.Windows.Forms.RichTextBox();
            this.CurrentFolderLabel = new System.Windows.Forms.Label();
            this.CompleteBtn = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // StatusProgressBar
            // 
            this.StatusProgressBar.Location = new System.Drawing.Point(23, 199);
            this.StatusProgressBar.Margin = new System.Windows.Forms.Padding(2);
            this.StatusProgressBar.Name = "StatusProgressBar";
            this.StatusProgressBar.Size = new System.Drawing.Size(183, 20);
            this.StatusProgressBar.TabIndex = 2;
            // 
            // RequestedLabel
            // 
            this.RequestedLabel.AutoSize = true;
            this.RequestedLabel.BackColor = System.Drawing.Color.Transparent;
            this.RequestedLabel.ForeColor = System.Drawing.SystemColors.ButtonHighlight;
            this.RequestedLabel.Location = new System.Drawing.Point(23, 178);
            this.RequestedLabel.Name = "RequestedLabel";
            this.RequestedLabel.Size = new System.Drawing.Size(53, 12);
            this.RequestedLabel.TabIndex = 5;
            this.RequestedLabel.Text = "Requested";
            // 
            // FunctionLabel
            // 
            this.FunctionLabel.AutoSize = true;
            this.FunctionLabel.BackColor = System.Drawing.Color.Transparent;
            this.FunctionLabel.Font = new System.Drawing.Font("PMingLiU", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.FunctionLabel.ForeColor = System.Drawing.SystemColors.ButtonHighlight;
            this.FunctionLabel.Location = new System.Drawing.Point(23, 9);
            this.FunctionLabel.Name = "FunctionLabel";
            this.FunctionLabel.Size = new System.Drawing.Size(63, 16);
            this.FunctionLabel.TabIndex = 6;
            this.FunctionLabel.Text = "Function";
            // 
            // ProgressLabel
            // 
            this.ProgressLabel.AutoSize = true;
            this.ProgressLabel.BackColor = System.Drawing.Color.Transparent;
            this.ProgressLabel.ForeColor = System.Drawing.SystemColors.ButtonHighlight;
            this.ProgressLabel.Location = new System.Drawing.Point(23, 221);
            this.ProgressLabel.Name = "ProgressLabel";
            this.ProgressLabel.Size = new System.Drawing.Size(39, 12);
            this.ProgressLabel.TabIndex = 7;
            this.ProgressLabel.Text = "Process";
            // 
            // MessageRichTextBox
            // 
            this.MessageRichTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.MessageRichTextBox.ForeColor = System.Drawing.SystemColors.WindowText;
            this.MessageRichTextBox.Location = new System.Drawing.Point(23, 55);
            this.MessageRichTextBox.Name = "MessageRichTextBox";
            this.MessageRichTextBox.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.ForcedBoth;
            this.MessageRichTextBox.Size = new System.Drawing.Size(346, 113);
            this.MessageRichTextBox.TabIndex = 4;
            this.MessageRichTextBox.Text = "";
            this.MessageRichTextBox.WordWrap = false;
            // 
            // CurrentFolderLabel
            // 
            this.CurrentFolderLabel.AutoSize = true;
            this.CurrentFolderLabel.BackColor = System.Drawing.Color.Transparent;
            this.CurrentFolderLabel.ForeColor = System.Drawing.SystemColors.ButtonHighlight;
            this.CurrentFolderLabel.Location = new System.Drawing.Point(23, 37);
            this.CurrentFolderLabel.Name = "CurrentFolderLabel";
            this.CurrentFolderLabel.Size = new System.Drawing.Size(71, 12);
            this.CurrentFolderLabel.TabIndex = 9;
            this.CurrentFolderLabel.Text = "CurrentFolder";
            // 
            // CompleteBtn
            // 
            this.CompleteBtn.Font = new System.Drawing.Font("PMingLiU", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.CompleteBtn.Location = new System.Drawing.Point(222, 199);
            this.CompleteBtn.Margin = new System.Windows.Forms.Padding(2);
            this.CompleteBtn.Name = "CompleteBtn";
            this.CompleteBtn.Size = new System.Drawing.Size(61, 20);
            this.CompleteBtn.TabIndex = 3;
            this.CompleteBtn.Text = "OK";
            this.CompleteBtn.UseVisualStyleBackColor = true;
            this.CompleteBtn.Visible = false;
            this.CompleteBtn.Click += new System.EventHandler(this.CompleteBtn_Click);
            // 
            // MessageForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.ClientSize = new System.Drawing.Size(394, 246);
            this.Controls.Add(this.CompleteBtn);
            this.Controls.Add(this.CurrentFolderLabel);
            this.Controls.Add(this.MessageRichTextBox);
            this.Controls.Add(this.ProgressLabel);
            this.Controls.Add(this.FunctionLabel);
            this.Controls.Add(this.RequestedLabel);
            this.Controls.Add(this.StatusProgressBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "MessageForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "PridaLin SYNC";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.ProgressBar StatusProgressBar;
        private System.Windows.Forms.Label RequestedLabel;
        private System.Windows.Forms.Label FunctionLabel;
        private System.Windows.Forms.Label ProgressLabel;
        private System.Windows.Forms.RichTextBox MessageRichTextBox;
        private System.Windows.Forms.Label CurrentFolderLabel;
        private System.Windows.Forms.Button CompleteBtn;
    }
}
