/*
 * Shows one shared URL as a panel: a one-pixel border line, the title as a link, a shortened URL
 * in green, and one STUserItem row per comment. Setting Url refreshes the labels and moves the
 * CommentAdded subscription to the new object. That event can be raised off the UI thread and
 * triggers a full rebuild of the comment rows on the form's thread. Clicks on the title or URL are
 * passed to a parent STList, and GetPreferredSize stretches the item to its parent's width.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Threading;
using System.Windows.Forms;

namespace STClient
{
    public class STItem : FlowLayoutPanel
    {
        private readonly static Font c_textFont = new Font("Arial", 12);
        private readonly static Font c_urlFont = new Font("Arial", 10);

        private IContainer components = new Container();
        private LinkLabel _textLabel = new LinkLabel();
        private Label _urlLabel = new Label();
        private ToolTip _toolTip;

        internal Panel _borderPanel = new Panel();

        internal FlowLayoutPanel _userItemsFlowPanel = new FlowLayoutPanel();
        private static Image s_thumbsDownImage;
        private static Image s_thumbsUpImage;

        private ISTUrl _stUrl;

        /// <summary>
        /// Loaded from the resource manager on first use and then shared by every item;
        /// ThumbsUpImage works the same way.
        /// </summary>
        public static Image ThumbsDownImage
        {
            get
            {
                if (s_thumbsDownImage == null)
                    s_thumbsDownImage = ((Icon)Globals.g_ResMgr.GetObject("Tdown")).ToBitmap();

                return s_thumbsDownImage;
            }
        }

        public static Image ThumbsUpImage
        {
            get
            {
                if (s_thumbsUpImage == null)
                    s_thumbsUpImage = ((Icon)Globals.g_ResMgr.GetObject("Tup")).ToBitmap();
                return s_thumbsUpImage;
            }
        }

        public STItem()
        {
            InitializeComponent();
        }

        public STItem(ISTUrl url) :
            this()
        {
            Url = url;
            AddSummaryUserItems();
        }

        public ISTUrl Url
        {
            get
            {
                return _stUrl;
            }

            set
            {
                // The previous URL is unhooked first, so its later comments no longer rebuild this
                // item.
                if (_stUrl != null)
                { 
                    _stUrl.CommentAdded -= _cUrl_CommentAdded;
                }
                _stUrl = value;
                _Update();
                _stUrl.CommentAdded += _cUrl_CommentAdded;
            }
        }

        /// <summary>
        /// Titles are shown in full. URLs longer than 50 characters are cut, so a 60-character URL
        /// shows as its first 50 characters plus "..." (53 characters), while both tooltips hold
        /// the full text.
        /// </summary>
        private void _Update()
        {
            if (_stUrl != null)
            {
                _textLabel.Text = _stUrl.Title;
                string szUrl = _stUrl.Url;
                if (szUrl.Length > 50)     // Limit URL length to 50 characters
                    szUrl = szUrl.Substring(0, 50) + "...";
                _urlLabel.Text = szUrl;
                _toolTip.SetToolTip(_textLabel, _stUrl.Url);
                _toolTip.SetToolTip(_urlLabel, _stUrl.Url);
            }
            else
            {
                _urlLabel.Text = null;
                _textLabel.Text = null;
            }
        }

        private void AddUserItem(STUserItem sui)
        {
            sui.Margin = new Padding(0, 0, 0, 0);
            sui.AutoSize = true;
            _userItemsFlowPanel.Controls.Add(sui);
            // The flow break after each user item puts every comment on its own line.
            _userItemsFlowPanel.SetFlowBreak(sui, true);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();

            _toolTip = new ToolTip(components);

            // Item
            this.AutoSize = true;
            this.WrapContents = false;
            this.FlowDirection = FlowDirection.TopDown;
            this.BackColor = Color.WhiteSmoke;

            // Border panel
            _borderPanel.AutoSize = true;
            // X11 window sizes are 16-bit: a wider panel fails to draw under Mono.
            _borderPanel.MaximumSize = new Size(Int16.MaxValue, 1);
            _borderPanel.MinimumSize = new Size(Int16.MaxValue, 1);
            _borderPanel.BorderStyle = BorderStyle.FixedSingle;
            this.Controls.Add(_borderPanel);

            // Text label
            _textLabel.Font = c_textFont;
            _textLabel.TextAlign = ContentAlignment.MiddleLeft;
            _textLabel.AutoSize = true;
            _textLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(delegate { FireUrlClicked(); });

            // Url label
            _urlLabel.Font = c_urlFont;
            _urlLabel.ForeColor = Color.Green;
            _urlLabel.TextAlign = ContentAlignment.MiddleLeft;
            _urlLabel.AutoSize = true;
            _urlLabel.Click += delegate { FireUrlClicked(); };

            this.Controls.Add(_textLabel);
            this.Controls.Add(_urlLabel);

            // User items
            _userItemsFlowPanel.AutoSize = true;
            _userItemsFlowPanel.WrapContents = false;
            _userItemsFlowPanel.FlowDirection = FlowDirection.TopDown;
            _userItemsFlowPanel.BackColor = Color.WhiteSmoke;

            this.Controls.Add(_userItemsFlowPanel);

            this.ResumeLayout(false);
        }

        private void FireUrlClicked()
        {
            // Clicks on an item whose parent is not an STList are ignored.
            if (this.Parent is STList)
                ((STList)this.Parent)._OnUrlClicked(this);
        }

        public override Size GetPreferredSize(Size proposedSize)
        {
            // We always want to be as wide as our parent
            // This is necessary for text wrapping to work (since we host anchored labels)
            if (this.Parent != null)
            {
                // Mono measures the labels here unwrapped: the height also holds what the last layout placed.
                int height = base.GetPreferredSize(proposedSize).Height;
                foreach (Control c in Controls)
                    height = Math.Max(height, c.Bottom + c.Margin.Bottom + Padding.Bottom);
                // Width is the parent's client width less the parent's left and right margins: a
                // width of 400 with margins of 3 gives 394.
                return new Size(this.Parent.ClientRectangle.Width - this.Parent.Margin.Size.Width, height);
            }
            else
                return base.GetPreferredSize(proposedSize);
        }

        private object _commentLock = new object();
        
        private void _cUrl_CommentAdded(object sender, EventArgs e)
        {
            // Mono answers InvokeRequired from the control's own handle, which an item on the
            // hidden summary tab does not have yet: its window answers for it.
            Control owner = FindForm() ?? (Control)this;
            if (owner.InvokeRequired)
            {
                // Invoke blocks until the UI thread runs the delegate, so the call is moved to a
                // pool thread and the thread raising CommentAdded does not wait. Any exception
                // from Invoke is dropped.
                ThreadPool.QueueUserWorkItem(delegate
                {
                    try
                    {
                        owner.Invoke(new MethodInvoker(UpdateComments));
                    }
                    catch (Exception)
                    {
                        // Bad things happen while closing...
                    }
                });
            }
            else
                UpdateComments();
        }

        private bool _updatingComments;

        private void UpdateComments()
        {
            // A lock can be re-entered by the thread that holds it, so this flag is what stops a
            // nested call during a rebuild from starting a second rebuild.
            if (!_updatingComments)
            {
                lock (_commentLock)
                {
                    _updatingComments = true;
                    try
                    {
                        // The panel is rebuilt in full each time, so a comment is never shown
                        // twice. Disposing an item also removes it from the panel.
                        while (_userItemsFlowPanel.Controls.Count > 0)
                            _userItemsFlowPanel.Controls[0].Dispose();
                        AddSummaryUserItems();
                    }
                    finally
                    {
                        _updatingComments = false;
                    }
                }
            }
        }

        /// <summary>
        /// Each comment is cast to CommentInfo and its author is looked up by user id. Thumbs-up
        /// and thumbs-down types get their icon; any other type gets none.
        /// </summary>
        private void AddSummaryUserItems()
        {
            foreach (ISTComment c in Url.Comments)
            {
                CommentInfo comment = (CommentInfo) c;
                IUserInfo user = Globals.g_Contacts.GetUserInfo(comment._nUserId);
                STUserItem sui = new STUserItem();
                sui.User = user;
                sui.Text = comment._comment;
                if ((ushort)RECOMMEND_TYPES.rtTHUMBSUP == comment._nRecTypeId)
                    sui.ActionImage = ThumbsUpImage;
                else if ((ushort)RECOMMEND_TYPES.rtTHUMBSDOWN == comment._nRecTypeId)
                    sui.ActionImage = ThumbsDownImage;
                AddUserItem(sui);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
        }
    }
}
