// Stand-in for WindowResizeBar.CloseButton (the DMS WindowResizeBar library, not in the repo): a small
// button that closes its window, for frameless windows. With auto-hide it shows only while the mouse
// is over the window.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WindowResizeBar
{
  public class CloseButton : UserControl
  {
    private readonly Button button = new Button { Content = "X", Width = 22, Height = 22 };
    private bool autoHide = false;
    private Window window;

    public CloseButton()
    {
      Content = button;
      button.Click += (s, e) => Window.GetWindow(this)?.Close();
      Loaded += (s, e) =>
      {
        if (window != null) return;
        window = Window.GetWindow(this);
        if (window == null) return;
        window.MouseEnter += (s2, e2) => { if (autoHide) button.Visibility = Visibility.Visible; };
        window.MouseLeave += (s2, e2) => { if (autoHide) button.Visibility = Visibility.Hidden; };
      };
    }

    public void ShowCloseButton()
    {
      button.Visibility = Visibility.Visible;
    }

    /// <summary>true: the button hides whenever the mouse leaves the window; false: hidden now, and stays so.</summary>
    public void HideCloseButton(bool hideWhenMouseAway)
    {
      autoHide = hideWhenMouseAway;
      if (!hideWhenMouseAway || (window != null && !window.IsMouseOver)) button.Visibility = Visibility.Hidden;
    }
  }
}
