// Stand-in for WindowResizeBar.ResizeBar (the DMS WindowResizeBar library, not in the repo): sets a
// window's frame style and keeps its position and size. Pressing the bar drags a frameless window.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace WindowResizeBar
{
  public class ResizeBar : UserControl
  {
    /// <summary>Frame is the thin frame, so Thin and Frame are one style.</summary>
    public enum WindowFrameStyle
    {
      Standard = 0,
      Frame = 1,
      Thin = 1,
      None = 2,
      Thick = 3
    }

    public ResizeBar()
    {
      Background = Brushes.Transparent;
      Height = 6;
      VerticalAlignment = VerticalAlignment.Top;
      MouseLeftButtonDown += (s, e) =>
      {
        Window window = Window.GetWindow(this);
        if (window != null && window.WindowStyle == WindowStyle.None && e.ButtonState == MouseButtonState.Pressed) window.DragMove();
      };
    }

    public void ChangeWindowsFrameStyle(Window window, WindowFrameStyle style)
    {
      switch (style)
      {
        case WindowFrameStyle.Standard:
          window.WindowStyle = WindowStyle.SingleBorderWindow;
          window.ResizeMode = ResizeMode.CanResize;
          window.BorderThickness = new Thickness(0);
          break;
        case WindowFrameStyle.Thin:
          window.WindowStyle = WindowStyle.None;
          window.ResizeMode = ResizeMode.CanResizeWithGrip;
          window.BorderThickness = new Thickness(1);
          break;
        case WindowFrameStyle.Thick:
          window.WindowStyle = WindowStyle.None;
          window.ResizeMode = ResizeMode.CanResizeWithGrip;
          window.BorderThickness = new Thickness(4);
          break;
        default:
          window.WindowStyle = WindowStyle.None;
          window.ResizeMode = ResizeMode.NoResize;
          window.BorderThickness = new Thickness(0);
          break;
      }
      window.BorderBrush = Brushes.Gray;
    }

    public void GetWindowParameters(Window window, out double x, out double y, out double width, out double height)
    {
      Rect r = ResizeWindow.GetWindowCoordinates(window);
      x = r.Left;
      y = r.Top;
      width = r.Width;
      height = r.Height;
    }

    /// <summary>Puts the window at the stored place; a stored size of 0 leaves the size alone.</summary>
    public void LoadWindowParameters(Window window, double x, double y, double width, double height)
    {
      window.Left = x;
      window.Top = y;
      if (width > 0) window.Width = width;
      if (height > 0) window.Height = height;
    }
  }
}
