using System.Windows;

namespace DataViewer
{
    public partial class MainWindow : Window
    {
    }
}
