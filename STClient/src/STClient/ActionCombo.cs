/*
 * Builds a search-style input strip: a borderless text box, an action image button and a dropdown
 * image button on one light-blue background. When the box is not focused and Text is empty it
 * shows AltText as a gray italic hint; otherwise it shows Text in black. The images and background
 * follow the mouse position and the focus, and they are recomputed on every mouse enter or leave
 * and on every invalidation. Clicking the action image or pressing Return in the box raises
 * ActionClick, and pressing on the dropdown image opens ActionMenu under the strip.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using STUtils.Properties;

namespace STClient
{
    public class ActionCombo : UserControl
    {
        public event EventHandler ActionClick = null;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.PictureBox _actionPictureBox;
        private System.Windows.Forms.PictureBox _dropdownPictureBox;
        private TextBox _inputTextBox;
        /// <summary>
        /// Made here rather than through components, so Dispose has to release it on its own.
        /// </summary>
        private ToolTip _actionToolTip = new ToolTip();
        private ContextMenu _actionMenu = null;
        private string _altText = null;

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
            if (disposing)
            {
                _actionToolTip.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this._actionPictureBox = new System.Windows.Forms.PictureBox();
            this._dropdownPictureBox = new System.Windows.Forms.PictureBox();
            this._inputTextBox = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this._actionPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._dropdownPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // _actionPictureBox
            // 
            this._actionPictureBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top
                        | System.Windows.Forms.AnchorStyles.Right)));
            this._actionPictureBox.Location = new System.Drawing.Point(245, 0);
            this._actionPictureBox.MaximumSize = new System.Drawing.Size(25, 22);
            this._actionPictureBox.MinimumSize = new System.Drawing.Size(25, 22);
            this._actionPictureBox.Name = "_actionPictureBox";
            this._actionPictureBox.Size = new System.Drawing.Size(25, 22);
            this._actionPictureBox.TabIndex = 5;
            this._actionPictureBox.TabStop = false;
            this._actionPictureBox.MouseLeave += new System.EventHandler(this._MouseChange);
            this._actionPictureBox.Click += new System.EventHandler(this._actionPictureBox_Click);
            this._actionPictureBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this._actionPictureBox_MouseDown);
            this._actionPictureBox.MouseEnter += new System.EventHandler(this._MouseChange);
            // 
            // _dropdownPictureBox
            // 
            this._dropdownPictureBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top
                        | System.Windows.Forms.AnchorStyles.Right)));
            this._dropdownPictureBox.Image = STUtils.Properties.Resources.Dropdown;
            this._dropdownPictureBox.Location = new System.Drawing.Point(269, 0);
            this._dropdownPictureBox.MaximumSize = new System.Drawing.Size(13, 22);
            this._dropdownPictureBox.MinimumSize = new System.Drawing.Size(13, 22);
            this._dropdownPictureBox.Name = "_dropdownPictureBox";
            this._dropdownPictureBox.Size = new System.Drawing.Size(13, 22);
            this._dropdownPictureBox.TabIndex = 4;
            this._dropdownPictureBox.TabStop = false;
            this._dropdownPictureBox.MouseLeave += new System.EventHandler(this._MouseChange);
            this._dropdownPictureBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this._dropdownPictureBox_MouseDown);
            this._dropdownPictureBox.MouseEnter += new System.EventHandler(this._MouseChange);
            // 
            // _inputTextBox
            // 
            this._inputTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this._inputTextBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(249)))), ((int)(((byte)(253)))));
            this._inputTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this._inputTextBox.Location = new System.Drawing.Point(3, 5);
            this._inputTextBox.Name = "_inputTextBox";
            this._inputTextBox.Size = new System.Drawing.Size(241, 13);
            this._inputTextBox.TabIndex = 6;
            this._inputTextBox.WordWrap = false;
            this._inputTextBox.TextChanged += new System.EventHandler(this._inputTextBox_TextChanged);
            this._inputTextBox.MouseLeave += new System.EventHandler(this._MouseChange);
            this._inputTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this._inputTextBox_KeyDown);
            this._inputTextBox.Leave += new System.EventHandler(this._inputTextBox_FocusChanged);
            // Mono raises Enter before the box is Focused, which left the hint in it to be typed after.
            this._inputTextBox.GotFocus += new System.EventHandler(this._inputTextBox_FocusChanged);
            this._inputTextBox.MouseEnter += new System.EventHandler(this._MouseChange);
            // 
            // ActionCombo
            // 
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(249)))), ((int)(((byte)(253)))));
            this.Controls.Add(this._inputTextBox);
            this.Controls.Add(this._actionPictureBox);
            this.Controls.Add(this._dropdownPictureBox);
            this.Name = "ActionCombo";
            this.Size = new System.Drawing.Size(282, 22);
            ((System.ComponentModel.ISupportInitialize)(this._actionPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._dropdownPictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        public ActionCombo()
        {
            InitializeComponent();
            // Set after InitializeComponent because ActionImage is virtual and a derived class may
            // supply a different image.
            _actionPictureBox.Image = ActionImage;
        }

        #region Properties
        public string ActionToolTip
        {
            get { return _actionToolTip.GetToolTip(_actionPictureBox); }
            set { _actionToolTip.SetToolTip(_actionPictureBox, value); }
        }

        public virtual ContextMenu ActionMenu
        {
            get { return _actionMenu; }
            set { _actionMenu = value; }
        }

        /// <summary>
        /// The five image properties are virtual so a derived control can swap the magnifier set
        /// for its own; UpdateUI and the mouse handlers read them on every state change.
        /// </summary>
        public virtual System.Drawing.Image ActionImage
        {
            get { return STUtils.Properties.Resources.Magnifier; }
        }

        public virtual System.Drawing.Image ActionFocusedImage
        {
            get { return STUtils.Properties.Resources.Magnifier_Focused; }
        }

        public virtual System.Drawing.Image ActionHighlightedImage
        {
            get { return STUtils.Properties.Resources.Magnifier_Highlight; }
        }

        public virtual System.Drawing.Image ActionHighlighted2Image
        {
            get { return STUtils.Properties.Resources.Magnifier_Highlight2; }
        }

        public virtual System.Drawing.Image ActionSelectedImage
        {
            get { return STUtils.Properties.Resources.Magnifier_Select; }
        }

        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                // Text is stored in base.Text, and the inner box only mirrors it; UpdateTextUI
                // decides whether the box shows this value or the hint.
                base.Text = value;
                UpdateTextUI();
            }
        }

        public string AltText
        {
            get { return _altText; }
            set
            {
                _altText = value;
                UpdateTextUI();
            }
        }
        #endregion

        #region Helper Functions
        #region UI Update
        private void UpdateTextUI()
        {
            // A focused box always takes the else branch, so on GotFocus an empty Text replaces
            // the hint with an empty box ready for typing.
            if (!_inputTextBox.Focused &&
                String.IsNullOrEmpty(base.Text))
            {
                _inputTextBox.Text = _altText;
                SetInputFontStyle(System.Drawing.FontStyle.Italic);
                _inputTextBox.ForeColor = System.Drawing.Color.Gray;
            }
            else
            {
                _inputTextBox.Text = base.Text;
                SetInputFontStyle(System.Drawing.FontStyle.Regular);
                _inputTextBox.ForeColor = System.Drawing.Color.Black;
            }
        }

        /// <summary>
        /// Deriving from the current font keeps its family and size and changes only the style. A
        /// font is made only when the style changes, and the one it replaces is disposed unless
        /// it is this control's own.
        /// </summary>
        private void SetInputFontStyle(System.Drawing.FontStyle style)
        {
            System.Drawing.Font old = _inputTextBox.Font;
            if (old.Style != style)
            {
                // The style changes only here, so the two UpdateTextUI branches create at most one
                // font each time the box switches between hint and real text.
                _inputTextBox.Font = new System.Drawing.Font(old, style);
                if (old != Font)
                    old.Dispose();
            }
        }

        private void _MouseChange(object sender, EventArgs e)
        {
            UpdateUI();
        }

        private void MouseLeaveUI()
        {
            // Once the box has focus, moving the mouse away keeps the white background and the
            // focused images instead of going back to the idle look.
            if (!_inputTextBox.Focused)
            {
                this.BackColor = _inputTextBox.BackColor =
                    System.Drawing.Color.FromArgb(244, 249, 253);
                _actionPictureBox.Image = ActionImage;
                _dropdownPictureBox.Image = 
                    STUtils.Properties.Resources.Dropdown;
            }
            else
            {
                this.BackColor = _inputTextBox.BackColor = 
                    System.Drawing.Color.White;
                this._actionPictureBox.Image = ActionFocusedImage;
                    this._dropdownPictureBox.Image = 
                    STUtils.Properties.Resources.Dropdown_Focused;
            }

            // Both borders are cleared on every leave, whether or not the box has focus.
            _actionPictureBox.BorderStyle = BorderStyle.None;
            _dropdownPictureBox.BorderStyle = BorderStyle.None;
        }

        private void UpdateUI()
        {
            // The screen mouse position is mapped into this control's coordinates, so the state
            // follows where the cursor is now rather than which child raised the event.
            Control c = GetChildAtPoint(PointToClient(
                System.Windows.Forms.Control.MousePosition));

            if (c == _inputTextBox)
            {
                this.BackColor = _inputTextBox.BackColor =
                    System.Drawing.Color.White;
                this._actionPictureBox.Image = ActionFocusedImage;
                this._dropdownPictureBox.Image =
                    STUtils.Properties.Resources.Dropdown_Focused;
            }
            else if (c == _actionPictureBox)
            {
                this.BackColor = _inputTextBox.BackColor =
                    System.Drawing.Color.White;
                this._actionPictureBox.Image =
                    ActionHighlightedImage;
                this._dropdownPictureBox.Image =
                    STUtils.Properties.Resources.Dropdown_Highlight;
            }
            else if (c == _dropdownPictureBox)
            {
                this.BackColor = _inputTextBox.BackColor =
                    System.Drawing.Color.White;
                this._actionPictureBox.Image =
                    ActionHighlighted2Image;
                this._dropdownPictureBox.Image =
                    STUtils.Properties.Resources.Dropdown_Highlight;
            }
            else
            {
                MouseLeaveUI();
            }
        }

        /// <summary>
        /// Any repaint request re-syncs the hover images and the hint or text display, so a derived
        /// class or a host can refresh everything by calling Invalidate.
        /// </summary>
        protected override void OnInvalidated(InvalidateEventArgs e)
        {
            UpdateUI();
            UpdateTextUI();
            base.OnInvalidated(e);
        }
        #endregion

        #region Control Event Handler
        private void _dropdownPictureBox_MouseDown(object sender, MouseEventArgs e)
        {
            _actionPictureBox.Image = ActionHighlightedImage;
            _dropdownPictureBox.Image = 
                STUtils.Properties.Resources.Dropdown_Selected;

            // The pressed images are repainted before the menu opens, so they show while the menu
            // is up.
            _actionPictureBox.Refresh();
            _dropdownPictureBox.Refresh();

            if (ActionMenu != null)
            {
                // The menu is anchored to the action image's left edge at the dropdown's height
                // (22), so it opens just below the strip.
                ActionMenu.Show(_actionPictureBox, new System.Drawing.Point(0,
                    _dropdownPictureBox.Height));
            }
        }

        private void _inputTextBox_FocusChanged(object sender, EventArgs e)
        {
            UpdateTextUI();
        }

        private void _inputTextBox_TextChanged(object sender, EventArgs e)
        {
            // Only typing by the user is copied back; when UpdateTextUI writes the hint into an
            // unfocused box, the hint never becomes Text.
            if (_inputTextBox.Focused)
            {
                base.Text = _inputTextBox.Text;
            }
        }

        private void _actionPictureBox_Click(object sender, EventArgs e)
        {
            // Replaces the selected image from MouseDown with the hover image before handlers run.
            UpdateUI();
            if (ActionClick != null) ActionClick(this, e);
        }

        private void _actionPictureBox_MouseDown(object sender, MouseEventArgs e)
        {
            _actionPictureBox.Image = ActionSelectedImage;
            _dropdownPictureBox.Image = 
                STUtils.Properties.Resources.Dropdown_Selected;
        }

        private void _inputTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                UpdateUI();

                // Handlers receive this control as sender and, on this path, a KeyEventArgs
                // instead of the click's EventArgs.
                if (ActionClick != null) ActionClick(this, e);
            }
        }
        #endregion
        #endregion
    }
}
