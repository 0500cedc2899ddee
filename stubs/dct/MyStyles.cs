// Stand-in for dct.MyStyles (outside DMS code, not in the repo): switches the application's colour
// theme. SetResource(theme) puts the theme's brushes under the keys Background, Foreground and
// BorderBrush of the application resources.
using System.Windows;
using System.Windows.Media;

namespace dct
{
  public class MyStyles
  {
    private static readonly Color[] backgrounds = { Colors.White, Color.FromRgb(0x20, 0x20, 0x20), Color.FromRgb(0xE8, 0xEE, 0xF4) };
    private static readonly Color[] foregrounds = { Colors.Black, Colors.White, Colors.Black };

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
