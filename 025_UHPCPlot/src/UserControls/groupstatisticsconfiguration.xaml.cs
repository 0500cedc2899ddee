/*
 * Edits a copy of a group-statistics configuration in a window and hands the edited copy back only
 * when Save is pressed. The numeric text boxes filter typed and pasted input through the preview
 * and paste handlers. The caller reads saved and UpdatedConfiguration after the window closes.
 */
using FirstFloor.ModernUI.Windows.Controls;
using System.Windows;
using System.Windows.Controls;
using UHPC_Plot.Model;
using System.Windows.Input;
using System;
using System.Text.RegularExpressions;

namespace UHPC_Plot.UserControls
{
    /// <summary>
    /// Interaction logic for GroupStatisticsConfiguration.xaml
    /// </summary>
    public partial class GroupStatisticsConfiguration : ModernWindow
    {
        private GroupStatisticsConfigurationModel groupStatisticsConfiguration;
        public GroupStatisticsConfigurationModel UpdatedConfiguration { get; private set; }
        /// <summary>
        /// Set only by the Save button and stays false when the window is closed any other way.
        /// </summary>
        public bool saved;

        public GroupStatisticsConfiguration(GroupStatisticsConfigurationModel currentConfig)
        {
            InitializeComponent();

            // Bindings write into this copy, so Cancel or closing the window leaves the caller's
            // configuration unchanged.
            groupStatisticsConfiguration = currentConfig.Copy();

            DataContext = groupStatisticsConfiguration;
        }

        /// <summary>
        /// Setting Handled stops the typed text from being inserted. For example, "1a" is blocked
        /// whole because 'a' is not a digit. Pasted text is not checked here.
        /// </summary>
        private void OnlyInteger_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Char[] text = e.Text.ToString().ToCharArray();

            foreach (Char c in text)
            {
                if (!char.IsDigit(c))
                {
                    e.Handled = true;
                    return;
                }
            }
        }

        private void OnlyPositiveDouble_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox textbox = sender as TextBox;

            // Typed text containing any character outside this class is blocked.
            Regex regex = new Regex("([^0-9|\\.])+");
            e.Handled = regex.IsMatch(e.Text);
            // Blocks a second decimal point: with "1.5" already in the box, typing "." is
            // rejected.
            if (e.Text.Equals(".") && textbox.Text.Contains("."))
            {
                e.Handled = true;
                return;
            }
        }

        private void OnlyPositiveDouble_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                string text = e.DataObject.GetData(typeof(string)).ToString();

                // Accepts digits with at most one dot: "12.5", ".5" and "7." pass, while "1.2.3"
                // and "-1" cancel the paste. Only the pasted text is checked, not the text it
                // joins.
                Regex regex = new Regex("^\\d*\\.?\\d*$");

                if (!regex.IsMatch(text))
                    e.CancelCommand();
            }
            else
                e.CancelCommand();
        }

        private void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            // Hands out the edited copy. On cancel, UpdatedConfiguration stays null.
            UpdatedConfiguration = groupStatisticsConfiguration;
            saved = true;
            this.Close();
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
