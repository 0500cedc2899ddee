/*
 * Prompts for a single symbol: the box is prefilled with the default answer, then fully selected
 * and focused once the window renders. OK closes the dialog with a true result, so the caller can
 * then read SelectedSymbol.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace ElvaRo.WPF.Trader
{
    /// <summary>
    /// Interaction logic for SecondarySymbolDialog.xaml
    /// </summary>
    public partial class SecondarySymbolDialog : Window
    {
        #region constructor

        public SecondarySymbolDialog(string defaultAnswer = "GOOG")
        {
            InitializeComponent();
            symbolBox.Text = defaultAnswer;
        }

        #endregion constructor



        #region public methods


        #endregion public methods

        #region private methods

        #region events

        private void btnDialogOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        #endregion events


        private void Window_ContentRendered(object sender, EventArgs e)
        {
            symbolBox.SelectAll();
            symbolBox.Focus();
        }


        #endregion private methods

        #region public properties

        public string SelectedSymbol
        {
            // Uppercases the text on every read, so typing abc yields ABC; surrounding spaces are
            // not trimmed.
            get { return symbolBox.Text.ToUpper(); }
        }

        #endregion public properties


    }
}
