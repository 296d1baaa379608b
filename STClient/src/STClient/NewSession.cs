/*
 * Collects a session name and the contacts to invite, then, under the shared g_oThreadSafe lock,
 * creates the session on the service, adds each checked contact to it and refreshes the global
 * session list to obtain the new Session. After the client has been told about the session and
 * invitations have gone out, the form closes, and FormClosed restarts the client's update timer.
 * Closing with Cancel also raises FormClosed, so the timer restarts however the dialog ends.
 * EmailContacts tries MAPI first and falls back to opening a mailto command with xdg-open.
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
    /// Dialog that creates a search session owned by the user and invites the checked contacts.
    /// </summary>
    public class NewSession : Form
    {
        private IContainer components = null;
        private Label lblSessionName;
        private TextBox tbSessionName;
        private Label lblContacts;
        private CheckedListBox clbContacts;
        private Button btnSave;
        private Button _cancelButton;
        /// <summary>
        /// The owning client control: it is told of the new session, and its update timer is
        /// restarted on close.
        /// </summary>
        private STClientControl _objSTClient = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The client area is 425 by 384 (0x1a9 by 0x180); the anchors keep OK and Cancel at the
        /// bottom right and stretch the contact list as the form resizes. AcceptButton and
        /// CancelButton bind Enter to btnSave_Click and Escape to Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblSessionName = new Label();
            this.tbSessionName = new TextBox();
            this.lblContacts = new Label();
            this.clbContacts = new CheckedListBox();
            this.btnSave = new Button();
            this._cancelButton = new Button();
            base.SuspendLayout();
            this.lblSessionName.AutoSize = true;
            this.lblSessionName.Font = new System.Drawing.Font("Verdana", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.lblSessionName.Location = new System.Drawing.Point(0x10, 0x13);
            this.lblSessionName.Name = "lblSessionName";
            this.lblSessionName.TabIndex = 0;
            this.lblSessionName.Text = "Session name:";
            this.tbSessionName.Anchor = (AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top);
            this.tbSessionName.Location = new System.Drawing.Point(12, 0x26);
            this.tbSessionName.Name = "tbSessionName";
            this.tbSessionName.Size = new Size(0x191, 20);
            this.tbSessionName.TabIndex = 1;
            this.lblContacts.AutoSize = true;
            this.lblContacts.Font = new System.Drawing.Font("Verdana", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.lblContacts.Location = new System.Drawing.Point(0x10, 0x48);
            this.lblContacts.Name = "lblContacts";
            this.lblContacts.TabIndex = 2;
            this.lblContacts.Text = "Invite contacts:";
            this.clbContacts.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right | AnchorStyles.Left | AnchorStyles.Top);
            this.clbContacts.CheckOnClick = true;
            this.clbContacts.FormattingEnabled = true;
            this.clbContacts.Location = new System.Drawing.Point(12, 0x5a);
            this.clbContacts.Name = "clbContacts";
            this.clbContacts.Size = new Size(0x191, 0xf4);
            this.clbContacts.TabIndex = 3;
            this.btnSave.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
            this.btnSave.BackColor = Color.LightGray;
            this.btnSave.Location = new System.Drawing.Point(0x100, 0x15d);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new Size(0x4c, 0x17);
            this.btnSave.TabIndex = 4;
            this.btnSave.Text = "OK";
            this.btnSave.UseVisualStyleBackColor = false;
            this.btnSave.Click += new EventHandler(this.btnSave_Click);
            this._cancelButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
            this._cancelButton.BackColor = Color.Gainsboro;
            this._cancelButton.DialogResult = DialogResult.Cancel;
            this._cancelButton.Location = new System.Drawing.Point(0x152, 0x15d);
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.Size = new Size(0x4b, 0x17);
            this._cancelButton.TabIndex = 5;
            this._cancelButton.Text = "Cancel";
            this._cancelButton.UseVisualStyleBackColor = false;
            base.AcceptButton = this.btnSave;
            base.CancelButton = this._cancelButton;
            base.AutoScaleDimensions = new SizeF(7F, 13F);
            base.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.WhiteSmoke;
            base.ClientSize = new Size(0x1a9, 0x180);
            base.Controls.Add(this._cancelButton);
            base.Controls.Add(this.btnSave);
            base.Controls.Add(this.clbContacts);
            base.Controls.Add(this.lblContacts);
            base.Controls.Add(this.tbSessionName);
            base.Controls.Add(this.lblSessionName);
            this.Font = new System.Drawing.Font("Verdana", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "NewSession";
            base.SizeGripStyle = SizeGripStyle.Hide;
            base.StartPosition = FormStartPosition.CenterParent;
            this.Text = Globals.kAppName + " - Create New Search Session";
            base.Load += new EventHandler(this.NewSession_Load);
            base.FormClosed += new FormClosedEventHandler(this.NewSession_FormClosed);
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        public NewSession(STClientControl objSTClient)
        {
            _objSTClient = objSTClient;
            this.InitializeComponent();
            this.Icon = global::STClient.Properties.Resources.ApplicationIcon;
            // Sorting is switched on after the designer setup, so the contacts added in
            // NewSession_Load are kept in order as they arrive.
            this.clbContacts.Sorted = true;
        }

        private void NewSession_Load(object sender, EventArgs e)
        {
            clbContacts.DisplayMember = "EmailAddress";
            // g_Contacts is locked for the whole walk so the list cannot change while it is
            // enumerated.
            lock (Globals.g_Contacts)
            {
                foreach (IUserInfo user in Globals.g_Contacts)
                {
                    // The user's own entry is skipped, matched by email address, so nobody can
                    // invite themselves.
                    if (!Globals.g_Contacts.IsSelf(user.EmailAddress))
                        clbContacts.Items.Add(user);
                }
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // Trimming makes a name of only spaces count as empty and be rejected.
            string sessionName = tbSessionName.Text.Trim();
            if (sessionName.Length == 0)
            {
                MessageBox.Show("Enter a name for the search session.", Globals.kAppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            this.Cursor = Cursors.WaitCursor;
            Session session = null;
            List<IUserInfo> users = new List<IUserInfo>(clbContacts.CheckedItems.Count);
            lock (Globals.g_oThreadSafe)
            {
                // A returned id above 0 means the session was created; any other value leaves
                // session null and leads to the error message.
                int nSessionId = Globals.g_oSTService.ST_AddSession(sessionName, Globals.g_oSTLogin.STUserInfo.Id);
                if (nSessionId > 0)
                {
                    for (int i = 0; i < clbContacts.CheckedItems.Count; i++)
                    {
                        IUserInfo info = (IUserInfo)clbContacts.CheckedItems[i];
                        // The checked items are the same IUserInfo objects held in g_Contacts, so
                        // this stores the service's returned id on the shared contact.
                        info.Id = Globals.g_oSTService.ST_AddUserToSession(nSessionId, info.EmailAddress);
                        users.Add(info);
                    }
                    // The new session arrives with the user's other new sessions, so the list
                    // keeps its incremental reads in step.
                    Globals.g_sessions.Refresh();
                    // A null from FindById, when the refreshed list lacks the new id, is reported
                    // the same way as a failed create.
                    session = Globals.g_sessions.FindById(nSessionId);
                }
            }
            this.Cursor = Cursors.Default;

            if (session == null)
            {
                MessageBox.Show("Unable to create the search session.", Globals.kAppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // The client is told before mail is sent, so the session exists in the UI even if the
            // invitations fail.
            _objSTClient.OnNewSessionCreated(session);
            EmailContacts(session, users);
            this.Close();
        }

        private void NewSession_FormClosed(object sender, FormClosedEventArgs e)
        {
            // FormClosed fires whether the form is closed by OK, Cancel or the title bar.
            _objSTClient.StartUpdateTimer();
        }

        /// <summary>
        /// Mails the users an invitation to the session through MAPI; without MAPI the mail
        /// program is started with the invitation instead.
        /// </summary>
        public static void EmailContacts(Session session, List<IUserInfo> users)
        {
            // With no invitees nothing is sent and no message is shown.
            if (users.Count == 0)
            {
                return;
            }

            string subject = "Invitation to the " + Globals.kAppName + " session " + session.Name;
            // Placeholder {4}, the app name, appears twice; {3} is the help URL.
            string body = string.Format("{0} ({1}) has invited you to the {4} search session \"{2}\".  " +
                                        "To join, sign in to {4} and choose the session; to download or learn more, please visit {3}\n",
                                        Globals.g_oSTLogin.STUserInfo.DisplayName, Globals.g_oSTLogin.STUserInfo.EmailAddress,
                                        session.Name, Globals.HelpUrl, Globals.kAppName);
            // The outer try covers creating and logging on to the MAPI session; any failure there
            // falls through to the mailto fallback, while failures after logon only show the error
            // message.
            try
            {
                DotMAPI.Session mapiSession = new DotMAPI.Session();
                mapiSession.LogOn();
                try
                {
                    DotMAPI.MailItem email = mapiSession.NewMailItem();
                    email.Subject = subject;
                    email.Body = body;
                    DotMAPI.RecipientList recipients = new DotMAPI.RecipientList(mapiSession);
                    foreach (IUserInfo user in users)
                    {
                        // Each invitee is added as its own single-address To entry.
                        recipients.AddTo(new string[] { user.EmailAddress });
                    }
                    // Names are resolved before SetRecipients, and SaveChanges runs before Send,
                    // so the saved message already carries its recipients when it is sent.
                    recipients.ResolveNames(false, null);
                    email.SetRecipients(recipients);
                    email.SaveChanges();
                    email.Send();
                    mapiSession.LogOff();
                }
                catch (Exception)
                {
                    MessageBox.Show("Error sending email notification to new users.", Globals.kAppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            catch
            {
                try
                {
                    StringBuilder sb = new StringBuilder();
                    foreach (IUserInfo user in users)
                    {
                        // Each address is followed by ';', so two invitees give "a@x;b@y;" with a
                        // trailing separator.
                        sb.Append(user.EmailAddress + ";");
                    }

                    System.Diagnostics.Process p = new System.Diagnostics.Process();
                    // Mono does not shell-execute a URL: the desktop's opener is started with it.
                    p.StartInfo.FileName = "xdg-open";
                    p.StartInfo.Arguments = Globals.CreateMailToCommand(sb.ToString(), subject, body);
                    p.StartInfo.UseShellExecute = true;
                    p.Start();
                    p.Dispose();
                }
                catch (Exception)
                {
                    MessageBox.Show("Error sending email notification to new users.", Globals.kAppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }
    }
}
