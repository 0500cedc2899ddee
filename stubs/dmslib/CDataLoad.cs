// Stand-in for dmslib (outside DMS code, not in the repo): a small window that shows the progress of
// a long data load. It closes at 100 %, or once no progress has come for a second.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace dmslib
{
  public static class CDataLoad
  {
    private static Window window;
    private static ProgressBar bar;
    private static DispatcherTimer idle;

    public static void ShowProgress(int percent)
    {
      if (Application.Current == null) return;
      Application.Current.Dispatcher.Invoke(() =>
      {
        if (window == null && percent < 100)
        {
          bar = new ProgressBar { Width = 300, Height = 20, Margin = new Thickness(10) };
          window = new Window { Title = "Loading", Content = bar, SizeToContent = SizeToContent.WidthAndHeight, WindowStyle = WindowStyle.ToolWindow, WindowStartupLocation = WindowStartupLocation.CenterScreen };
          idle = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
          idle.Tick += (s, e) => Close();
          window.Show();
        }
        if (window == null) return;
        bar.Value = percent;
        idle.Stop();
        if (percent >= 100) Close();
        else idle.Start();
      });
    }

    private static void Close()
    {
      idle?.Stop();
      window?.Close();
      window = null;
    }
  }
}
