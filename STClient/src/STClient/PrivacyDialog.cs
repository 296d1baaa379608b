/*
 * Builds a fixed-size dialog with a label, a link label holding the privacy address and an OK
 * button that closes it with DialogResult.OK. Clicking the link starts xdg-open with the same
 * address.
 */
namespace STClient
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Tells where the privacy statement is, with a link that opens it.
    /// </summary>
    public class PrivacyDialog : Form
    {
        /// <summary>
        /// The label's text and the opened address both come from this constant, so changing it
        /// changes both.
        /// </summary>
        private const string c_privacyUrl = "http://privacy.example/";

        private IContainer components = null;
        private Label lblPrivacy;
        private LinkLabel _privacyLinkLabel;
        private Button btnOK;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// FixedDialog prevents resizing, so the anchors only matter if the border style changes.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblPrivacy = new Label();
            this._privacyLinkLabel = new LinkLabel();
            this.btnOK = new Button();
            base.SuspendLayout();
            this.lblPrivacy.AutoSize = true;
            this.lblPrivacy.Location = new System.Drawing.Point(0x10, 0x13);
            this.lblPrivacy.Name = "lblPrivacy";
            this.lblPrivacy.TabIndex = 0;
            this.lblPrivacy.Text = "The " + Globals.kAppName + " privacy statement is published at:";
            this._privacyLinkLabel.AutoSize = true;
            this._privacyLinkLabel.Location = new System.Drawing.Point(0x10, 0x2c);
            this._privacyLinkLabel.Name = "_privacyLinkLabel";
            this._privacyLinkLabel.TabIndex = 1;
            this._privacyLinkLabel.TabStop = true;
            this._privacyLinkLabel.Text = c_privacyUrl;
            this._privacyLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this._privacyLinkLabel_LinkClicked);
            this.btnOK.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
            this.btnOK.BackColor = Color.LightGray;
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(0x152, 0x50);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(0x4b, 0x17);
            this.btnOK.TabIndex = 2;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = false;
            base.AcceptButton = this.btnOK;
            base.AutoScaleDimensions = new SizeF(7F, 13F);
            base.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.WhiteSmoke;
            base.ClientSize = new Size(0x1a9, 0x73);
            base.Controls.Add(this.btnOK);
            base.Controls.Add(this._privacyLinkLabel);
            base.Controls.Add(this.lblPrivacy);
            this.Font = new System.Drawing.Font("Verdana", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "PrivacyDialog";
            base.StartPosition = FormStartPosition.CenterParent;
            this.Text = Globals.kAppName + " - Privacy Statement";
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        public PrivacyDialog()
        {
            this.InitializeComponent();
            this.Icon = global::STClient.Properties.Resources.ApplicationIcon;
        }

        private void _privacyLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Mono does not shell-execute a URL: the desktop's opener is started with it.
            Process.Start("xdg-open", c_privacyUrl);
        }
    }
}
