// Stand-in for dmslib (outside DMS code, not in the repo): asks for the value that replaces the selected data.
using System.Windows;
using System.Windows.Controls;

namespace dmslib
{
  public class SetNewValue : Window
  {
    private readonly TextBox tbValue = new TextBox { Width = 120 };
    private double value;

    public SetNewValue()
    {
      DialogParts.NewDialog(this, "New value");
      StackPanel panel = new StackPanel { Margin = new Thickness(6) };
      panel.Children.Add(DialogParts.Row("Value", tbValue));
      panel.Children.Add(DialogParts.OkCancel(this, () => ConvertDouble.TryConvertToDouble(tbValue.Text, out value)));
      Content = panel;
    }

    public bool ShowWindow(out double newValue)
    {
      bool ok = ShowDialog() == true;
      newValue = value;
      return ok;
    }
  }
}
