/*
 * Runs a borderless, always-on-top sign-in form that the user drags by its background and closes
 * with its own buttons. On sign-in it trims and lowercases the username, reuses the current
 * Identity only when the name matches, and otherwise asks IdentityManager for a new one before
 * authenticating with the typed password. Any exception clears the identity; an identity that is
 * null or not authenticated shows an error and keeps the dialog open, and success closes it with
 * DialogResult.OK.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using STUtils.Properties;

namespace Wlid
{
    public partial class LoginDialog : Form
    {
        /// <summary>
        /// Kept private behind explicit add and remove accessors, so only this form can raise it.
        /// </summary>
        private event EventHandler _privacyLinkClicked = null;

        private IdentityManager _identityManager;
        private Identity _identity;

        public event EventHandler PrivacyLinkClicked
        {
            add { this._privacyLinkClicked += value; }
            remove { this._privacyLinkClicked -= value; }
        }

        public LoginDialog()
        {
            InitializeComponent();

            this.Icon = Resources.ApplicationIcon;
        }

        private Point mouse_offset = Point.Empty;

        private void LoginDialog_MouseDown(object sender, MouseEventArgs e)
        {
            // Stores the press point negated, so adding it to the screen cursor position gives the
            // form's top-left corner.
            this.mouse_offset = new Point(-e.X, -e.Y);
        }

        private void LoginDialog_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && this.mouse_offset != Point.Empty)
            {
                // For example, a press at client (30, 10) with the cursor at screen (500, 300)
                // moves the form to (470, 290), so the grabbed point stays under the cursor.
                Point newPoint = Control.MousePosition;
                newPoint.Offset(this.mouse_offset.X, this.mouse_offset.Y);
                this.Location = newPoint;
            }
            else
                this.mouse_offset = Point.Empty;
        }

        private void _minimizeButton_Click(object sender, EventArgs e)
        {
            this.WindowState = FormWindowState.Minimized;
        }

        private void _closeButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void _signInButton_Click(object sender, EventArgs e)
        {
            SignIn();
        }

        private void SignIn()
        {
            try
            {
                Cursor = Cursors.WaitCursor;

                string username = _usernameComboBox.Text.Trim().ToLower();

                // Create a new user if the username doesn't match
                if (_identity == null ||
                    _identity.UserName != username)
                {
                    // If IdentityManager was never assigned, this throws, and the catch below
                    // turns that into the error message.
                    _identity = _identityManager.CreateIdentity();
                }

                // Authenticate the user with their password
                _identity.Authenticate(username, _passwordMaskedTextBox.Text);
            }
            catch (Exception)
            {
                // An identity that failed here, or one left from before, signs nobody in.
                _identity = null;
            }
            finally
            {
                Cursor = Cursors.Default;
            }

            if (_identity == null ||
                !_identity.IsAuthenticated)
            {
                MessageBox.Show(
                    "Error signing into windows live.",
                    "SearchTogether",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
            else
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        internal IdentityManager IdentityManager
        {
            get { return _identityManager; }
            set { _identityManager = value; }
        }

        internal Identity Identity
        {
            get { return _identity; }
            set
            {
                _identity = value;
                if (_identity != null)
                {
                    // Fills in the username so the user only has to type the password again.
                    _usernameComboBox.Text = _identity.UserName;

                    // Always blank out the password if for security reasons,
                    // we don't remember the user's password.
                    _passwordMaskedTextBox.Text = null;
                }
            }
        }

        private void _usernameComboBox_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                // Enter in the username moves to the password box; Enter there signs in directly,
                // without needing the button.
                _passwordMaskedTextBox.Focus();
            }
        }

        private void _passwordMaskedTextBox_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                SignIn();
            }
        }

        private void _privacyLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (_privacyLinkClicked != null) _privacyLinkClicked(this, EventArgs.Empty);
        }
    }
}
