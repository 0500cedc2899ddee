// Stand-in for WindowResizeBar.ResizeWindow (the DMS WindowResizeBar library, not in the repo): a
// window's place and size on the screen.
using System.Windows;

namespace WindowResizeBar
{
  public static class ResizeWindow
  {
    /// <summary>The window's bounds; a maximised or minimised window gives its restored bounds.</summary>
    public static Rect GetWindowCoordinates(Window window)
    {
      if (window.WindowState != WindowState.Normal) return window.RestoreBounds;
      double width = double.IsNaN(window.Width) ? window.ActualWidth : window.Width;
      double height = double.IsNaN(window.Height) ? window.ActualHeight : window.Height;
      return new Rect(window.Left, window.Top, width, height);
    }
  }
}
