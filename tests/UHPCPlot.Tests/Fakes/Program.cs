// Test fakes for the program members that the compiled 025 sources name: the window's load
// flags, the chart setting the parser reads and the dialog helpers.
using FirstFloor.ModernUI.Windows.Controls;
using System.Windows.Controls;

namespace UHPC_Plot
{
    public class MainWindow
    {
        public static MainWindow INSTANCE = new MainWindow();
        public static bool yesToAllTrimData;
        public static bool noToAllTrimData;
        public bool ContainsChamberTemperature;
    }

    public static class DialogUtils
    {
        public static Button CreateDialogButton(ModernDialog dlg, string content, bool isClose) => new Button();

        public static void showModernErrorDialog(string errorText) => ModernDialog.Shown++;
    }
}

namespace UHPC_Plot.Model
{
    public class ChartSettings
    {
        public static ChartSettings LoadedSettings { get; } = new ChartSettings();
        public bool HideResumeDataPoint { get; set; } = true;
    }
}
