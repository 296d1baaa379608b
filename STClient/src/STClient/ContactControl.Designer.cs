namespace STClient
{
	partial class ContactControl
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Windows.Forms.ListViewItem listViewItem1 = new System.Windows.Forms.ListViewItem("Normal Search", 0);
			System.Windows.Forms.ListViewItem listViewItem2 = new System.Windows.Forms.ListViewItem("Split Search", 1);
			System.Windows.Forms.ListViewItem listViewItem3 = new System.Windows.Forms.ListViewItem("Multi-Engine Search", 2);
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ContactControl));
			this._pictureBox = new System.Windows.Forms.PictureBox();
			this._peekButton = new System.Windows.Forms.Button();
			this._followButton = new System.Windows.Forms.Button();
			this._nameLabel = new System.Windows.Forms.Label();
			this._queriesListView = new System.Windows.Forms.ListView();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this._headerPanel = new System.Windows.Forms.Panel();
			this._toolTip = new System.Windows.Forms.ToolTip(this.components);
			((System.ComponentModel.ISupportInitialize)(this._pictureBox)).BeginInit();
			this._headerPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// _pictureBox
			// 
			this._pictureBox.Image = global::STClient.Properties.Resources.STDefault;
			this._pictureBox.Location = new System.Drawing.Point(3, 2);
			this._pictureBox.Name = "_pictureBox";
			this._pictureBox.Size = new System.Drawing.Size(32, 32);
			this._pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this._pictureBox.TabIndex = 0;
			this._pictureBox.TabStop = false;
			// 
			// _peekButton
			// 
			this._peekButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this._peekButton.FlatAppearance.BorderColor = System.Drawing.SystemColors.ControlDarkDark;
			this._peekButton.FlatAppearance.BorderSize = 0;
			this._peekButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this._peekButton.Font = new System.Drawing.Font("Tahoma", 4F);
			this._peekButton.Location = new System.Drawing.Point(143, 2);
			this._peekButton.Name = "_peekButton";
			this._peekButton.Size = new System.Drawing.Size(32, 32);
			this._peekButton.TabIndex = 1;
			this._toolTip.SetToolTip(this._peekButton, "Peek");
			this._peekButton.UseVisualStyleBackColor = false;
			this._peekButton.Click += new System.EventHandler(this._peekButton_Click);
			// 
			// _followButton
			// 
			this._followButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this._followButton.FlatAppearance.BorderColor = System.Drawing.SystemColors.ControlDarkDark;
			this._followButton.FlatAppearance.BorderSize = 0;
			this._followButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this._followButton.Font = new System.Drawing.Font("Tahoma", 4F);
			this._followButton.Location = new System.Drawing.Point(175, 2);
			this._followButton.Name = "_followButton";
			this._followButton.Size = new System.Drawing.Size(32, 32);
			this._followButton.TabIndex = 2;
			this._toolTip.SetToolTip(this._followButton, "Follow");
			this._followButton.UseVisualStyleBackColor = false;
			this._followButton.Click += new System.EventHandler(this._followButton_Click);
			// 
			// _nameLabel
			// 
			this._nameLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this._nameLabel.AutoEllipsis = true;
			this._nameLabel.Location = new System.Drawing.Point(41, 11);
			this._nameLabel.Name = "_nameLabel";
			this._nameLabel.Size = new System.Drawing.Size(106, 13);
			this._nameLabel.TabIndex = 3;
			this._nameLabel.Text = "label1";
			// 
			// _queriesListView
			// 
			this._queriesListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this._queriesListView.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this._queriesListView.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
			listViewItem1,
			listViewItem2,
			listViewItem3});
			this._queriesListView.Location = new System.Drawing.Point(0, 37);
			this._queriesListView.MultiSelect = false;
			this._queriesListView.Name = "_queriesListView";
			this._queriesListView.Size = new System.Drawing.Size(210, 104);
			this._queriesListView.SmallImageList = this.imageList1;
			this._queriesListView.TabIndex = 4;
			this._queriesListView.UseCompatibleStateImageBehavior = false;
			this._queriesListView.View = System.Windows.Forms.View.List;
			this._queriesListView.ItemActivate += new System.EventHandler(this._queriesListView_ItemActivate);
			// 
			// imageList1
			// 
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList1.Images.SetKeyName(0, "Magnifier-Focused.bmp");
			this.imageList1.Images.SetKeyName(1, "Split-Focused.bmp");
			this.imageList1.Images.SetKeyName(2, "Multi-Focused.bmp");
			// 
			// _headerPanel
			// 
			this._headerPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this._headerPanel.BackColor = System.Drawing.Color.YellowGreen;
			this._headerPanel.Controls.Add(this._peekButton);
			this._headerPanel.Controls.Add(this._followButton);
			this._headerPanel.Controls.Add(this._nameLabel);
			this._headerPanel.Controls.Add(this._pictureBox);
			this._headerPanel.Location = new System.Drawing.Point(0, 0);
			this._headerPanel.Name = "_headerPanel";
			this._headerPanel.Size = new System.Drawing.Size(210, 36);
			this._headerPanel.TabIndex = 5;
			// 
			// _toolTip
			// 
			this._toolTip.ShowAlways = true;
			// 
			// ContactControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this._headerPanel);
			this.Controls.Add(this._queriesListView);
			this.Margin = new System.Windows.Forms.Padding(0);
			this.Name = "ContactControl";
			this.Size = new System.Drawing.Size(210, 141);
			((System.ComponentModel.ISupportInitialize)(this._pictureBox)).EndInit();
			this._headerPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		private System.Windows.Forms.PictureBox _pictureBox;
		private System.Windows.Forms.Button _peekButton;
		private System.Windows.Forms.Button _followButton;
		private System.Windows.Forms.Label _nameLabel;
		private System.Windows.Forms.ListView _queriesListView;
		private System.Windows.Forms.Panel _headerPanel;
		private System.Windows.Forms.ToolTip _toolTip;
		private System.Windows.Forms.ImageList imageList1;
	}
}
