/*
 * Dialog where the user picks a search engine for each online contact, for a multi-engine search
 * of the current session query. The Load handler copies the client's online contacts into
 * selectedContacts and measures their names. It then builds one checkbox, label and engine
 * drop-down per contact, with a Search button below them. The click handler finds those controls
 * again by name plus row index and sends the checked contact and engine pairs to the service. It
 * then stores a search URL for the first row's engine and closes, so SearchUrl stays null unless a
 * search was sent.
 */
namespace STClient
{
    using Microsoft.Win32;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Web;
    using System.Windows.Forms;

    public class MESearchPicker : Form
    {
        private IContainer components = null;
        private const int nHeaderXOffset = 27;
        private const int nHeaderYOffset = 36;
        private const int nCBWidth = 15;
        private const int nCBHeight = 15;
        private const int nLabelWidth = 50;
        private const int nLabelHeight = 13;
        private STClientControl _objSTClient = null;
        /// <summary>
        /// Set only by btnSearch_Click, just before the dialog closes, and read through SearchUrl.
        /// </summary>
        private string _searchUrl;
        /// <summary>
        /// Width in pixels of the widest measured contact name. Load sets it before any row is
        /// built, so every drop-down starts at the same X.
        /// </summary>
        int _nMaxWidth = 255;
        /// <summary>
        /// Row order here matches the index suffix of the control names, which is how the click
        /// handler maps each contact back to its checkbox and drop-down.
        /// </summary>
        List<STUtils.SessionContact> selectedContacts = new List<STUtils.SessionContact>();

        public MESearchPicker(STClientControl objSTClient)
        {
            InitializeComponent();
            this.Icon = global::STClient.Properties.Resources.ApplicationIcon;
            _searchUrl = null;
            _objSTClient = objSTClient;
        }

        /// <summary>
        /// Row nIndex sits at Y = 36 * (nIndex + 1). With _nMaxWidth 120, the checkbox is at X 27,
        /// the label at 47 and the drop-down at 47 + 120 + 20 = 187. Tab indexes run 3n, 3n+1,
        /// 3n+2, so focus crosses a row before moving down.
        /// </summary>
        private void CreateRowControls(int nIndex, IUserInfo userInfo)
        {
            CheckBox cb = new CheckBox();
            Label contactName = new Label();
            ComboBox comboBox1 = new ComboBox();

            // cb
            cb.AutoSize = true;
            cb.Location = new System.Drawing.Point(nHeaderXOffset, nHeaderYOffset * (nIndex + 1));
            // These names are the keys btnSearch_Click passes to Controls[...]; renaming one side
            // breaks the lookup.
            cb.Name = "cbIsChecked" + nIndex;
            cb.Size = new System.Drawing.Size(nCBWidth, nCBHeight);
            cb.TabIndex = 3 * nIndex + 0;
            cb.UseVisualStyleBackColor = true;
            // Row 0 always stays checked, so the first online contact is always part of the search
            // and its engine becomes the default one.
            if (nIndex == 0)
            {
                cb.Checked = true;
                cb.Enabled = false;     // Do not allow to uncheck first checkbox;
            }

            // contactName
            contactName.AutoSize = true;
            contactName.Location = new System.Drawing.Point(cb.Location.X + 20, nHeaderYOffset * (nIndex + 1));
            contactName.Name = "lblMEContactName" + nIndex; ;
            contactName.TabIndex = 3 * nIndex + 1;
            contactName.Text = userInfo.DisplayName;

            // comboBox1
            comboBox1.FormattingEnabled = true;
            comboBox1.Location = new System.Drawing.Point(contactName.Location.X + _nMaxWidth + 20, nHeaderYOffset * (nIndex + 1));
            comboBox1.Name = "ddlSearchEngine" + nIndex;
            comboBox1.Size = new System.Drawing.Size(157, 20);
            comboBox1.TabIndex = 3 * nIndex + 2;
            comboBox1.DropDownStyle = ComboBoxStyle.DropDownList;

            this.Controls.Add(comboBox1);
            this.Controls.Add(contactName);
            this.Controls.Add(cb);

            comboBox1.BeginUpdate();
            // Items are added in g_rgSearchEngines order, so a drop-down's SelectedIndex is also
            // the index into that list.
            for (int i = 0; i < Globals.g_rgSearchEngines.Count; i++)
            {
                comboBox1.Items.Add(Globals.g_rgSearchEngines[i].Name);
            }
            comboBox1.EndUpdate();
            // Selecting index 0 needs at least one configured engine; with an empty list this
            // setter throws.
            comboBox1.SelectedIndex = 0;
        }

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
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(430, 188);
            this.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MESearchPicker";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "SearchTogether - Pick contacts for Multi-Engine search";
            this.Load += new System.EventHandler(this.MESearchPicker_Load);
            this.ResumeLayout(false);
        }

        private void MESearchPicker_Load(object sender, EventArgs e)
        {
            this.SuspendLayout();

            int nIndex = 0;

            // Calculate max width of MEContactName string
            SizeF maxSize = new SizeF(255, 100), textSize = new SizeF();
            // MeasureString wraps at the 255-pixel width of maxSize, so a long name measures at
            // most about that wide.
            StringFormat strfmt = new StringFormat(StringFormat.GenericTypographic);
            foreach (STUtils.SessionContact oContact in _objSTClient.OnlineContacts)
            {
                selectedContacts.Add(oContact);
                    
                // Calculate the max width, width of DisplayName string
                Graphics g = this.CreateGraphics();
                try
                {
                    int charactersFitted, linesFilled;
                    // A Graphics object is created and disposed for each contact; only the width
                    // is kept, as a running maximum.
                    SizeF size = g.MeasureString(oContact.Contact.DisplayName, this.Font, maxSize, strfmt, out charactersFitted, out linesFilled);
                    textSize.Width = Math.Max(size.Width, textSize.Width);
                }
                finally
                {
                    g.Dispose();
                }
            }
            _nMaxWidth = (int)textSize.Width;
            // Height is 20 per row times (rows + 3) plus 36 + 18 + 50. For 2 rows that is
            // 20 * 5 + 104 = 204.
            this.Height = Math.Max((int)textSize.Height, 20) * (selectedContacts.Count + 3) + (nHeaderYOffset + (nHeaderYOffset / 2)) + nLabelWidth;

            // Rows are built only after _nMaxWidth is set above, because CreateRowControls reads
            // it to place the drop-down.
            foreach (STUtils.SessionContact oContact in selectedContacts)
            {
                CreateRowControls(nIndex, oContact.Contact);
                nIndex++;
            }

            // btnSearch
            System.Windows.Forms.Button btnSearch = new System.Windows.Forms.Button();

            btnSearch.Font = new System.Drawing.Font("Verdana", 8.25F, ((System.Drawing.FontStyle.Bold)), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            // nIndex now equals the contact count, so the button takes the next free row; with two
            // contacts it sits at Y 108.
            btnSearch.Location = new System.Drawing.Point(nHeaderXOffset, nHeaderYOffset * (nIndex + 1));
            btnSearch.Name = "btnSearch";
            btnSearch.Size = new System.Drawing.Size(75, 23);
            btnSearch.TabIndex = 3 * nIndex + 2;
            btnSearch.Text = "Search";
            btnSearch.BackColor = System.Drawing.Color.LightGray;
            btnSearch.UseVisualStyleBackColor = true;
            btnSearch.Click += new System.EventHandler(this.btnSearch_Click);

            this.Controls.Add(btnSearch);

            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// A blank query shows a message and keeps the dialog open. Otherwise each checked row
        /// yields one pair of contact id and engine id. A row whose checkbox is not found is
        /// skipped, and a missing drop-down falls back to LIVE_SE_ID.
        /// </summary>
        private void btnSearch_Click(object sender, EventArgs e)
        {
            string query = _objSTClient.LocalSession.SessionQuery.Trim();
            if (query.Length > 0)
            {
                int controlIndex = 0;

                List<SearchUtils.MEContactSearchEngInfo> rgMESearchEngines = new List<SearchUtils.MEContactSearchEngInfo>();
                foreach (STUtils.SessionContact oContact in selectedContacts)
                {
                    CheckBox cb_isChecked = (CheckBox)this.Controls["cbIsChecked" + controlIndex];
                    if (null != cb_isChecked)
                    {
                        if (true == cb_isChecked.Checked)
                        {
                            // Add MESearchEngine Entry to the list
                            ComboBox ddl_searchEngines = (ComboBox)this.Controls["ddlSearchEngine" + controlIndex];
                            ushort nSelectedEngineId = (ushort)SearchUtils.SEARCH_ENGINE_IDS.LIVE_SE_ID;
                            if (null != ddl_searchEngines)
                            {
                                nSelectedEngineId = Globals.g_rgSearchEngines[ddl_searchEngines.SelectedIndex].EngineId;
                            }
                            SearchUtils.MEContactSearchEngInfo item;
                            item._contactId = oContact.Contact.Id;
                            item._searchEngineId = nSelectedEngineId;
                            rgMESearchEngines.Add(item);
                        }
                    }

                    controlIndex++;
                }

                // If no pair was collected, nothing is sent and the dialog stays open.
                if (rgMESearchEngines.Count > 0)
                {
                    // The engine chosen in row 0 is sent as the default engine and also builds the
                    // URL handed back to the caller.
                    ComboBox ddl_searchEngines = (ComboBox)this.Controls["ddlSearchEngine" + 0];
                    ushort nDefaultEngineId = (ushort)SearchUtils.SEARCH_ENGINE_IDS.LIVE_SE_ID;
                    if (null != ddl_searchEngines)
                    {
                        nDefaultEngineId = Globals.g_rgSearchEngines[ddl_searchEngines.SelectedIndex].EngineId;
                    }
                    Globals.g_oSTService.ST_AddMESearchQueryAsync(
                        (ushort)SearchUtils.QueryRecordTypes.RecordTypesOptInSearchCommand,
                        nDefaultEngineId,
                        _objSTClient.LocalSession.Id,
                        Globals.g_oSTLogin.STUserInfo.Id,
                        rgMESearchEngines.ToArray(),
                        query);

                    // return the query to the parent form, so that it performs the search.
                    _searchUrl = Globals.GetSearchEngine(nDefaultEngineId).Url + HttpUtility.UrlEncode(query);

                    // The URL is the engine's Url with the encoded query appended;
                    // HttpUtility.UrlEncode turns "red car" into "red+car". Closing here is the
                    // only path that leaves SearchUrl non-null.
                    this.Close();
                }
            }
            else
            {
                MessageBox.Show("Enter a valid search query string.", "SearchTogether -  Multi Engine search", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// Null unless btnSearch_Click sent a query before the dialog closed.
        /// </summary>
        public string SearchUrl
        {
            get
            {
                return _searchUrl;
            }
        }
    }
}
