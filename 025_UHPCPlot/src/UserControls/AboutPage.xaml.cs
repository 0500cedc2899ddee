/*
 * Shows an about page that, on a click, opens a bundled third-party license text file with the
 * shell's default handler, logging any failure and reporting it in a message box.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using UHPC_Plot.Services;

namespace UHPC_Plot.UserControls
{
    /// <summary>
    /// Interaction logic for AboutPage.xaml
    /// </summary>
    public partial class AboutPage : UserControl
    {
        public AboutPage()
        {
            InitializeComponent();
            this.DataContext = this;
        }

        private void OpenLicense_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Resolved from the application base directory, so the file must sit under
                // Assets/Licenses beside the executable.
                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets", "Licenses", "ThirdPartyLicenseInfo.txt");

                // Shell execution opens the text file with its associated program.
                ProcessStartInfo psi = new ProcessStartInfo(path) { UseShellExecute = true };
                Process.Start(psi);
            }
            catch (Exception ex)
            {
                LogService.WriteToErrorLog(this.GetType().ToString(), "OpenLicense_Click", ex.Message, ex.StackTrace);
                MessageBox.Show("Problem loading license. See C:\\Valtelin\\Software\\Valtelin UHPC Plot\\Assets\\Licenses or contact VALTELIN for assistance");
            }
        }
    }
}
