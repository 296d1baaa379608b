/*
 * A combo control whose action menu lets the user pick a search mode and, outside Split mode, one
 * search engine. Engines live as tagged items in one private context menu and the modes in
 * another. UpdateMenus rebuilds the visible ActionMenu by merging the two whenever the mode, the
 * engine list or the selection changes. The current mode picks the tooltip and the image set the
 * overridden image properties return. Selecting an engine checks its item, copies its text to
 * AltText and raises SelectedItemChanged.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using STClient.Properties;

namespace STClient
{
    /// <summary>
    /// Values double as indexes into c_searchTypeStrings and into the mode menu items, so their
    /// order must match: Standard is 0, Split 1, MulitEngine 2, shown as "Multi-Engine".
    /// </summary>
    enum SearchType
    {
        Standard,
        Split,
        MulitEngine,
    }
    
    class SearchCombo : ActionCombo
    {
        /// <summary>
        /// One item per engine, each tagged with its SearchEngineInfo; it is never shown itself,
        /// only merged into ActionMenu.
        /// </summary>
        private ContextMenu _searchEngineContextMenu = new ContextMenu();
        /// <summary>
        /// Null until CreateSearchTypeMenu runs, which is why ChangeSelectedSearchType checks it
        /// before touching its items.
        /// </summary>
        private ContextMenu _searchTypeContextMenu;

        private SearchType _searchType;

        /// <summary>
        /// The checked engine item, or null when no engine is selected or the list was cleared.
        /// </summary>
        private MenuItem _selectedSearchEngine;

        public event EventHandler SelectedItemChanged;

        /// <summary>
        /// Indexed by the integer value of a SearchType.
        /// </summary>
        public readonly static string[] c_searchTypeStrings = new String[] { "Standard", "Split", "Multi-Engine" };
        public SearchCombo()
            : base()
        {
            // ActionMenu and the mode menu must both exist before UpdateMenus, which clears the
            // first and merges the second.
            ActionMenu = new ContextMenu();
            CreateSearchTypeMenu();
            UpdateMenus();
        }

        /// <summary>
        /// Rebuilds from scratch each call, so any change to engines, selection or mode is visible
        /// only after this runs. In Split mode the engine list and its separator are left out.
        /// </summary>
        private void UpdateMenus()
        {
            ActionMenu.MenuItems.Clear();
            if (_searchType != SearchType.Split)
            {
                ActionMenu.MergeMenu(_searchEngineContextMenu);
                ActionMenu.MenuItems.Add("-");
            }

            ActionMenu.MergeMenu(_searchTypeContextMenu);
        }

        private void CreateSearchTypeMenu()
        {
            _searchTypeContextMenu = new ContextMenu();

            // Items are added in enum order, so each item's index equals its enum value, which
            // ChangeSelectedSearchType relies on.
            foreach (int val in Enum.GetValues(typeof(SearchType)))
                _searchTypeContextMenu.MenuItems.Add(CreateSearchTypeMenu(c_searchTypeStrings[val], (int)_searchType == val, false, (SearchType)val));
        }

        /// <summary>
        /// The searchType argument is captured by the click handler, so clicking the item switches
        /// to that mode.
        /// </summary>
        private MenuItem CreateSearchTypeMenu(string name, bool isChecked, bool isDefault, SearchType searchType)
        {
            MenuItem mi = new MenuItem(name);

            mi.Checked = isChecked;
            mi.DefaultItem = isDefault;
            mi.Click += delegate(Object o, EventArgs e)
            {
                ChangeSelectedSearchType(searchType);
            };
            mi.Tag = searchType;

            return mi;
        }

        /// <summary>
        /// Nothing returns early when the mode is unchanged; choosing the same mode again still
        /// rebuilds the menu and redraws.
        /// </summary>
        private void ChangeSelectedSearchType(SearchType searchType)
        {
            SearchType oldSearchType = _searchType;

            _searchType = searchType;
            if (_searchTypeContextMenu != null)
            {
                foreach (int val in Enum.GetValues(typeof(SearchType)))
                    _searchTypeContextMenu.MenuItems[val].Checked = (SearchType)_searchTypeContextMenu.MenuItems[val].Tag == searchType;
            }

            // Change the tooltip
            ActionToolTip = c_searchTypeStrings[(int)searchType];

            // Entering Split always switches to the engine returned by Globals.GetSearchEngine(LIVE_SE_ID);
            // leaving Split restores the user's default engine. A change between Standard and
            // Multi-Engine keeps the current engine.
            if ( searchType == SearchType.Split )
            {
                // FindMenuFromTag matches by reference, so the Split engine is selected only if
                // this object is one that was added; otherwise the selection clears.
                SelectedSearchEngine = Globals.GetSearchEngine((ushort)SearchUtils.SEARCH_ENGINE_IDS.LIVE_SE_ID);
            }
            else if (oldSearchType == SearchType.Split )
            {
                SelectedSearchEngine = Globals.g_oSTLogin.STUserInfo.DefaultSearchEngine;
            }

            UpdateMenus();
            Invalidate();   // Force redraw to update icon
        }

        /// <summary>
        /// The setter always goes through ChangeSelectedSearchType, with its engine switching and
        /// redraw.
        /// </summary>
        public SearchType SearchType
        {
            get
            {
                return _searchType;
            }

            set
            {
                ChangeSelectedSearchType(value);
            }
        }

        /// <summary>
        /// This and the four properties below map the current mode to the magnifier, split or multi
        /// image of one visual state; null comes back only for a value outside the enum.
        /// </summary>
        public override Image ActionImage
        {
            get
            {
                Image img = null;

                if ( SearchType == SearchType.Standard )
                    img = Resources.Magnifier;
                else if (SearchType == SearchType.Split)
                    img = Resources.Split;
                else if (SearchType == SearchType.MulitEngine)
                    img = Resources.Multi;

                return img;
            }
        }
        public override Image ActionFocusedImage
        {
            get
            {
                Image img = null;

                if (SearchType == SearchType.Standard)
                    img = Resources.Magnifier_Focused;
                else if (SearchType == SearchType.Split)
                    img = Resources.Split_Focused;
                else if (SearchType == SearchType.MulitEngine)
                    img = Resources.Multi_Focused;

                return img;
            }
        }
        public override Image ActionHighlightedImage
        {
            get
            {
                Image img = null;

                if (SearchType == SearchType.Standard)
                    img = Resources.Magnifier_Highlight;
                else if (SearchType == SearchType.Split)
                    img = Resources.Split_Highlight;
                else if (SearchType == SearchType.MulitEngine)
                    img = Resources.Multi_Highlight;

                return img;
            }
        }
        public override Image ActionHighlighted2Image
        {
            get
            {
                Image img = null;

                if (SearchType == SearchType.Standard)
                    img = Resources.Magnifier_Highlight2;
                else if (SearchType == SearchType.Split)
                    img = Resources.Split_Highlight2;
                else if (SearchType == SearchType.MulitEngine)
                    img = Resources.Multi_Highlight2;

                return img;
            }
        }
        public override Image ActionSelectedImage
        {
            get
            {
                Image img = null;

                if (SearchType == SearchType.Standard)
                    img = Resources.Magnifier_Select;
                else if (SearchType == SearchType.Split)
                    img = Resources.Split_Select;
                else if (SearchType == SearchType.MulitEngine)
                    img = Resources.Multi_Select;

                return img;
            }
        }

        /// <summary>
        /// Counts only engine items, not mode items or the separator.
        /// </summary>
        public int SearchEngineCount
        {
            get
            {
                return _searchEngineContextMenu.MenuItems.Count;
            }
        }

        public SearchEngineInfo SelectedSearchEngine 
        {
            get
            {
                if ( _selectedSearchEngine == null )
                    return null;

                return _selectedSearchEngine.Tag as SearchEngineInfo;
            }

            // Comparing menu items means setting the already-selected engine raises no event; a
            // value that is null or not in the list clears the selection.
            set
            {
                MenuItem selMenuItem = null;

                if (value != null)
                {
                    // Find the menu with the appropriate tag

                    selMenuItem = FindMenuFromTag(value);
                }

                if (_selectedSearchEngine != selMenuItem)
                    ChangeSelectedSearchEngine(selMenuItem);
            }
        }

        /// <summary>
        /// Order matters: uncheck the old item, check the new one and set AltText, rebuild, and
        /// only then raise the event so handlers see the finished state.
        /// </summary>
        private void ChangeSelectedSearchEngine(MenuItem menuItem)
        {
            if (_selectedSearchEngine != null)
                _selectedSearchEngine.Checked = false;

            _selectedSearchEngine = menuItem;

            if (_selectedSearchEngine != null)
            {
                _selectedSearchEngine.Checked = true;
                AltText = _selectedSearchEngine.Text;
            }
            else
            {
                AltText = null;
            }

            // Mono's merged menu items are copies that do not follow the originals' check marks.
            UpdateMenus();

            if (SelectedItemChanged != null)
                SelectedItemChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// The event fires here even if nothing was selected before.
        /// </summary>
        public void ClearSearchEngines()
        {
            _searchEngineContextMenu.MenuItems.Clear();
            ChangeSelectedSearchEngine(null);
        }

        /// <summary>
        /// Yields engines in the order they were added, reading the menu as it is when enumerated.
        /// </summary>
        public IEnumerable<SearchEngineInfo> SearchEngines
        {
            get
            {
                foreach (MenuItem mi in _searchEngineContextMenu.MenuItems)
                {
                    yield return (SearchEngineInfo)mi.Tag;
                }
            }
        }

        /// <summary>
        /// Index follows insertion order, matching SearchEngines.
        /// </summary>
        public SearchEngineInfo GetSearchEngineAtIndex(int index)
        {
            return (SearchEngineInfo)_searchEngineContextMenu.MenuItems[index].Tag;
        }

        /// <summary>
        /// The first engine added is created checked and becomes the selection; later ones leave it
        /// alone. Adding A then B gives a count of 2 with A selected.
        /// </summary>
        public void AddSearchEngine(SearchEngineInfo seachEngineInfo)
        {
            MenuItem mi = CreateSearchEngineMenu(seachEngineInfo.Name, _searchEngineContextMenu.MenuItems.Count == 0, false, seachEngineInfo);
            _searchEngineContextMenu.MenuItems.Add(mi);

            // A count of 1 after the add means the list was empty before.
            if (_searchEngineContextMenu.MenuItems.Count == 1)
                ChangeSelectedSearchEngine(mi);

            UpdateMenus();
        }

        /// <summary>
        /// Tags are compared as objects, so this is reference equality and returns the first
        /// matching item or null.
        /// </summary>
        private MenuItem FindMenuFromTag(Object tag)
        {
            foreach (MenuItem mi in _searchEngineContextMenu.MenuItems)
            {
                if (mi.Tag == tag)
                {
                    return mi;
                }
            }

            return null;
        }
        /// <summary>
        /// The handler captures mi itself, so a click selects exactly this item.
        /// </summary>
        private MenuItem CreateSearchEngineMenu(string name, bool isChecked, bool isDefault,SearchEngineInfo seachEngineInfo)
        {
            MenuItem mi = new MenuItem(name);

            mi.Checked = isChecked;
            mi.DefaultItem = isDefault;
            mi.Click += delegate(Object o, EventArgs e)
            {
                ChangeSelectedSearchEngine(mi);
            };
            mi.Tag = seachEngineInfo;

            return mi;
        }
    }
}
