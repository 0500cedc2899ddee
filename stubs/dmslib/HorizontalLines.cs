// Stand-in for dmslib (outside DMS code, not in the repo): the dialog that lists the horizontal lines on
// the Y axes: add one (axis, value, text) or remove the one selected. It edits the list it gets.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace dmslib
{
  public class HorizontalLines : Window
  {
    private readonly List<HorizontalLine> lines;
    private readonly ListBox lbLines = new ListBox { Width = 320, Height = 180 };
    private readonly ComboBox cbAxis = new ComboBox { Width = 120 };
    private readonly TextBox tbValue = new TextBox { Width = 80 };
    private readonly TextBox tbText = new TextBox { Width = 120 };

    public HorizontalLines(List<HorizontalLine> lines, List<string> axesName)
    {
      this.lines = lines;
      DialogParts.NewDialog(this, "Horizontal lines");
      foreach (string axis in axesName) cbAxis.Items.Add(axis);
      if (cbAxis.Items.Count > 0) cbAxis.SelectedIndex = 0;
      Button add = new Button { Content = "Add", Width = 80, Margin = new Thickness(4) };
      Button remove = new Button { Content = "Remove", Width = 80, Margin = new Thickness(4) };
      Button close = new Button { Content = "Close", Width = 80, Margin = new Thickness(4), IsCancel = true };
      add.Click += (s, e) => Add();
      remove.Click += (s, e) => { if (lbLines.SelectedIndex >= 0) { this.lines.RemoveAt(lbLines.SelectedIndex); Refresh(); } };
      StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal };
      buttons.Children.Add(add);
      buttons.Children.Add(remove);
      buttons.Children.Add(close);
      StackPanel panel = new StackPanel { Margin = new Thickness(6) };
      panel.Children.Add(lbLines);
      panel.Children.Add(DialogParts.Row("Axis", cbAxis));
      panel.Children.Add(DialogParts.Row("Value", tbValue));
      panel.Children.Add(DialogParts.Row("Text", tbText));
      panel.Children.Add(buttons);
      Content = panel;
      Refresh();
    }

    private void Add()
    {
      if (cbAxis.SelectedItem == null || !ConvertDouble.TryConvertToDouble(tbValue.Text, out double value)) return;
      lines.Add(new HorizontalLine { AxisUnit = (string)cbAxis.SelectedItem, YValue = value, Text = tbText.Text, Tag = System.Guid.NewGuid().ToString() });
      Refresh();
    }

    private void Refresh()
    {
      lbLines.Items.Clear();
      foreach (HorizontalLine line in lines) lbLines.Items.Add(line.AxisUnit + ": " + line.YValue + "  " + line.Text);
    }
  }
}
