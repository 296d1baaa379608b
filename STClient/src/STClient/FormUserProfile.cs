/*
 * Shows and edits the signed-in user's profile held in Globals.g_oSTLogin.STUserInfo. The
 * constructor fills the controls from that record, or shows the standard contact picture for a
 * user who is not yet registered. Changes to the nickname, search engine or contact checkbox mark
 * the form dirty and enable Apply. Apply and OK both call SaveProfile, which updates an existing
 * user or adds a new one through Globals.g_oSTService, and copies the values into the local record
 * only when the service call succeeds. The _isDirty flag is shared by these paths: OK closes the
 * form only when the flag has been cleared after saving.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using STUtils.Properties;

namespace STClient
{
	/// <summary>
	/// Summary description for FormUserProfile.
	/// </summary>
	public class FormUserProfile : Form
	{
		#region member vars
		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.Label lblPrimaryEmail;
		private System.Windows.Forms.TextBox tbPrimaryEmail;
		private System.Windows.Forms.Label lblPicture;
		private System.Windows.Forms.PictureBox pbUserPhoto;
		private System.Windows.Forms.Label lblNickname;
		private System.Windows.Forms.TextBox tbNickName;
		private System.Windows.Forms.Label lblSrchEngine;
		private System.Windows.Forms.ComboBox ddlSearchEngines;
		private System.Windows.Forms.Button btnBrowseImages;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private System.Windows.Forms.Button btnSave;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button applyButton;
		private CheckBox _allowContactCheckBox;
		private bool _isDirty;
		#endregion
		#region dispose
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblPrimaryEmail = new System.Windows.Forms.Label();
			this.tbPrimaryEmail = new System.Windows.Forms.TextBox();
			this.lblPicture = new System.Windows.Forms.Label();
			this.pbUserPhoto = new System.Windows.Forms.PictureBox();
			this.lblNickname = new System.Windows.Forms.Label();
			this.tbNickName = new System.Windows.Forms.TextBox();
			this.lblSrchEngine = new System.Windows.Forms.Label();
			this.ddlSearchEngines = new System.Windows.Forms.ComboBox();
			this.btnBrowseImages = new System.Windows.Forms.Button();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.btnSave = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this._allowContactCheckBox = new System.Windows.Forms.CheckBox();
			this.applyButton = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.pbUserPhoto)).BeginInit();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblPrimaryEmail
			// 
			this.lblPrimaryEmail.AutoSize = true;
			this.lblPrimaryEmail.Location = new System.Drawing.Point(98, 30);
			this.lblPrimaryEmail.Name = "lblPrimaryEmail";
			this.lblPrimaryEmail.Size = new System.Drawing.Size(35, 13);
			this.lblPrimaryEmail.TabIndex = 0;
			this.lblPrimaryEmail.Text = "Email:";
			// 
			// tbPrimaryEmail
			// 
			this.tbPrimaryEmail.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.tbPrimaryEmail.Location = new System.Drawing.Point(138, 27);
			this.tbPrimaryEmail.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
			this.tbPrimaryEmail.MaxLength = 300;
			this.tbPrimaryEmail.Name = "tbPrimaryEmail";
			this.tbPrimaryEmail.Size = new System.Drawing.Size(170, 21);
			this.tbPrimaryEmail.TabIndex = 1;
			// 
			// lblPicture
			// 
			this.lblPicture.AutoSize = true;
			this.lblPicture.Location = new System.Drawing.Point(53, 166);
			this.lblPicture.Name = "lblPicture";
			this.lblPicture.Size = new System.Drawing.Size(80, 13);
			this.lblPicture.TabIndex = 4;
			this.lblPicture.Text = "Display Picture:";
			// 
			// pbUserPhoto
			// 
			this.pbUserPhoto.Location = new System.Drawing.Point(138, 141);
			this.pbUserPhoto.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
			this.pbUserPhoto.Name = "pbUserPhoto";
			this.pbUserPhoto.Size = new System.Drawing.Size(67, 67);
			this.pbUserPhoto.TabIndex = 5;
			this.pbUserPhoto.TabStop = false;
			// 
			// lblNickname
			// 
			this.lblNickname.AutoSize = true;
			this.lblNickname.Location = new System.Drawing.Point(58, 67);
			this.lblNickname.Name = "lblNickname";
			this.lblNickname.Size = new System.Drawing.Size(75, 13);
			this.lblNickname.TabIndex = 7;
			this.lblNickname.Text = "Display Name:";
			// 
			// tbNickName
			// 
			this.tbNickName.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.tbNickName.Location = new System.Drawing.Point(138, 64);
			this.tbNickName.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
			this.tbNickName.MaxLength = 32;
			this.tbNickName.Name = "tbNickName";
			this.tbNickName.Size = new System.Drawing.Size(170, 21);
			this.tbNickName.TabIndex = 1;
			// 
			// lblSrchEngine
			// 
			this.lblSrchEngine.AutoSize = true;
			this.lblSrchEngine.Location = new System.Drawing.Point(16, 103);
			this.lblSrchEngine.Name = "lblSrchEngine";
			this.lblSrchEngine.Size = new System.Drawing.Size(117, 13);
			this.lblSrchEngine.TabIndex = 9;
			this.lblSrchEngine.Text = "Default Search Engine:";
			// 
			// ddlSearchEngines
			// 
			this.ddlSearchEngines.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ddlSearchEngines.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.ddlSearchEngines.FormattingEnabled = true;
			this.ddlSearchEngines.Location = new System.Drawing.Point(138, 100);
			this.ddlSearchEngines.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
			this.ddlSearchEngines.Name = "ddlSearchEngines";
			this.ddlSearchEngines.Size = new System.Drawing.Size(170, 21);
			this.ddlSearchEngines.TabIndex = 2;
			// 
			// btnBrowseImages
			// 
			this.btnBrowseImages.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnBrowseImages.Location = new System.Drawing.Point(226, 161);
			this.btnBrowseImages.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
			this.btnBrowseImages.Name = "btnBrowseImages";
			this.btnBrowseImages.Size = new System.Drawing.Size(82, 23);
			this.btnBrowseImages.TabIndex = 3;
			this.btnBrowseImages.Text = "Browse ...";
			this.btnBrowseImages.UseVisualStyleBackColor = false;
			this.btnBrowseImages.Click += new System.EventHandler(this.btnBrowseImages_Click);
			// 
			// openFileDialog1
			// 
			this.openFileDialog1.FileName = "openFileDialog1";
			this.openFileDialog1.Title = "\"Upload Photo\"";
			// 
			// btnSave
			// 
			this.btnSave.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.btnSave.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnSave.Location = new System.Drawing.Point(108, 292);
			this.btnSave.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
			this.btnSave.Name = "btnSave";
			this.btnSave.Size = new System.Drawing.Size(74, 23);
			this.btnSave.TabIndex = 5;
			this.btnSave.Text = "OK";
			this.btnSave.UseVisualStyleBackColor = false;
			this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCancel.Location = new System.Drawing.Point(264, 292);
			this.btnCancel.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(74, 23);
			this.btnCancel.TabIndex = 6;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = false;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox1.Controls.Add(this._allowContactCheckBox);
			this.groupBox1.Controls.Add(this.lblPrimaryEmail);
			this.groupBox1.Controls.Add(this.tbPrimaryEmail);
			this.groupBox1.Controls.Add(this.lblPicture);
			this.groupBox1.Controls.Add(this.pbUserPhoto);
			this.groupBox1.Controls.Add(this.btnBrowseImages);
			this.groupBox1.Controls.Add(this.lblNickname);
			this.groupBox1.Controls.Add(this.tbNickName);
			this.groupBox1.Controls.Add(this.ddlSearchEngines);
			this.groupBox1.Controls.Add(this.lblSrchEngine);
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox1.Location = new System.Drawing.Point(4, -1);
			this.groupBox1.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Padding = new System.Windows.Forms.Padding(2, 3, 2, 3);
			this.groupBox1.Size = new System.Drawing.Size(339, 287);
			this.groupBox1.TabIndex = 20;
			this.groupBox1.TabStop = false;
			// 
			// _allowContactCheckBox
			// 
			this._allowContactCheckBox.Location = new System.Drawing.Point(30, 218);
			this._allowContactCheckBox.Name = "_allowContactCheckBox";
			this._allowContactCheckBox.Size = new System.Drawing.Size(300, 51);
			this._allowContactCheckBox.TabIndex = 10;
			this._allowContactCheckBox.Text = "Check this box to allow the publisher to contact you with invitations to give feedback" +
				" about SearchTogether.";
			this._allowContactCheckBox.UseVisualStyleBackColor = true;
			// 
			// applyButton
			// 
			this.applyButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.applyButton.Enabled = false;
			this.applyButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.applyButton.Location = new System.Drawing.Point(186, 292);
			this.applyButton.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
			this.applyButton.Name = "applyButton";
			this.applyButton.Size = new System.Drawing.Size(74, 23);
			this.applyButton.TabIndex = 4;
			this.applyButton.Text = "Apply";
			this.applyButton.UseVisualStyleBackColor = false;
			this.applyButton.Click += new System.EventHandler(this.applyButton_Click);
			// 
			// FormUserProfile
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(346, 321);
			this.Controls.Add(this.applyButton);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnSave);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormUserProfile";
			this.ShowIcon = false;
			this.Text = "SearchTogether User Profile";
			this.TopMost = true;
			((System.ComponentModel.ISupportInitialize)(this.pbUserPhoto)).EndInit();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		#region Instance Constructor
		public FormUserProfile()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
 
			// The email box is display-only, but SaveProfile still sends its trimmed text, so the
			// saved email is always the one loaded here.
			tbPrimaryEmail.Enabled = false;

			ddlSearchEngines.BeginUpdate();
			ddlSearchEngines.DisplayMember = "Name";
			// No ValueMember is set, so SelectedValue later returns the bound SearchEngineInfo
			// item itself, which SaveProfile relies on when it casts it.
			ddlSearchEngines.DataSource = Globals.g_rgSearchEngines;
			ddlSearchEngines.EndUpdate();

			Icon = Resources.ApplicationIcon;
			pbUserPhoto.SizeMode = PictureBoxSizeMode.StretchImage;
			tbPrimaryEmail.Text = Globals.g_oSTLogin.STUserInfo.EmailAddress;
			//是否已经在注册过
			if (User.IsValid(Globals.g_oSTLogin.STUserInfo))
			{
				bool isBlank = string.IsNullOrEmpty(Globals.g_oSTLogin.STUserInfo.NickName);
				string nickname = isBlank ? 
									Globals.g_oSTLogin.STUserInfo.EmailAddress :
									Globals.g_oSTLogin.STUserInfo.NickName;
				tbNickName.Text = nickname;
				pbUserPhoto.Image = Globals.g_oSTLogin.STUserInfo.Image;
				_allowContactCheckBox.Checked = Globals.g_oSTLogin.STUserInfo.AllowContact;

				if (Globals.g_oSTLogin.STUserInfo.DefaultSearchEngine != null)
				{
					// SelectedItem is matched against the bound list, so the selection only
					// changes if this object is found there.
					ddlSearchEngines.SelectedItem = Globals.g_oSTLogin.STUserInfo.DefaultSearchEngine;
				}

				// force a save if the nickname was blank
				if (isBlank)
				{
					// Enabling Apply here means pressing OK stores the email-based nickname on the
					// server instead of leaving it blank.
					this.SetDirty(true);
				}
			}
			else
			{
				// An unregistered user (null, or Id of 0 or less) starts with the standard
				// picture, and that picture is uploaded if the user saves without browsing for
				// another.
				pbUserPhoto.Image = User.StandardContactImage;
			}

			// The handlers are attached only after the initial values are set, so the binding and
			// preselection above do not raise _Dirtied.
			this.tbNickName.TextChanged += new EventHandler(this._Dirtied);		
			this.ddlSearchEngines.SelectedIndexChanged += new EventHandler(this._Dirtied);
			this._allowContactCheckBox.CheckedChanged += new EventHandler(this._Dirtied);
		}
		#endregion

		#region private
		/// <summary>
		/// Keeps the flag and the Apply button's enabled state in step; the button is enabled
		/// exactly while the form is dirty.
		/// </summary>
		public void SetDirty(bool isDirty)
		{
			this._isDirty = isDirty;
			this.applyButton.Enabled = isDirty;
		}

		/// <summary>
		/// 保存改动后的个性化信息（Add or Modify）
		/// </summary>
		private void SaveProfile()
		{
			// When nothing changed, no service call is made and the method only clears the dirty
			// state.
			if (this._isDirty)
			{
				this.tbPrimaryEmail.Text = this.tbPrimaryEmail.Text.Trim();
				this.tbNickName.Text = this.tbNickName.Text.Trim();
				// The check runs after trimming, so a nickname of "   " becomes "" and then takes
				// the email text.
				if (string.IsNullOrEmpty(this.tbNickName.Text))
				{
					this.tbNickName.Text = this.tbPrimaryEmail.Text;
				}

				// Find SearchEngineId 
				SearchEngineInfo oEngineInfo = (SearchEngineInfo) ddlSearchEngines.SelectedValue;

				// Update or add the new info
				if (User.IsValid(Globals.g_oSTLogin.STUserInfo))
				{
					// The local record is changed only when the service reports success; on
					// failure the form says so and keeps its edits.
					bool bSuccess = Globals.g_oSTService.ST_UpdateUser(
						Globals.g_oSTLogin.STUserInfo.Id,
						this.tbPrimaryEmail.Text, 
						this.tbNickName.Text,
						true,
						Globals.GetImageBytes(pbUserPhoto.Image),
						oEngineInfo.EngineId,
						_allowContactCheckBox.Checked);

					if (bSuccess)
					{	
						// Update local profile.
						Globals.g_oSTLogin.STUserInfo.UpdateUserInfo(
							Globals.g_oSTLogin.STUserInfo.Id,
							this.tbPrimaryEmail.Text, 
							this.tbNickName.Text, 
							pbUserPhoto.Image, 
							oEngineInfo,
							_allowContactCheckBox.Checked);
					}
					else
					{
						MessageBox.Show("Unable to update profile.", Globals.kAppName);
						return;
					}
				}
				else
				{
					// A positive return value is the new user id; 0 or less is treated as failure.
					int nUserId = Globals.g_oSTService.ST_AddUser(
						this.tbPrimaryEmail.Text, 
						this.tbNickName.Text,  
						true,
						Globals.GetImageBytes(pbUserPhoto.Image),
						oEngineInfo.EngineId,
						_allowContactCheckBox.Checked);

					if (nUserId > 0)
					{						
						// Add new profile
						Globals.g_oSTLogin.STUserInfo.UpdateUserInfo(
							nUserId,
							this.tbPrimaryEmail.Text, 
							this.tbNickName.Text, 
							pbUserPhoto.Image, 
							oEngineInfo,
							_allowContactCheckBox.Checked);
					}
					else
					{
						MessageBox.Show("Unable add profile, contacts admin.", "SearchTogether");
						return;
					}
				}

				// Copies the engine just stored in the local record, so it applies only after a
				// successful update or add.
				Globals.SearchEngine = Globals.g_oSTLogin.STUserInfo.DefaultSearchEngine;
			}

			// A failed save returns above and stays dirty, so a later Apply or OK tries it again.
			this.SetDirty(false);
		}

		private void btnBrowseImages_Click(object sender, System.EventArgs e)
		{
			if(openFileDialog1.ShowDialog() == DialogResult.OK)
			{
				bool bInvalidImageFile = true;
				Stream s;
				if((s = openFileDialog1.OpenFile()) != null)
				{					
					long lFileLen = s.Length;
					// Zero-length files and streams that report a length of -1 fall through to the
					// "Unable to read image" message.
					if (lFileLen != -1 && lFileLen > 0)
					{
						try
						{
							Image origImage = Image.FromStream(s);
							// The stored picture is scaled to the picture box size (67x67), and
							// that scaled image is what gets uploaded. The full-size image is
							// disposed once it has been copied.
							Image thumbnailImage = origImage.GetThumbnailImage(pbUserPhoto.Width, pbUserPhoto.Height, null, IntPtr.Zero);
							origImage.Dispose();
							pbUserPhoto.Image = thumbnailImage;
							_isDirty = true;						
							bInvalidImageFile = false;
						}
						catch
						{
						}
					}
					s.Close();

					if (bInvalidImageFile)
					{
						MessageBox.Show("Unable to read image.", "SearchTogether",
										MessageBoxButtons.OK,
										MessageBoxIcon.Error);
					}				
				}
			}
		}

		/// <summary>
		/// OK saves (if dirty) and closes, unless the save failed.
		/// </summary>
		private void btnSave_Click(object sender, System.EventArgs e)
		{
			SaveProfile();
			// SaveProfile returns early on a failed service call and leaves _isDirty true, so the
			// form stays open with the user's edits.
			if (!_isDirty)
				this.Close();
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void _Dirtied(object sender, System.EventArgs e)
		{
			this.SetDirty(true);
		}
		private void applyButton_Click(object sender, System.EventArgs e)
		{
			// Saves without closing; after a successful save the Apply button is disabled again.
			SaveProfile();
		}
		#endregion
	}
}
