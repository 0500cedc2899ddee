using System;
using System.Windows.Forms;

namespace ElvaRo.WinForms.Trader
{
    /// <summary>
    /// The search bar of the toolbar: a text box, a search button and a list of the matches.
    /// The owner hands in the lookup through GetSymbolSearchResult, a picked row is reported
    /// through OnSymbolSelected, and a lookup that finds nothing through OnSearchFailed.
    /// </summary>
    [System.ComponentModel.ToolboxItem(false)]
    public class SymbolSearch : UserControl
    {
        internal TextBox textBox;
        private readonly Button _buttonSearch;
        private readonly ListView _listView;

        public SymbolSearch()
        {
            Width = 400;
            Height = 24;
            textBox = new TextBox { Left = 0, Top = 0, Width = 320 };
            _buttonSearch = new Button { Text = "Search", Left = 322, Top = 0, Width = 78, Height = 22 };
            _listView = new ListView
            {
                Left = 0, Top = 24, Width = 400, Height = 180,
                View = View.Details, FullRowSelect = true, MultiSelect = false, HideSelection = false
            };
            _listView.Columns.Add("Symbol", 80);
            _listView.Columns.Add("Name", 200);
            _listView.Columns.Add("Exchange", 110);
            _buttonSearch.Click += (s, e) => ShowSearchResults();
            textBox.KeyDown += textBox_KeyDown;
            _listView.SelectedIndexChanged += listView_SelectedIndexChanged;
            Controls.AddRange(new Control[] { textBox, _buttonSearch, _listView });
        }

        /// <summary>
        /// The handler must invoke the callback once with the matches, or with null when there are
        /// none.
        /// </summary>
        internal event Action<string, Action<SecurityInfo[]>> GetSymbolSearchResult;
        internal delegate void SymbolSelectedHandler(SearchGridSelectionChangedEventArgs e);
        internal event SymbolSelectedHandler OnSymbolSelected;
        internal event EventHandler OnSearchFailed;

        internal void ShowSearchResults()
        {
            if (GetSymbolSearchResult != null)
            {
                // Old rows go before the lookup, so a slow callback never shows them beside new ones.
                _listView.Items.Clear();
                GetSymbolSearchResult(textBox.Text, UpdateSymbolSearchResultGrid);
            }
        }

        internal void UpdateSymbolSearchResultGrid(SecurityInfo[] list)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<SecurityInfo[]>(UpdateSymbolSearchResultGrid), new object[] { list });
                return;
            }
            if (list != null && list.Length > 0)
            {
                foreach (SecurityInfo info in list)
                {
                    _listView.Items.Add(new ListViewItem(new[] { info.Symbol, info.Name, info.ExchangeShort ?? info.ExchangeLong }) { Tag = info });
                }
                Height = 24 + _listView.Height;
            }
            else
            {
                // Nothing found: the list is closed and the owner told.
                Height = 24;
                OnSearchFailed?.Invoke(this, EventArgs.Empty);
            }
        }

        private void textBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                ShowSearchResults();
                e.SuppressKeyPress = true;
            }
        }

        private void listView_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (OnSymbolSelected != null && _listView.SelectedItems.Count > 0)
            {
                ListViewItem item = _listView.SelectedItems[0];
                OnSymbolSelected(new SearchGridSelectionChangedEventArgs
                {
                    SelectedSearchResult = item.Tag as SecurityInfo,
                    Index = item.Index
                });
                // The results close once the owner has handled the pick.
                Height = 24;
            }
        }
    }
}
