/*
 * Dialog for adding contacts to the active session. Load splits the global contact list into a
 * read-only list of current session members and a checked list of everyone else, both shown by
 * email address. OK registers each checked contact with the service and adds the ones not yet in
 * the local session. It then refreshes session data and emails only those new contacts. Both OK
 * and closing the dialog restart the client's update timer.
 */
namespace STClient
{
    using Microsoft.Win32;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class UpdateSession : Form
    {
        private IContainer components;
        private Label lblSessionName;
        private Label lblUpdateUser;
        private CheckedListBox clbContacts;
        private Button btnSave;
        private STClientControl _objSTClient = null;
        private Label lblExistingContacts;
        private ListBox lbExisitngContacts;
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
            this.lblSessionName = new Label();
            this.lblUpdateUser = new Label();
            this.clbContacts = new CheckedListBox();
            this.btnSave = new Button();
            this.lblExistingContacts = new Label();
            this.lbExisitngContacts = new ListBox();
            this._cancelButton = new Button();
            base.SuspendLayout();
            this.lblSessionName.AutoSize = true;
            this.lblSessionName.Font = new System.Drawing.Font("Verdana", 9.75F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.lblSessionName.Location = new System.Drawing.Point(0x10, 0x13);
            this.lblSessionName.Name = "lblSessionName";
            this.lblSessionName.Size = new Size(110, 0x10);
            this.lblSessionName.TabIndex = 0;
            this.lblSessionName.Text = "Session Name";
            this.lblUpdateUser.AutoSize = true;
            this.lblUpdateUser.Font = new System.Drawing.Font("Verdana", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.lblUpdateUser.Location = new System.Drawing.Point(0x10, 0xbb);
            this.lblUpdateUser.Name = "lblUpdateUser";
            this.lblUpdateUser.Size = new Size(0x5f, 13);
            this.lblUpdateUser.TabIndex = 1;
            this.lblUpdateUser.Text = "Add contacts:";
            this.clbContacts.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right | AnchorStyles.Left | AnchorStyles.Top);
            this.clbContacts.FormattingEnabled = true;
            this.clbContacts.Location = new System.Drawing.Point(12, 0xcd);
            this.clbContacts.Name = "clbContacts";
            this.clbContacts.Size = new Size(0x191, 0x84);
            this.clbContacts.TabIndex = 2;
            this.btnSave.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
            this.btnSave.BackColor = Color.LightGray;
            this.btnSave.Location = new System.Drawing.Point(0x100, 0x15d);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new Size(0x4c, 0x17);
            this.btnSave.TabIndex = 3;
            this.btnSave.Text = "OK";
            this.btnSave.UseVisualStyleBackColor = false;
            this.btnSave.Click += new EventHandler(this.btnSave_Click);
            this.lblExistingContacts.AutoSize = true;
            this.lblExistingContacts.Font = new System.Drawing.Font("Verdana", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.lblExistingContacts.Location = new System.Drawing.Point(0x10, 0x33);
            this.lblExistingContacts.Name = "lblExistingContacts";
            this.lblExistingContacts.Size = new Size(0x7a, 13);
            this.lblExistingContacts.TabIndex = 4;
            this.lblExistingContacts.Text = "Existing contacts:";
            this.lbExisitngContacts.Anchor = (AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top);
            this.lbExisitngContacts.FormattingEnabled = true;
            this.lbExisitngContacts.Location = new System.Drawing.Point(12, 70);
            this.lbExisitngContacts.Name = "lbExisitngContacts";
            this.lbExisitngContacts.SelectionMode = SelectionMode.None;
            this.lbExisitngContacts.Size = new Size(0x191, 0x6c);
            this.lbExisitngContacts.TabIndex = 5;
            this._cancelButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
            this._cancelButton.BackColor = Color.Gainsboro;
            this._cancelButton.DialogResult = DialogResult.Cancel;
            this._cancelButton.Font = new System.Drawing.Font("Verdana", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this._cancelButton.Location = new System.Drawing.Point(0x152, 0x15d);
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.Size = new Size(0x4b, 0x17);
            this._cancelButton.TabIndex = 7;
            this._cancelButton.Text = "Cancel";
            this._cancelButton.UseVisualStyleBackColor = false;
            base.AutoScaleDimensions = new SizeF(7F, 13F);
            base.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.WhiteSmoke;
            base.ClientSize = new Size(0x1a9, 0x180);
            base.Controls.Add(this._cancelButton);
            base.Controls.Add(this.lbExisitngContacts);
            base.Controls.Add(this.lblExistingContacts);
            base.Controls.Add(this.btnSave);
            base.Controls.Add(this.clbContacts);
            base.Controls.Add(this.lblUpdateUser);
            base.Controls.Add(this.lblSessionName);
            this.Font = new System.Drawing.Font("Verdana", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "UpdateSession";
            base.SizeGripStyle = SizeGripStyle.Hide;
            base.StartPosition = FormStartPosition.CenterParent;
            this.Text = "SearchTogether - Add Users to Session";
            base.Load += new EventHandler(this.UpdateSession_Load);
            base.FormClosed += new FormClosedEventHandler(this.UpdateSession_FormClosed);
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        public UpdateSession(STClientControl objSTClient)
        {
            _objSTClient = objSTClient;
            this.InitializeComponent();
            this.Icon = global::STClient.Properties.Resources.ApplicationIcon;
            lblSessionName.Text = objSTClient.LocalSession.Name;
            this.clbContacts.Sorted = true;

        }

        /// <summary>
        /// The service returns a user id for each address, and that id overwrites info.Id. A
        /// contact already in the local session under that id is neither added again nor emailed.
        /// All of this runs while holding g_oThreadSafe.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            lock (Globals.g_oThreadSafe)
            {
                List<IUserInfo> users = new List<IUserInfo>(clbContacts.CheckedItems.Count);
                for (int i = 0; i < clbContacts.CheckedItems.Count; i++)
                {
                    IUserInfo info = (IUserInfo)clbContacts.CheckedItems[i];
                    int nUserId = Globals.g_oSTService.ST_AddUserToSession(Globals.g_oSTSession.ActiveSession.Id, info.EmailAddress);
                    info.Id = nUserId;
                    STUtils.SessionContact oContact = null;
                    if (null == (oContact = _objSTClient.LocalSession.Contacts.FindById(nUserId)))
                    {
                        oContact = new STUtils.SessionContact(Globals.g_oSTSession.ActiveSession, info);
                        _objSTClient.LocalSession.Contacts.Add(oContact);
                        _objSTClient.AddContactControl(oContact);
                        users.Add(info);
                    }
                }

                _objSTClient.UpdateSessionRelatedData(true);

                NewSession.EmailContacts(_objSTClient.LocalSession, users);
            }
            _objSTClient.StartUpdateTimer();
            // Close raises FormClosed, whose handler also calls StartUpdateTimer.
            this.Close();
        }

        private void UpdateSession_Load(object sender, EventArgs e)
        {
            lbExisitngContacts.DisplayMember = "EmailAddress";
            clbContacts.DisplayMember = "EmailAddress";
            lock (Globals.g_Contacts)
            {
                this.Cursor = Cursors.WaitCursor;
                // With no contacts, the dialog closes first and then shows how to add contacts.
                if (Globals.g_Contacts != null && Globals.g_Contacts.Count > 0)
                {
                    foreach (IUserInfo user in Globals.g_Contacts)
                    {
                        // Membership is decided by user id against the active session's contacts.
                        if (Globals.g_oSTSession.ActiveSession.Contacts.FindById(user.Id) == null)
                            clbContacts.Items.Add(user);
                        else
                            lbExisitngContacts.Items.Add(user);
                    }
                }
                else
                {
                    this.Close();
                    MessageBox.Show(
                        "You do not have any contacts in Windows Live Messenger. Please add new contacts through Live Messenger and then Refresh the contacts list by clicking Action / Refresh contacts in SearchTogether.", 
                        "SearchTogether", 
                        MessageBoxButtons.OK, 
                        MessageBoxIcon.Asterisk);
                }
                this.Cursor = Cursors.Default;
                this.Refresh();
            }
        }

        private void UpdateSession_FormClosed(object sender, FormClosedEventArgs e)
        {
            _objSTClient.StartUpdateTimer();
        }
    }
}
