using System.Windows;

namespace CyreNia
{
    /// <summary>
    /// The program's start: App.xaml creates the ViewModelLocator and opens the ApplicationWindow,
    /// which opens a project file named on the command line.
    /// </summary>
    public partial class App : Application
    {
    }
}
