// Stand-in for the FirstFloor ModernUI library: ModernWindow, a plain WPF window.
using System.Windows;

namespace FirstFloor.ModernUI.Windows.Controls
{
    public class ModernWindow : Window
    {
    }
}
