/*
 * Edits a copy of the loaded settings in a modal window. The edits are written back only when Save
 * is clicked, so Cancel or closing the window leaves the loaded settings untouched.
 */
using FirstFloor.ModernUI.Windows.Controls;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using UHPC_Plot.Model;

namespace UHPC_Plot.UserControls
{
    /// <summary>
    /// Interaction logic for SettingsView.xaml
    /// </summary>
    public partial class SettingsView : ModernWindow, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The copy is taken when the window is constructed, and bindings modify only this copy.
        /// </summary>
        private SettingsModel loadedSettings = SettingsModel.LoadedSettings.Copy();

        public SettingsView()
        {
            InitializeComponent();
            base.DataContext = loadedSettings;
        }

        /// <summary>
        /// Owner is assigned before base.ShowDialog, so the modal window is tied to the given
        /// parent window.
        /// </summary>
        public bool? ShowDialog(Window owner)
        {
            base.Owner = owner;
            return base.ShowDialog();
        }

        private void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            // The edited copy is passed to UpdateSettings on the shared loaded settings before the
            // window closes.
            SettingsModel.LoadedSettings.UpdateSettings(loadedSettings);
            Close();
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
