// Stand-in for MaterialDesignThemes' PackIcon: a plain control (draws no icon); the About dialog reads its assembly version.
using System.Windows.Controls;

namespace MaterialDesignThemes.Wpf
{
    public class PackIcon : Control
    {
    }
}
