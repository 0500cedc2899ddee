// Stand-in for dmslib (outside DMS code, not in the repo): the dialog that edits the text of a chart
// annotation, placed at (x, y); it also gives the chosen font size and colour index.
using System.Windows;
using System.Windows.Controls;

namespace dmslib
{
  public class Adnotation : Window
  {
    private readonly TextBox tbText = new TextBox { Width = 260, Height = 80, AcceptsReturn = true, TextWrapping = TextWrapping.Wrap };
    private readonly ComboBox cbSize = new ComboBox { Width = 100 };
    private readonly ComboBox cbColor = new ComboBox { Width = 100 };

    public Adnotation(double x, double y)
    {
      DialogParts.NewDialog(this, "Annotation");
      WindowStartupLocation = WindowStartupLocation.Manual;
      Left = x;
      Top = y;
      foreach (AnnotationFontSize size in new[] { AnnotationFontSize.SMALL, AnnotationFontSize.NORMAL, AnnotationFontSize.LARGE }) cbSize.Items.Add(size);
      foreach (string color in new[] { "Black", "Red", "Blue", "Green" }) cbColor.Items.Add(color);
      StackPanel panel = new StackPanel { Margin = new Thickness(6) };
      panel.Children.Add(tbText);
      panel.Children.Add(DialogParts.Row("Size", cbSize));
      panel.Children.Add(DialogParts.Row("Color", cbColor));
      panel.Children.Add(DialogParts.OkCancel(this, () => true));
      Content = panel;
    }

    /// <summary>The edited text; Cancel gives the text back unchanged.</summary>
    public string ShowWindow(Window owner, string text, object tag, out int size, out int color)
    {
      Owner = owner;
      tbText.Text = text;
      cbSize.SelectedIndex = 1;
      cbColor.SelectedIndex = 0;
      bool ok = ShowDialog() == true;
      size = (int)(AnnotationFontSize)cbSize.SelectedItem;
      color = cbColor.SelectedIndex;
      return ok ? tbText.Text : text;
    }
  }
}
