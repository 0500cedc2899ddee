/*
 * Settings dialog that edits the application's saved settings and reports the outcome through
 * DialogResult. Save persists the current values, and Cancel reloads them from storage, which
 * discards any edits.
 */
using System;
using System.Windows;
using CyreNia.Properties;

namespace CyreNia.View {
    /// <summary>Interaction logic for Settings.xaml</summary>
    public partial class UserSettings : Window {
        public UserSettings() {
            InitializeComponent();
        }

        private void Save_OnClick(object sender, RoutedEventArgs e) {
            Settings.Default.Save();
            DialogResult = true;
        }

        private void Cancel_OnClick(object sender, RoutedEventArgs e) {
            Settings.Default.Reload();
            DialogResult = false;
        }

        public Guid JoyStick {
            get {
                try {
                    // Guid.Parse throws on a null or malformed stored value, so any such value
                    // reads as Guid.Empty.
                    return Guid.Parse(Settings.Default.JoyStick);
                } catch (Exception) {
                    return Guid.Empty;
                }
            }
            set { Settings.Default.JoyStick = value.ToString(); }
        }
    }
}
