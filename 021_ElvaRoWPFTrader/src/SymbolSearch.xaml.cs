/*
 * Lets the user search for securities by keyword, while the lookup itself is left to whoever
 * handles GetSymbolSearchResult. A button click or the Enter key calls ShowSearchResults, which
 * clears the list and passes the text, with UpdateSymbolSearchResultGrid as a callback, to that
 * handler. The callback fills the list and sets the grid's column widths for the configured data
 * provider. Picking a row raises SearchListSelectedIndexChanged and collapses the result scroll
 * area.
 */
using System;
using System.Diagnostics.Contracts;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ElvaRo.WPF.Trader
{
    /// <summary>
    /// Interaction logic for SymbolSearch.xaml
    /// </summary>
    [System.ComponentModel.DesignTimeVisible(false)]
    [System.ComponentModel.ToolboxItem(false)]
    public partial class SymbolSearch : System.Windows.Controls.UserControl
    {

        #region properties

        #endregion properties

        #region constructor
        public SymbolSearch()
        {
            InitializeComponent();
        }

        #endregion constructor

        #region private methods

        #region events

        private void buttonSearch_Click(object sender, RoutedEventArgs e)
        {
            ShowSearchResults();
        }

        /// <summary>
        /// Does nothing when no handler is attached, so old results stay on screen. Otherwise the
        /// list is emptied before the handler runs, so a previous search's rows never mix with new
        /// ones.
        /// </summary>
        internal void ShowSearchResults()
        {
            //Search with the keywords and update listview with results
            if (GetSymbolSearchResult != null)
            {
                listView.Items.Clear();

                // The handler gets the raw text, neither trimmed nor uppercased. If it never
                // invokes the callback, the list stays empty and visibility is left as it was.
                GetSymbolSearchResult(textBox.Text, UpdateSymbolSearchResultGrid);
            }
        }

        /// <summary>
        /// A null list collapses both result views, while an empty array still shows them with no
        /// rows. Items are appended, so this relies on ShowSearchResults having cleared the list
        /// first.
        /// </summary>
        internal void UpdateSymbolSearchResultGrid(SecurityInfo[] list)
        {

            if (list != null)
            {
                int SearchResultCount = list.Length;

                // Every provider branch assumes the grid has at least nine columns. A width of NaN
                // lets WPF size the column to its content, and 0 hides it. For example,
                // MarketStack leaves columns 0, 1, 4, 5 and 6 visible.
                if (ElvaRo.WinForms.Trader.Definitions.dataProvider == DataProvider.AlphaVantage)
                {
                    symbolSearchResultGrid.Columns[0].Width = Double.NaN;
                    symbolSearchResultGrid.Columns[1].Width = Double.NaN;
                    symbolSearchResultGrid.Columns[2].Width = Double.NaN;
                    symbolSearchResultGrid.Columns[3].Width = 0;
                    symbolSearchResultGrid.Columns[4].Width = 0;
                    symbolSearchResultGrid.Columns[5].Width = 0;
                    symbolSearchResultGrid.Columns[6].Width = Double.NaN;
                    symbolSearchResultGrid.Columns[7].Width = Double.NaN;
                    symbolSearchResultGrid.Columns[8].Width = Double.NaN;
                }
                else if (ElvaRo.WinForms.Trader.Definitions.dataProvider == DataProvider.MarketStack)
                {
                    symbolSearchResultGrid.Columns[0].Width = Double.NaN;
                    symbolSearchResultGrid.Columns[1].Width = Double.NaN;
                    symbolSearchResultGrid.Columns[2].Width = 0;
                    symbolSearchResultGrid.Columns[3].Width = 0;
                    symbolSearchResultGrid.Columns[4].Width = Double.NaN;
                    symbolSearchResultGrid.Columns[5].Width = Double.NaN;
                    symbolSearchResultGrid.Columns[6].Width = Double.NaN;
                    symbolSearchResultGrid.Columns[7].Width = 0;
                    symbolSearchResultGrid.Columns[8].Width = 0;
                }
                else if (ElvaRo.WinForms.Trader.Definitions.dataProvider == DataProvider.WorldTradingData)
                {
                    symbolSearchResultGrid.Columns[0].Width = Double.NaN;
                    symbolSearchResultGrid.Columns[1].Width = Double.NaN;
                    symbolSearchResultGrid.Columns[2].Width = Double.NaN;
                    symbolSearchResultGrid.Columns[3].Width = Double.NaN;
                    symbolSearchResultGrid.Columns[4].Width = Double.NaN;
                    symbolSearchResultGrid.Columns[5].Width = Double.NaN;
                    symbolSearchResultGrid.Columns[6].Width = 0;
                    symbolSearchResultGrid.Columns[7].Width = 0;
                    symbolSearchResultGrid.Columns[8].Width = 0;
                }
                else
                {
                    // Any other provider hides every column, so rows are still added but none of
                    // their fields can be seen.
                    foreach (var item in symbolSearchResultGrid.Columns)
                    {
                        item.Width = 0;
                    }
                }

                for (int i = 0; i < SearchResultCount; i++)
                {
                    listView.Items.Add(list[i]);
                }

                //Show Listview with Symbol Search Result table
                listView.Visibility = System.Windows.Visibility.Visible;
                // The scroll viewer must be shown again here because selecting a row collapses it.
                scrollViewer.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                //No search result. Hide the listview and Search Result table
                listView.Visibility = System.Windows.Visibility.Collapsed;
                scrollViewer.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        private void textBox_MouseDown(object sender, MouseButtonEventArgs e)
        {
            
        }

        /// <summary>
        /// Runs on every preview mouse down, so clicking into the box always discards the current
        /// keyword and resets the text colour to black.
        /// </summary>
        private void EmptyTextBox()
        {
            textBox.Text = "";
            textBox.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);
        }

        private void textBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            EmptyTextBox();
        }

        /// <summary>
        /// With no subscriber nothing happens, and the scroll viewer stays open. When nothing is
        /// selected, the event carries a null result and index -1.
        /// </summary>
        private void listView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SearchListSelectedIndexChanged != null)
            {
                SearchGridSelectionChangedEventArgs msg = new SearchGridSelectionChangedEventArgs()
                {
                    SelectedSearchResult = listView.SelectedItem as SecurityInfo,
                    Index = listView.SelectedIndex
                };

                SearchListSelectedIndexChanged(msg);

                // Hides the results after a pick but keeps the items in the list.
                scrollViewer.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Enter runs the same search as the button, including its handler check.
        /// </summary>
        private void textBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                //User pressed enter
                ShowSearchResults();
            }
        }


        #endregion events

        #endregion private methods

        #region public events

        /// <summary>
        /// The callback must be given the matching securities, or null when there is no result.
        /// </summary>
        internal delegate void GetSymbolSearchResultHandler(string symbol, Action<SecurityInfo[]> callback);
        internal event GetSymbolSearchResultHandler GetSymbolSearchResult;
        internal delegate void SearchListSelectedIndexChangedHandler(SearchGridSelectionChangedEventArgs e);
        /// <summary>
        /// Raised with the chosen security and its row index on each selection change.
        /// </summary>
        internal event SearchListSelectedIndexChangedHandler SearchListSelectedIndexChanged;

        #endregion public events
    }
}
