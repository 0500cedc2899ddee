// Stand-in for dct.MyStyles (outside DMS code, not in the repo): switches the application's colour
// theme (0 dark, 1 light gray, 2 blue, 3 print view). SetResource(theme) puts the theme's brushes
// under the keys Background, Foreground and BorderBrush of the application resources.
using System.Windows;
using System.Windows.Media;

namespace dct
{
  public class MyStyles
  {
    private static readonly Color[] backgrounds = { Color.FromRgb(0x20, 0x20, 0x20), Colors.Gainsboro, Color.FromRgb(0x1F, 0x3A, 0x5F), Colors.White };
    private static readonly Color[] foregrounds = { Colors.White, Colors.Black, Colors.White, Colors.Black };

    private readonly ResourceDictionary resources;

    public MyStyles(ResourceDictionary resources)
    {
      this.resources = resources ?? new ResourceDictionary();
    }

    public void SetResource(int colorTheme)
    {
      int i = colorTheme >= 0 && colorTheme < backgrounds.Length ? colorTheme : 0;
      ResourceDictionary target = Application.Current != null ? Application.Current.Resources : resources;
      target["Background"] = new SolidColorBrush(backgrounds[i]);
      target["Foreground"] = new SolidColorBrush(foregrounds[i]);
      target["BorderBrush"] = new SolidColorBrush(foregrounds[i]);
    }
  }
}
