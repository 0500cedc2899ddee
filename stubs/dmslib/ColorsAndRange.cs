// Stand-in for dmslib (outside DMS code, not in the repo): the dialog for the range and the five colours
// of the bottom-hole concentration scale (colours written as #AARRGGBB).
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace dmslib
{
  public class ColorsAndRange : Window
  {
    private readonly TextBox tbMin = new TextBox { Width = 120 };
    private readonly TextBox tbMax = new TextBox { Width = 120 };
    private readonly TextBox[] tbColors = Enumerable.Range(0, 5).Select(i => new TextBox { Width = 120 }).ToArray();
    private double minimum, maximum;
    private Color[] colors;

    public ColorsAndRange(double minimum, double maximum, Color[] colors)
    {
      DialogParts.NewDialog(this, "Colors and range");
      tbMin.Text = minimum.ToString();
      tbMax.Text = maximum.ToString();
      for (int i = 0; i < tbColors.Length; i++) tbColors[i].Text = (i < colors.Length ? colors[i] : Colors.Black).ToString();
      StackPanel panel = new StackPanel { Margin = new Thickness(6) };
      panel.Children.Add(DialogParts.Row("Minimum", tbMin));
      panel.Children.Add(DialogParts.Row("Maximum", tbMax));
      for (int i = 0; i < tbColors.Length; i++) panel.Children.Add(DialogParts.Row("Color " + (i + 1), tbColors[i]));
      panel.Children.Add(DialogParts.OkCancel(this, Accept));
      Content = panel;
    }

    private bool Accept()
    {
      if (!ConvertDouble.TryConvertToDouble(tbMin.Text, out minimum) || !ConvertDouble.TryConvertToDouble(tbMax.Text, out maximum) || maximum <= minimum) return false;
      try { colors = tbColors.Select(t => (Color)ColorConverter.ConvertFromString(t.Text)).ToArray(); }
      catch (System.FormatException) { return false; }
      return true;
    }

    public bool ShowWindow(out double minimum, out double maximum, out Color[] colors)
    {
      bool ok = ShowDialog() == true;
      minimum = this.minimum;
      maximum = this.maximum;
      colors = this.colors;
      return ok;
    }
  }
}
