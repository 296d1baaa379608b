namespace Wlid
{
    partial class LoginDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this._closeButton = new System.Windows.Forms.Button();
            this._minimizeButton = new System.Windows.Forms.Button();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.label3 = new System.Windows.Forms.Label();
            this._usernameComboBox = new System.Windows.Forms.ComboBox();
            this._passwordMaskedTextBox = new System.Windows.Forms.MaskedTextBox();
            this._signInButton = new System.Windows.Forms.Button();
            this._privacyLinkLabel = new System.Windows.Forms.LinkLabel();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = STUtils.Properties.Resources.DefaultUserTile;
            this.pictureBox1.Location = new System.Drawing.Point(172, 132);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(96, 96);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox1.TabIndex = 3;
            this.pictureBox1.TabStop = false;
            // 
            // _closeButton
            // 
            this._closeButton.BackColor = System.Drawing.Color.Transparent;
            this._closeButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this._closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._closeButton.FlatAppearance.BorderColor = System.Drawing.Color.Black;
            this._closeButton.FlatAppearance.BorderSize = 0;
            this._closeButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this._closeButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this._closeButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this._closeButton.ForeColor = System.Drawing.SystemColors.ButtonHighlight;
            this._closeButton.Location = new System.Drawing.Point(408, 4);
            this._closeButton.Name = "_closeButton";
            this._closeButton.Size = new System.Drawing.Size(20, 20);
            this._closeButton.TabIndex = 4;
            this._closeButton.Text = "x";
            this._closeButton.UseVisualStyleBackColor = false;
            this._closeButton.Click += new System.EventHandler(this._closeButton_Click);
            // 
            // _minimizeButton
            // 
            this._minimizeButton.BackColor = System.Drawing.Color.Transparent;
            this._minimizeButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this._minimizeButton.FlatAppearance.BorderColor = System.Drawing.Color.Black;
            this._minimizeButton.FlatAppearance.BorderSize = 0;
            this._minimizeButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this._minimizeButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this._minimizeButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this._minimizeButton.ForeColor = System.Drawing.SystemColors.ButtonHighlight;
            this._minimizeButton.Location = new System.Drawing.Point(382, 4);
            this._minimizeButton.Name = "_minimizeButton";
            this._minimizeButton.Size = new System.Drawing.Size(20, 20);
            this._minimizeButton.TabIndex = 5;
            this._minimizeButton.Text = "-";
            this._minimizeButton.UseVisualStyleBackColor = false;
            this._minimizeButton.Click += new System.EventHandler(this._minimizeButton_Click);
            // 
            // pictureBox2
            // 
            this.pictureBox2.Image = STUtils.Properties.Resources.liveid;
            this.pictureBox2.Location = new System.Drawing.Point(50, 267);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(16, 16);
            this.pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox2.TabIndex = 8;
            this.pictureBox2.TabStop = false;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.BackColor = System.Drawing.Color.Transparent;
            this.label3.Location = new System.Drawing.Point(83, 267);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(88, 13);
            this.label3.TabIndex = 9;
            this.label3.Text = "Windows Live ID";
            // 
            // _usernameComboBox
            // 
            this._usernameComboBox.FormattingEnabled = true;
            this._usernameComboBox.Location = new System.Drawing.Point(177, 264);
            this._usernameComboBox.MaxLength = 128;
            this._usernameComboBox.Name = "_usernameComboBox";
            this._usernameComboBox.Size = new System.Drawing.Size(181, 21);
            this._usernameComboBox.TabIndex = 1;
            this._usernameComboBox.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this._usernameComboBox_PreviewKeyDown);
            // 
            // _passwordMaskedTextBox
            // 
            this._passwordMaskedTextBox.Location = new System.Drawing.Point(177, 301);
            this._passwordMaskedTextBox.Name = "_passwordMaskedTextBox";
            this._passwordMaskedTextBox.Size = new System.Drawing.Size(181, 20);
            this._passwordMaskedTextBox.TabIndex = 2;
            this._passwordMaskedTextBox.UseSystemPasswordChar = true;
            this._passwordMaskedTextBox.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this._passwordMaskedTextBox_PreviewKeyDown);
            // 
            // _signInButton
            // 
            this._signInButton.BackColor = System.Drawing.SystemColors.ButtonFace;
            this._signInButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this._signInButton.Location = new System.Drawing.Point(183, 343);
            this._signInButton.Name = "_signInButton";
            this._signInButton.Size = new System.Drawing.Size(75, 23);
            this._signInButton.TabIndex = 3;
            this._signInButton.Text = "Sign In";
            this._signInButton.UseVisualStyleBackColor = false;
            this._signInButton.Click += new System.EventHandler(this._signInButton_Click);
            // 
            // _privacyLinkLabel
            // 
            this._privacyLinkLabel.AutoSize = true;
            this._privacyLinkLabel.BackColor = System.Drawing.Color.Transparent;
            this._privacyLinkLabel.Location = new System.Drawing.Point(174, 380);
            this._privacyLinkLabel.Name = "_privacyLinkLabel";
            this._privacyLinkLabel.Size = new System.Drawing.Size(93, 13);
            this._privacyLinkLabel.TabIndex = 10;
            this._privacyLinkLabel.TabStop = true;
            this._privacyLinkLabel.Text = "Privacy Statement";
            this._privacyLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this._privacyLinkLabel_LinkClicked);
            // 
            // LoginDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = STUtils.Properties.Resources.SearchTogether_Sign_In;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.BackColor = System.Drawing.Color.Black;
            this.ClientSize = new System.Drawing.Size(440, 411);
            this.Controls.Add(this._privacyLinkLabel);
            this.Controls.Add(this._signInButton);
            this.Controls.Add(this._passwordMaskedTextBox);
            this.Controls.Add(this._usernameComboBox);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.pictureBox2);
            this.Controls.Add(this._minimizeButton);
            this.Controls.Add(this._closeButton);
            this.Controls.Add(this.pictureBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LoginDialog";
            this.Text = "SearchTogether - Login";
            this.TopMost = true;

            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.LoginDialog_MouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.LoginDialog_MouseMove);

            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Button _closeButton;
        private System.Windows.Forms.Button _minimizeButton;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox _usernameComboBox;
        private System.Windows.Forms.MaskedTextBox _passwordMaskedTextBox;
        private System.Windows.Forms.Button _signInButton;
        private System.Windows.Forms.LinkLabel _privacyLinkLabel;
    }
}
