using System;
using System.Windows;

namespace BottomHole
{
    /// <summary>
    /// The program start. DMS launches BottomHole with its switches (-dmsconfig=, -primaryserver=,
    /// …), which MainWindow reads from the command line itself.
    /// </summary>
    public class App : Application
    {
        [STAThread]
        public static void Main()
        {
            App app = new App();
            app.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("pack://application:,,,/BottomHole;component/Strings.xaml") });
            app.Run(new MainWindow());
        }
    }
}
