/*
 * Shows one user as a top-down stack: a row holding the 32x32 thumbnail, the display name and an
 * optional action image, with a free text line below it. Setting User copies its name and
 * thumbnail through _Update. OnPaint runs _Update again, so changes to that IUserInfo appear at
 * the next repaint.
 */
using STUtils;
using System.Windows.Forms;
using System.Drawing;

namespace STClient
{
	public class STUserItem : System.Windows.Forms.FlowLayoutPanel
	{

		// label and image for the user
		private FlowLayoutPanel _leftFlowPanel = new FlowLayoutPanel();
		private Label _displayNameLabel = new Label();

		// run of images
		private FlowLayoutPanel _imagesFlowPanel = new FlowLayoutPanel();
		private PictureBox _userPictureBox = new PictureBox();
		private PictureBox _actionPictureBox = new PictureBox();

		// extra information
		private FlowLayoutPanel _rightFlowPanel = new FlowLayoutPanel();
		private Label _textLabel = new Label();

		// font styles
		private static readonly Font c_textFont = new Font("Arial", 10, FontStyle.Regular);
		private static readonly Font c_displayNameFont = new Font("Arial", 10, FontStyle.Regular);

		private IUserInfo _userInfo = null;

		public IUserInfo User 
		{
			get
			{
				return this._userInfo;
			}

			set
			{
				this._userInfo = value;

				_Update();
			}
		}

		/// <summary>
		/// A null user clears the name and picture. Otherwise both are copied from the current
		/// IUserInfo, and the thumbnail is compared by reference so that repeated paints don't
		/// reassign an unchanged image.
		/// </summary>
		private void _Update() 
		{
			if (this._userInfo == null)
			{
				this._displayNameLabel.Text = null;
				this._userPictureBox.Image = null;
			} 
			else 
			{
				// only refresh the thumbnail if we have changed it.
				if (this._userPictureBox.Image != _userInfo.Thumbnail)
					this._userPictureBox.Image = _userInfo.Thumbnail;

				this._displayNameLabel.Text = this._userInfo.DisplayName;
			}
		}

		public override string Text 
		{
			get 
			{
				return this._textLabel.Text;
			}
			set 
			{
				// Keeps the control's own Text and the lower label in step. The getter reads only
				// the label.
				base.Text = this._textLabel.Text = value;
			}
		}

		public string DisplayName 
		{
			get 
			{
				return this._displayNameLabel.Text;
			}
		}

		public Image UserImage 
		{
			get 
			{
				return this._userPictureBox.Image;
			}
		}

		public Image ActionImage 
		{
			get 
			{
				return this._actionPictureBox.Image;
			}
			set 
			{
				this._actionPictureBox.Image = value;
			}
		}

		public STUserItem()
		{
			InitializeComponent();
		}

		private void InitializeComponent() 
		{
			SuspendLayout();

			// the main flowlayout panel
			AutoSize = true;
			// Not wrapped: Mono sizes a wrapping panel to the height its parent has at first, which
			// moves the text beside the name instead of below it.
			WrapContents = false;
			FlowDirection = FlowDirection.TopDown;

			_leftFlowPanel.Margin = new Padding(0, 0, 0, 0);
			_leftFlowPanel.AutoSize = true;
			_leftFlowPanel.FlowDirection = FlowDirection.LeftToRight;
			_leftFlowPanel.WrapContents = false;
			this.Controls.Add(_leftFlowPanel);

			this._userPictureBox.Margin = new Padding(0, 0, 0, 0);
			this._userPictureBox.Size = new System.Drawing.Size(32, 32);
			this._leftFlowPanel.Controls.Add(this._userPictureBox);

			this._displayNameLabel.Margin = new Padding(0, 0, 0, 0);
			this._displayNameLabel.Font = c_displayNameFont;
			this._displayNameLabel.TextAlign = ContentAlignment.MiddleCenter;
			this._displayNameLabel.AutoSize = true;
			this._leftFlowPanel.Controls.Add(this._displayNameLabel);

			this._actionPictureBox.Margin = new Padding(0, 0, 0, 0);
			this._actionPictureBox.Size = new System.Drawing.Size(32, 32);
			this._actionPictureBox.Dock = DockStyle.Right;
			this._actionPictureBox.SizeMode = PictureBoxSizeMode.Zoom;
			this._leftFlowPanel.Controls.Add(this._actionPictureBox);

			// no images in the image area by default

			this._textLabel.Margin = new Padding(0, 0, 0, 0);
			this._textLabel.Font = c_textFont;
			this._textLabel.AutoSize = true;
			this.Controls.Add(this._textLabel);

			ResumeLayout(false);
		}

		protected override void OnPaint(PaintEventArgs e) 
		{
			_Update();
			base.OnPaint(e);
		}

	}
}
