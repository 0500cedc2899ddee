/*
 * Shows a fixed-size About dialog. It reports three version strings: one for the running
 * application, one for the assembly that holds MotorConnection and one for the MaterialDesign
 * theme assembly. Clicking one of the link text blocks opens a web address.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices.ComTypes;
using System.Windows;
using System.Windows.Input;
using CoolMuscle.Communication;
using GalaSoft.MvvmLight;
using CyreNia.Localization;

namespace CyreNia.View
{
    /// <summary>
    /// Interaction logic for AboutView.xaml
    /// </summary>
    public partial class AboutView : Window
    {
        public AboutView()
        {
            Title = UIStrings.AboutDialogTitle;
            ResizeMode = ResizeMode.NoResize;
            // These version properties are plain properties that raise no change notification, so
            // they are filled in before InitializeComponent loads the markup that may read them.
            Version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            LibraryVersion = typeof(MotorConnection).Assembly.GetName().Version.ToString();
            MaterialDesignVersion = typeof(MaterialDesignThemes.Wpf.PackIcon).Assembly.GetName().Version.ToString();

            InitializeComponent();
        }

        public string Version { get; set; }
        public string LibraryVersion { get; set; }
        public string MaterialDesignVersion { get; set; }

        private void Close_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void TextBlock_URL_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Each link handler passes a fixed address to Process.Start. Any exception from the
            // launch is swallowed, so a failed launch leaves the dialog open and shows no error.
            try
            {
                Process.Start("http://www.vendor.example");
            }
            catch
            {
                // ignore
            }
        }

        private void TextBlock_DOCS_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Process.Start("https://docs.vendor.example/contours/user-guide/"); 
            }
            catch
            {
                // ignore
            }
        }

        private void TextBlock_SUPPORT_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Process.Start("https://support.vendor.example/servicedesk/customer/portals");
            }
            catch
            {
                // ignore
            }
        }
    }
}
