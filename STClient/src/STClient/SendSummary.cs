/*
 * Lists each member of the active session by email address, all checked, and on Send passes the
 * checked addresses to the session's search result page, which writes the summary HTML into a
 * StringBuilder before the dialog closes.
 */
namespace STClient
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Text;
    using System.Windows.Forms;
    using STUtils;

    /// <summary>
    /// Dialog that mails the active session's summary to the members the user chooses (all are
    /// checked at first).
    /// </summary>
    public class SendSummary : Form
    {
        private IContainer components = null;
        private Label lblMembers;
        private CheckedListBox clbMembers;
        private Button btnSend;
        private Button _cancelButton;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lblMembers = new Label();
            this.clbMembers = new CheckedListBox();
            this.btnSend = new Button();
            this._cancelButton = new Button();
            base.SuspendLayout();
            this.lblMembers.AutoSize = true;
            this.lblMembers.Font = new System.Drawing.Font("Verdana", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.lblMembers.Location = new System.Drawing.Point(0x10, 0x13);
            this.lblMembers.Name = "lblMembers";
            this.lblMembers.TabIndex = 0;
            this.lblMembers.Text = "Send the session summary to:";
            this.clbMembers.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right | AnchorStyles.Left | AnchorStyles.Top);
            this.clbMembers.CheckOnClick = true;
            this.clbMembers.FormattingEnabled = true;
            this.clbMembers.Location = new System.Drawing.Point(12, 0x26);
            this.clbMembers.Name = "clbMembers";
            this.clbMembers.Size = new Size(0x191, 0xb0);
            this.clbMembers.TabIndex = 1;
            this.btnSend.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
            this.btnSend.BackColor = Color.LightGray;
            this.btnSend.Location = new System.Drawing.Point(0x100, 0xe0);
            this.btnSend.Name = "btnSend";
            this.btnSend.Size = new Size(0x4c, 0x17);
            this.btnSend.TabIndex = 2;
            this.btnSend.Text = "Send";
            this.btnSend.UseVisualStyleBackColor = false;
            this.btnSend.Click += new EventHandler(this.btnSend_Click);
            this._cancelButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
            this._cancelButton.BackColor = Color.Gainsboro;
            this._cancelButton.DialogResult = DialogResult.Cancel;
            this._cancelButton.Location = new System.Drawing.Point(0x152, 0xe0);
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.Size = new Size(0x4b, 0x17);
            this._cancelButton.TabIndex = 3;
            this._cancelButton.Text = "Cancel";
            this._cancelButton.UseVisualStyleBackColor = false;
            base.CancelButton = this._cancelButton;
            base.AutoScaleDimensions = new SizeF(7F, 13F);
            base.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.WhiteSmoke;
            base.ClientSize = new Size(0x1a9, 0x103);
            base.Controls.Add(this._cancelButton);
            base.Controls.Add(this.btnSend);
            base.Controls.Add(this.clbMembers);
            base.Controls.Add(this.lblMembers);
            this.Font = new System.Drawing.Font("Verdana", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "SendSummary";
            base.SizeGripStyle = SizeGripStyle.Hide;
            base.StartPosition = FormStartPosition.CenterParent;
            this.Text = Globals.kAppName + " - Email Session Summary";
            base.Load += new EventHandler(this.SendSummary_Load);
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        public SendSummary()
        {
            this.InitializeComponent();
            this.Icon = global::STClient.Properties.Resources.ApplicationIcon;
        }

        private void SendSummary_Load(object sender, EventArgs e)
        {
            // Items are the members' email address strings, not contact objects, which is what the
            // cast in btnSend_Click depends on.
            foreach (SessionContact member in Globals.g_oSTSession.ActiveSession.Contacts)
            {
                clbMembers.Items.Add(member.Contact.EmailAddress, true);
            }
        }

        private void btnSend_Click(object sender, EventArgs e)
        {
            // Sending with nothing checked is refused with a warning and the dialog stays open.
            if (clbMembers.CheckedItems.Count == 0)
            {
                MessageBox.Show("Choose at least one member to send the summary to.", Globals.kAppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            // Addresses keep the order in which they appear in the list.
            List<string> listEmailAlias = new List<string>();
            foreach (object alias in clbMembers.CheckedItems)
            {
                listEmailAlias.Add((string)alias);
            }

            this.Cursor = Cursors.WaitCursor;
            StringBuilder sbSummaryHtml = new StringBuilder();
            // The builder is passed by ref and is filled by EmitSummaryHtml together with the
            // chosen addresses.
            Globals.g_oSTSession.ActiveSession.SearchData._objSearchResultPage.EmitSummaryHtml(ref sbSummaryHtml, listEmailAlias);
            this.Cursor = Cursors.Default;
            this.Close();
        }
    }
}
