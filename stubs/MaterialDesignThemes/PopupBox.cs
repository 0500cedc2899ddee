// Stand-in for MaterialDesignThemes' PopupBox: a plain content control, so code can tell it apart from row content.
using System.Windows.Controls;

namespace MaterialDesignThemes.Wpf
{
    public class PopupBox : ContentControl
    {
    }
}
