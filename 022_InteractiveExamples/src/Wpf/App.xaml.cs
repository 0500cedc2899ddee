using System.Windows;

namespace Wpf
{
    /// <summary>
    /// Application entry class.
    /// </summary>
    public partial class App : Application
    {
    }
}
