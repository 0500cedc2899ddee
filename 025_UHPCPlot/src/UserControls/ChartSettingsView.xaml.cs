using FirstFloor.ModernUI.Windows.Controls;
using System.Windows;
using UHPC_Plot.Model;

namespace UHPC_Plot.UserControls
{
    /// <summary>
    /// Edits a copy of the chart settings; the caller applies Settings when the dialog returns true.
    /// </summary>
    public partial class ChartSettingsView : ModernWindow
    {
        public ChartSettings Settings { get; }

        public ChartSettingsView(ChartSettings settings)
        {
            Settings = settings;
            InitializeComponent();
            DataContext = Settings;
        }

        private void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
