// Stand-in for print.MouseOverValueBox (the DMS print library, not in the repo): the small box that
// follows the mouse over a chart and shows time, value and unit of the nearest point.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace print
{
  public class MouseOverValueBox : UserControl
  {
    public Label lblTime = new Label { Padding = new Thickness(2, 0, 2, 0) };
    public Label lblValue = new Label { Padding = new Thickness(2, 0, 2, 0) };
    public Label lblUnit = new Label { Padding = new Thickness(2, 0, 2, 0) };

    public MouseOverValueBox()
    {
      StackPanel values = new StackPanel { Orientation = Orientation.Horizontal };
      values.Children.Add(lblValue);
      values.Children.Add(lblUnit);
      StackPanel panel = new StackPanel();
      panel.Children.Add(lblTime);
      panel.Children.Add(values);
      Content = new Border { BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1), Child = panel };
      IsHitTestVisible = false;
    }

    public void SetForeground(Brush brush)
    {
      lblTime.Foreground = brush;
      lblValue.Foreground = brush;
      lblUnit.Foreground = brush;
    }
  }
}
