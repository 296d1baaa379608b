namespace STClient {
	partial class STClientControl {
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(STClientControl));
            this.msMainMenu = new System.Windows.Forms.MenuStrip();
            this.connectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.signInOrOutMIConnect = new System.Windows.Forms.ToolStripMenuItem();
            this.actionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.newSessMIAction = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.allowPeekFollowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.addUsersToSessionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.emailSummaryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._deleteSessionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.refreshContactsMIAction = new System.Windows.Forms.ToolStripMenuItem();
            this.editProfileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutSearchTogetherToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewPrivacyStatmentToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.gbUserPanel = new System.Windows.Forms.GroupBox();
            this._searchActionCombo = new SearchCombo();
            this.ddlExistingSessions = new System.Windows.Forms.ComboBox();
            this.lblNickName = new System.Windows.Forms.Label();
            this.pbUserPhoto = new System.Windows.Forms.PictureBox();
            this.gbSTData = new System.Windows.Forms.GroupBox();
            this._sessionPanel = new System.Windows.Forms.Panel();
            this._tabSTWorkSpace = new System.Windows.Forms.TabControl();
            this.tabPgUserContacts = new System.Windows.Forms.TabPage();
            this.flpSTContactData = new System.Windows.Forms.FlowLayoutPanel();
            this.tabPgSearchSum = new System.Windows.Forms.TabPage();
            this._summaryList = new STList();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.btnThumbsDown = new System.Windows.Forms.Button();
            this.btnThumbsUp = new System.Windows.Forms.Button();
            this.btnComment = new System.Windows.Forms.Button();
            this.tbCommentOnUrl = new System.Windows.Forms.TextBox();
            this._formUpdateTimer = new System.Windows.Forms.Timer(this.components);
            this._toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.msMainMenu.SuspendLayout();
            this.gbUserPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbUserPhoto)).BeginInit();
            this.gbSTData.SuspendLayout();
            this._sessionPanel.SuspendLayout();
            this._tabSTWorkSpace.SuspendLayout();
            this.tabPgUserContacts.SuspendLayout();
            this.tabPgSearchSum.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // msMainMenu
            // 
            this.msMainMenu.BackColor = System.Drawing.Color.Transparent;
            this.msMainMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.connectToolStripMenuItem,
            this.actionToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.msMainMenu.Location = new System.Drawing.Point(0, 0);
            this.msMainMenu.Name = "msMainMenu";
            this.msMainMenu.Size = new System.Drawing.Size(266, 24);
            this.msMainMenu.TabIndex = 0;
            // 
            // connectToolStripMenuItem
            // 
            this.connectToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.signInOrOutMIConnect});
            this.connectToolStripMenuItem.Name = "connectToolStripMenuItem";
            this.connectToolStripMenuItem.Size = new System.Drawing.Size(64, 20);
            this.connectToolStripMenuItem.Text = "Connect";
            // 
            // signInOrOutMIConnect
            // 
            this.signInOrOutMIConnect.Name = "signInOrOutMIConnect";
            this.signInOrOutMIConnect.Size = new System.Drawing.Size(110, 22);
            this.signInOrOutMIConnect.Text = "Sign In";
            this.signInOrOutMIConnect.Click += new System.EventHandler(this.signInOrOutMIConnect_Click);
            // 
            // actionToolStripMenuItem
            // 
            this.actionToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.newSessMIAction,
            this.toolStripMenuItem1,
            this.allowPeekFollowToolStripMenuItem,
            this.addUsersToSessionToolStripMenuItem,
            this.emailSummaryToolStripMenuItem,
            this._deleteSessionToolStripMenuItem,
            this.toolStripMenuItem2,
            this.refreshContactsMIAction,
            this.editProfileToolStripMenuItem});
            this.actionToolStripMenuItem.Name = "actionToolStripMenuItem";
            this.actionToolStripMenuItem.Size = new System.Drawing.Size(54, 20);
            this.actionToolStripMenuItem.Text = "Action";
            // 
            // newSessMIAction
            // 
            this.newSessMIAction.Name = "newSessMIAction";
            this.newSessMIAction.Size = new System.Drawing.Size(215, 22);
            this.newSessMIAction.Text = "Create New Search Session";
            this.newSessMIAction.Click += new System.EventHandler(this.newSessMIAction_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(212, 6);
            // 
            // allowPeekFollowToolStripMenuItem
            // 
            this.allowPeekFollowToolStripMenuItem.Enabled = false;
            this.allowPeekFollowToolStripMenuItem.Name = "allowPeekFollowToolStripMenuItem";
            this.allowPeekFollowToolStripMenuItem.Size = new System.Drawing.Size(215, 22);
            this.allowPeekFollowToolStripMenuItem.Text = "Allow Peek / Follow";
            this.allowPeekFollowToolStripMenuItem.Click += new System.EventHandler(this.allowPeekFollowToolStripMenuItem_Click);
            // 
            // addUsersToSessionToolStripMenuItem
            // 
            this.addUsersToSessionToolStripMenuItem.Enabled = false;
            this.addUsersToSessionToolStripMenuItem.Name = "addUsersToSessionToolStripMenuItem";
            this.addUsersToSessionToolStripMenuItem.Size = new System.Drawing.Size(215, 22);
            this.addUsersToSessionToolStripMenuItem.Text = "Add Users to Session";
            this.addUsersToSessionToolStripMenuItem.Click += new System.EventHandler(this.updSessMIAction_Click);
            // 
            // emailSummaryToolStripMenuItem
            // 
            this.emailSummaryToolStripMenuItem.Enabled = false;
            this.emailSummaryToolStripMenuItem.Name = "emailSummaryToolStripMenuItem";
            this.emailSummaryToolStripMenuItem.Size = new System.Drawing.Size(215, 22);
            this.emailSummaryToolStripMenuItem.Text = "Email Session Summary";
            this.emailSummaryToolStripMenuItem.Click += new System.EventHandler(this.emailSummaryToolStripMenuItem_Click);
            // 
            // _deleteSessionToolStripMenuItem
            // 
            this._deleteSessionToolStripMenuItem.Enabled = false;
            this._deleteSessionToolStripMenuItem.Name = "_deleteSessionToolStripMenuItem";
            this._deleteSessionToolStripMenuItem.Size = new System.Drawing.Size(215, 22);
            this._deleteSessionToolStripMenuItem.Text = "Delete Session";
            this._deleteSessionToolStripMenuItem.Click += new System.EventHandler(this.deleteSessionToolStripMenuItem_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(212, 6);
            // 
            // refreshContactsMIAction
            // 
            this.refreshContactsMIAction.Name = "refreshContactsMIAction";
            this.refreshContactsMIAction.Size = new System.Drawing.Size(215, 22);
            this.refreshContactsMIAction.Text = "Refresh Contacts";
            this.refreshContactsMIAction.Click += new System.EventHandler(this.refreshContactsToolStripMenuItem_Click);
            // 
            // editProfileToolStripMenuItem
            // 
            this.editProfileToolStripMenuItem.Name = "editProfileToolStripMenuItem";
            this.editProfileToolStripMenuItem.Size = new System.Drawing.Size(215, 22);
            this.editProfileToolStripMenuItem.Text = "Edit Profile";
            this.editProfileToolStripMenuItem.Click += new System.EventHandler(this.profileMIView_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.aboutToolStripMenuItem,
            this.aboutSearchTogetherToolStripMenuItem,
            this.viewPrivacyStatmentToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.helpToolStripMenuItem.Text = "Help";
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new System.Drawing.Size(197, 22);
            this.aboutToolStripMenuItem.Text = "About";
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // aboutSearchTogetherToolStripMenuItem
            // 
            this.aboutSearchTogetherToolStripMenuItem.Name = "aboutSearchTogetherToolStripMenuItem";
            this.aboutSearchTogetherToolStripMenuItem.Size = new System.Drawing.Size(197, 22);
            this.aboutSearchTogetherToolStripMenuItem.Text = "Tutorial";
            this.aboutSearchTogetherToolStripMenuItem.Click += new System.EventHandler(this.helpToolStripMenuItem_Click);
            // 
            // viewPrivacyStatmentToolStripMenuItem
            // 
            this.viewPrivacyStatmentToolStripMenuItem.Name = "viewPrivacyStatmentToolStripMenuItem";
            this.viewPrivacyStatmentToolStripMenuItem.Size = new System.Drawing.Size(197, 22);
            this.viewPrivacyStatmentToolStripMenuItem.Text = "View Privacy Statement";
            this.viewPrivacyStatmentToolStripMenuItem.Click += new System.EventHandler(this.viewPrivacyStatmentToolStripMenuItem_Click);
            // 
            // gbUserPanel
            // 
            this.gbUserPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gbUserPanel.Controls.Add(this._searchActionCombo);
            this.gbUserPanel.Controls.Add(this.ddlExistingSessions);
            this.gbUserPanel.Controls.Add(this.lblNickName);
            this.gbUserPanel.Controls.Add(this.pbUserPhoto);
            this.gbUserPanel.Location = new System.Drawing.Point(0, 23);
            this.gbUserPanel.Name = "gbUserPanel";
            this.gbUserPanel.Size = new System.Drawing.Size(267, 111);
            this.gbUserPanel.TabIndex = 1;
            this.gbUserPanel.TabStop = false;
            // 
            // _searchActionCombo
            // 
            this._searchActionCombo.ActionToolTip = "Standard";
            this._searchActionCombo.AltText = null;
            this._searchActionCombo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._searchActionCombo.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(249)))), ((int)(((byte)(253)))));
            this._searchActionCombo.Enabled = false;
            this._searchActionCombo.Location = new System.Drawing.Point(11, 75);
            this._searchActionCombo.Name = "_searchActionCombo";
            this._searchActionCombo.SearchType = STClient.SearchType.Standard;
            this._searchActionCombo.SelectedSearchEngine = null;
            this._searchActionCombo.Size = new System.Drawing.Size(246, 22);
            this._searchActionCombo.TabIndex = 16;
            this._searchActionCombo.SelectedItemChanged += new System.EventHandler(this._searchActionCombo_SelectedItemChanged);
            this._searchActionCombo.ActionClick += new System.EventHandler(this.btnSearch_Click);
            // 
            // ddlExistingSessions
            // 
            this.ddlExistingSessions.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ddlExistingSessions.Enabled = false;
            this.ddlExistingSessions.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ddlExistingSessions.FormattingEnabled = true;
            this.ddlExistingSessions.Location = new System.Drawing.Point(65, 43);
            this.ddlExistingSessions.Name = "ddlExistingSessions";
            this.ddlExistingSessions.Size = new System.Drawing.Size(192, 21);
            this.ddlExistingSessions.TabIndex = 10;
            this.ddlExistingSessions.SelectedIndexChanged += new System.EventHandler(this.ddlExistingSessions_SelectedIndexChanged);
            // 
            // lblNickName
            // 
            this.lblNickName.AutoSize = true;
            this.lblNickName.Location = new System.Drawing.Point(65, 23);
            this.lblNickName.Name = "lblNickName";
            this.lblNickName.Size = new System.Drawing.Size(57, 13);
            this.lblNickName.TabIndex = 1;
            this.lblNickName.Text = "NickName";
            // 
            // pbUserPhoto
            // 
            this.pbUserPhoto.BackColor = System.Drawing.Color.White;
            this.pbUserPhoto.ErrorImage = ((System.Drawing.Image)(resources.GetObject("pbUserPhoto.ErrorImage")));
            this.pbUserPhoto.Image = ((System.Drawing.Image)(resources.GetObject("pbUserPhoto.Image")));
            this.pbUserPhoto.Location = new System.Drawing.Point(11, 19);
            this.pbUserPhoto.Name = "pbUserPhoto";
            this.pbUserPhoto.Padding = new System.Windows.Forms.Padding(2);
            this.pbUserPhoto.Size = new System.Drawing.Size(50, 50);
            this.pbUserPhoto.TabIndex = 0;
            this.pbUserPhoto.TabStop = false;
            // 
            // gbSTData
            // 
            this.gbSTData.Controls.Add(this._sessionPanel);
            this.gbSTData.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbSTData.Location = new System.Drawing.Point(0, 0);
            this.gbSTData.Name = "gbSTData";
            this.gbSTData.Size = new System.Drawing.Size(266, 581);
            this.gbSTData.TabIndex = 2;
            this.gbSTData.TabStop = false;
            // 
            // _sessionPanel
            // 
            this._sessionPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._sessionPanel.Controls.Add(this._tabSTWorkSpace);
            this._sessionPanel.Controls.Add(this.groupBox1);
            this._sessionPanel.Location = new System.Drawing.Point(0, 135);
            this._sessionPanel.Name = "_sessionPanel";
            this._sessionPanel.Size = new System.Drawing.Size(266, 446);
            this._sessionPanel.TabIndex = 16;
            this._sessionPanel.Visible = false;
            // 
            // _tabSTWorkSpace
            // 
            this._tabSTWorkSpace.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._tabSTWorkSpace.Controls.Add(this.tabPgUserContacts);
            this._tabSTWorkSpace.Controls.Add(this.tabPgSearchSum);
            this._tabSTWorkSpace.Location = new System.Drawing.Point(3, 3);
            this._tabSTWorkSpace.Name = "_tabSTWorkSpace";
            this._tabSTWorkSpace.SelectedIndex = 0;
            this._tabSTWorkSpace.Size = new System.Drawing.Size(263, 349);
            this._tabSTWorkSpace.TabIndex = 0;
            this._tabSTWorkSpace.TabStop = false;
            // 
            // tabPgUserContacts
            // 
            this.tabPgUserContacts.Controls.Add(this.flpSTContactData);
            this.tabPgUserContacts.Location = new System.Drawing.Point(4, 22);
            this.tabPgUserContacts.Margin = new System.Windows.Forms.Padding(0);
            this.tabPgUserContacts.Name = "tabPgUserContacts";
            this.tabPgUserContacts.Size = new System.Drawing.Size(255, 323);
            this.tabPgUserContacts.TabIndex = 5;
            this.tabPgUserContacts.Text = "Contacts";
            this.tabPgUserContacts.UseVisualStyleBackColor = true;
            // 
            // flpSTContactData
            // 
            this.flpSTContactData.AutoScroll = true;
            this.flpSTContactData.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flpSTContactData.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flpSTContactData.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flpSTContactData.Location = new System.Drawing.Point(0, 0);
            this.flpSTContactData.Margin = new System.Windows.Forms.Padding(0);
            this.flpSTContactData.Name = "flpSTContactData";
            this.flpSTContactData.Size = new System.Drawing.Size(255, 323);
            this.flpSTContactData.TabIndex = 0;
            this.flpSTContactData.WrapContents = false;
            this.flpSTContactData.Resize += new System.EventHandler(this.flpSTContactData_Resize);
            // 
            // tabPgSearchSum
            // 
            this.tabPgSearchSum.Controls.Add(this._summaryList);
            this.tabPgSearchSum.Location = new System.Drawing.Point(4, 22);
            this.tabPgSearchSum.Name = "tabPgSearchSum";
            this.tabPgSearchSum.Size = new System.Drawing.Size(255, 323);
            this.tabPgSearchSum.TabIndex = 3;
            this.tabPgSearchSum.Text = "Summary";
            this.tabPgSearchSum.UseVisualStyleBackColor = true;
            // 
            // _summaryList
            // 
            this._summaryList.AutoScroll = true;
            this._summaryList.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._summaryList.BackColor = System.Drawing.Color.WhiteSmoke;
            this._summaryList.Dock = System.Windows.Forms.DockStyle.Fill;
            this._summaryList.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this._summaryList.Location = new System.Drawing.Point(0, 0);
            this._summaryList.Name = "_summaryList";
            this._summaryList.Size = new System.Drawing.Size(255, 323);
            this._summaryList.TabIndex = 0;
            this._summaryList.WrapContents = false;
            this._summaryList.SelectedItemChanged += new System.EventHandler(this._summaryList_SelectedItemChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.btnThumbsDown);
            this.groupBox1.Controls.Add(this.btnThumbsUp);
            this.groupBox1.Controls.Add(this.btnComment);
            this.groupBox1.Controls.Add(this.tbCommentOnUrl);
            this.groupBox1.Location = new System.Drawing.Point(3, 358);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(260, 85);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Add Comment";
            // 
            // btnThumbsDown
            // 
            this.btnThumbsDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnThumbsDown.BackColor = System.Drawing.Color.Gainsboro;
            this.btnThumbsDown.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.btnThumbsDown.FlatAppearance.BorderColor = System.Drawing.Color.Gainsboro;
            this.btnThumbsDown.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Gainsboro;
            this.btnThumbsDown.FlatAppearance.MouseOverBackColor = System.Drawing.Color.WhiteSmoke;
            this.btnThumbsDown.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnThumbsDown.Location = new System.Drawing.Point(226, 25);
            this.btnThumbsDown.Name = "btnThumbsDown";
            this.btnThumbsDown.Size = new System.Drawing.Size(28, 24);
            this.btnThumbsDown.TabIndex = 19;
            this._toolTip.SetToolTip(this.btnThumbsDown, "Negative rating for url");
            this.btnThumbsDown.UseVisualStyleBackColor = false;
            this.btnThumbsDown.Click += new System.EventHandler(this.btnThumbsDown_Click);
            // 
            // btnThumbsUp
            // 
            this.btnThumbsUp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnThumbsUp.BackColor = System.Drawing.Color.Gainsboro;
            this.btnThumbsUp.FlatAppearance.BorderColor = System.Drawing.Color.Gainsboro;
            this.btnThumbsUp.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Gainsboro;
            this.btnThumbsUp.FlatAppearance.MouseOverBackColor = System.Drawing.Color.WhiteSmoke;
            this.btnThumbsUp.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnThumbsUp.Location = new System.Drawing.Point(190, 25);
            this.btnThumbsUp.Name = "btnThumbsUp";
            this.btnThumbsUp.Size = new System.Drawing.Size(28, 24);
            this.btnThumbsUp.TabIndex = 18;
            this._toolTip.SetToolTip(this.btnThumbsUp, "Positive rating for url");
            this.btnThumbsUp.UseVisualStyleBackColor = false;
            this.btnThumbsUp.Click += new System.EventHandler(this.btnThumbsUp_Click);
            // 
            // btnComment
            // 
            this.btnComment.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnComment.BackColor = System.Drawing.Color.Gainsboro;
            this.btnComment.FlatAppearance.BorderColor = System.Drawing.Color.Gainsboro;
            this.btnComment.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Gainsboro;
            this.btnComment.FlatAppearance.MouseOverBackColor = System.Drawing.Color.WhiteSmoke;
            this.btnComment.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnComment.Location = new System.Drawing.Point(190, 55);
            this.btnComment.Name = "btnComment";
            this.btnComment.Size = new System.Drawing.Size(28, 24);
            this.btnComment.TabIndex = 17;
            this._toolTip.SetToolTip(this.btnComment, "Add comment");
            this.btnComment.UseVisualStyleBackColor = false;
            this.btnComment.Click += new System.EventHandler(this.btnComment_Click);
            // 
            // tbCommentOnUrl
            // 
            this.tbCommentOnUrl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbCommentOnUrl.Location = new System.Drawing.Point(8, 25);
            this.tbCommentOnUrl.MaxLength = 4000;
            this.tbCommentOnUrl.Multiline = true;
            this.tbCommentOnUrl.Name = "tbCommentOnUrl";
            this.tbCommentOnUrl.Size = new System.Drawing.Size(176, 54);
            this.tbCommentOnUrl.TabIndex = 16;
            this._toolTip.SetToolTip(this.tbCommentOnUrl, "Comment on url");
            this.tbCommentOnUrl.KeyUp += new System.Windows.Forms.KeyEventHandler(this.tbCommentOnUrl_KeyUp);
            // 
            // _formUpdateTimer
            // 
            this._formUpdateTimer.Tick += new System.EventHandler(this._formUpdateTimer_Tick);
            // 
            // _toolTip
            // 
            this._toolTip.AutomaticDelay = 200;
            // 
            // STClientControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoSize = true;
            this.BackColor = System.Drawing.Color.Transparent;
            this.BackgroundImage = global::STClient.Properties.Resources.Left_Nav_background;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.gbUserPanel);
            this.Controls.Add(this.msMainMenu);
            this.Controls.Add(this.gbSTData);
            this.Name = "STClientControl";
            this.Size = new System.Drawing.Size(266, 581);
            this.Tag = "ST Vertical Bar";
            this.Title = "SearchTogether";
            this.VisibleChanged += new System.EventHandler(this.STClient_VisibleChanged);
            this.msMainMenu.ResumeLayout(false);
            this.msMainMenu.PerformLayout();
            this.gbUserPanel.ResumeLayout(false);
            this.gbUserPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbUserPhoto)).EndInit();
            this.gbSTData.ResumeLayout(false);
            this._sessionPanel.ResumeLayout(false);
            this._tabSTWorkSpace.ResumeLayout(false);
            this.tabPgUserContacts.ResumeLayout(false);
            this.tabPgSearchSum.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.MenuStrip msMainMenu;
		private System.Windows.Forms.ToolStripMenuItem connectToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem actionToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem signInOrOutMIConnect;
		private System.Windows.Forms.GroupBox gbUserPanel;
		private System.Windows.Forms.PictureBox pbUserPhoto;
		private System.Windows.Forms.Label lblNickName;
		private System.Windows.Forms.GroupBox gbSTData;
		private System.Windows.Forms.ToolStripMenuItem newSessMIAction;
		private System.Windows.Forms.ComboBox ddlExistingSessions;
		private System.Windows.Forms.Timer _formUpdateTimer;	
        private System.Windows.Forms.ToolStripMenuItem refreshContactsMIAction;		
        private System.Windows.Forms.ToolTip _toolTip;
		private System.Windows.Forms.ToolStripMenuItem emailSummaryToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem allowPeekFollowToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem addUsersToSessionToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
		private System.Windows.Forms.ToolStripMenuItem editProfileToolStripMenuItem;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button btnThumbsDown;
		private System.Windows.Forms.Button btnThumbsUp;
		private System.Windows.Forms.Button btnComment;
		private System.Windows.Forms.TextBox tbCommentOnUrl;
		private System.Windows.Forms.Panel _sessionPanel;
		private SearchCombo _searchActionCombo;
		private System.Windows.Forms.TabControl _tabSTWorkSpace;
		private System.Windows.Forms.TabPage tabPgSearchSum;
		private STList _summaryList;
		private System.Windows.Forms.TabPage tabPgUserContacts;
		private System.Windows.Forms.FlowLayoutPanel flpSTContactData;
		private System.Windows.Forms.ToolStripMenuItem _deleteSessionToolStripMenuItem;

        private System.Windows.Forms.ToolStripMenuItem aboutSearchTogetherToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem viewPrivacyStatmentToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;

	}
}
