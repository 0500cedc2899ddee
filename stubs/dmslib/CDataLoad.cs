// Stand-in for dmslib (outside DMS code, not in the repo): a small window that shows the progress of a long
// data load; 100 or more closes it.
using System.Windows;
using System.Windows.Controls;

namespace dmslib
{
  public static class CDataLoad
  {
    private static Window window;
    private static ProgressBar bar;

    public static void ShowProgress(int percent)
    {
      if (Application.Current == null) return;
      Application.Current.Dispatcher.Invoke(() =>
      {
        if (percent >= 100)
        {
          window?.Close();
          window = null;
          return;
        }
        if (window == null)
        {
          bar = new ProgressBar { Width = 300, Height = 20, Margin = new Thickness(10) };
          window = new Window { Title = "Loading", Content = bar, SizeToContent = SizeToContent.WidthAndHeight, WindowStyle = WindowStyle.ToolWindow, WindowStartupLocation = WindowStartupLocation.CenterScreen };
          window.Show();
        }
        bar.Value = percent;
      });
    }
  }
}
