using System;
using System.Windows.Forms;

namespace STClient
{
    /// <summary>
    /// Top-down list of STItems. Clicking an item's title or URL selects it and raises
    /// SelectedItemChanged, even when it was already selected.
    /// </summary>
    public class STList : FlowLayoutPanel
    {
        private STItem _selectedItem;

        public event EventHandler SelectedItemChanged;

        public int Count
        {
            get { return Controls.Count; }
        }

        public STItem SelectedItem
        {
            get { return _selectedItem; }
        }

        public void AddItem(STItem item)
        {
            Controls.Add(item);
        }

        public void ClearItems()
        {
            _selectedItem = null;
            Controls.Clear();
        }

        internal void _OnUrlClicked(STItem item)
        {
            _selectedItem = item;
            if (SelectedItemChanged != null)
            {
                SelectedItemChanged(this, EventArgs.Empty);
            }
        }
    }
}
