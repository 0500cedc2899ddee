// Stand-in for print.PrintDialog1 (the DMS print library, not in the repo): shows the picture of a
// view and prints it, fitted to the page, through the system print dialog.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using dct;

namespace print
{
  public class PrintDialog1 : Window
  {
    private readonly Image image;

    public PrintDialog1(Image image, LngDictionary dictionary)
    {
      this.image = image;
      Title = dictionary.Translate("Print");
      Width = 640;
      Height = 520;
      WindowStartupLocation = WindowStartupLocation.CenterOwner;
      Button btnPrint = new Button { Content = dictionary.Translate("Print"), Width = 100, Margin = new Thickness(5) };
      Button btnClose = new Button { Content = dictionary.Translate("Close"), Width = 100, Margin = new Thickness(5) };
      btnPrint.Click += (s, e) => Print();
      btnClose.Click += (s, e) => Close();
      StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
      buttons.Children.Add(btnPrint);
      buttons.Children.Add(btnClose);
      DockPanel panel = new DockPanel();
      DockPanel.SetDock(buttons, Dock.Bottom);
      panel.Children.Add(buttons);
      panel.Children.Add(new Border { BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1), Margin = new Thickness(5), Child = image });
      Content = panel;
    }

    private void Print()
    {
      PrintDialog dialog = new PrintDialog();
      if (dialog.ShowDialog() != true) return;
      Image page = new Image { Source = image.Source, Stretch = Stretch.Uniform };
      Size size = new Size(dialog.PrintableAreaWidth, dialog.PrintableAreaHeight);
      page.Measure(size);
      page.Arrange(new Rect(size));
      dialog.PrintVisual(page, Title);
      Close();
    }
  }
}
