/*
 * Edits the memory-protection switch, the minimum free memory and the single-graph chart option in
 * a modal window. It fills the controls from the loaded settings objects when built. Save
 * validates the memory figure, writes both settings objects to their files, then closes. Cancel
 * closes without changing anything.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using UHPC_Plot.Model;
using FirstFloor.ModernUI.Windows.Controls;

namespace UHPC_Plot.UserControls
{
    /// <summary>
    /// View for configuring memory protection and chart settings.
    /// </summary>
    public partial class MemorySettingsView : ModernWindow
    {
        public MemorySettingsView()
        {
            InitializeComponent();
            LoadSettings();
        }

        /// <summary>
        /// Sets the owner before showing and returns the window's dialog result.
        /// </summary>
        public bool? ShowDialog(Window owner)
        {
            this.Owner = owner;
            return base.ShowDialog();
        }

        private void LoadSettings()
        {
            // Load current settings
            EnableMemoryProtectionCB.IsChecked = SettingsModel.LoadedSettings.EnableMemoryProtection;
            SingleGraphOnlyCB.IsChecked = ChartSettings.LoadedSettings.SingleGraphOnly;
            // Uses invariant culture so the text round-trips with the invariant parse in Save: 2.5
            // shows as "2.5" even where the system uses a comma.
            MinimumFreeMemoryTB.Text = SettingsModel.LoadedSettings.MinimumFreeMemoryGB.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        private void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Validate memory value
                if (!double.TryParse(MinimumFreeMemoryTB.Text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double memoryValue))
                {
                    // Parsing uses NumberStyles.Float, which does not accept thousands separators,
                    // so "2,5" or "abc" fail here and the window stays open.
                    DialogUtils.showModernErrorDialog("Invalid value for Minimum Free Memory. Please enter a valid number.");
                    return;
                }

                // Zero passes; only negative values are rejected.
                if (memoryValue < 0)
                {
                    DialogUtils.showModernErrorDialog("Minimum Free Memory must be a positive value.");
                    return;
                }

                // Save memory settings
                var settings = SettingsModel.LoadedSettings;
                // An indeterminate checkbox state counts as enabled here, while the single-graph
                // box below treats it as off.
                settings.EnableMemoryProtection = EnableMemoryProtectionCB.IsChecked ?? true;
                settings.MinimumFreeMemoryGB = memoryValue;
                // Memory settings are written before chart settings. If the chart save throws, the
                // memory file is already updated and the window stays open with an error.
                settings.SaveSettingsToFile();

                // Save chart settings
                var chartSettings = ChartSettings.LoadedSettings;
                chartSettings.SingleGraphOnly = SingleGraphOnlyCB.IsChecked ?? false;
                chartSettings.SaveSettingsToFile();

                // Close the view
                this.Close();
            }
            catch (Exception ex)
            {
                // Any exception during saving is shown instead of propagating, and the window is
                // not closed.
                DialogUtils.showModernErrorDialog($"Error saving memory settings: {ex.Message}");
            }
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            // Settings are assigned only in Save, so closing here leaves the loaded settings and
            // their files untouched.
            this.Close();
        }
    }
}
