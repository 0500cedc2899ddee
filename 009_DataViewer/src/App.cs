using System;
using System.Windows;

namespace DataViewer
{
    /// <summary>
    /// The program start. DMS launches DataViewer with its switches (-dmsconfig=,
    /// -dataviewoption=, -selectedjob=, …), which MainWindow reads from the command line itself.
    /// </summary>
    public class App : Application
    {
        [STAThread]
        public static void Main()
        {
            App app = new App();
            app.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("pack://application:,,,/DataViewer;component/Resources.xaml") });
            app.Run(new MainWindow());
        }
    }
}
