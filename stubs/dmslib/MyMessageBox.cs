// Stand-in for dmslib (outside DMS code, not in the repo): a yes/no question to the user.
using System.Windows;

namespace dmslib
{
  public static class MyMessageBox
  {
    public static bool ShowWindow(Window owner, string text, string title)
    {
      return MessageBox.Show(owner, text, title, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
    }
  }
}
