// Stand-in for dmslib (outside DMS code, not in the repo): reads the extra settings of a channel.
using System;
using System.Linq;
using System.Windows.Media;

namespace dmslib
{
  public static class UnitList
  {
    /// <summary>The brush of the "color=#AARRGGBB" entry of a channel's Parameters, or null.</summary>
    public static Brush GetColorFromParameters(string parameters)
    {
      string entry = (parameters ?? "").Split(';').Select(p => p.Trim()).FirstOrDefault(p => p.StartsWith("color=", StringComparison.OrdinalIgnoreCase));
      if (entry == null) return null;
      try { return new SolidColorBrush((Color)ColorConverter.ConvertFromString(entry.Substring(6))); }
      catch (FormatException) { return null; }
    }
  }
}
